/*
 * WPF value converter that returns true when a semicolon-separated list of file paths contains at
 * least one file that exists on disk. Null, empty or non-string input, and any exception, give
 * false. ConvertBack only turns a bool into the string "True" or "False".
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;

namespace CodeMasterCli.Windows
{
    [ValueConversion(typeof(bool), typeof(string))]
    class HisToryString2BoolConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (string.IsNullOrEmpty((string)value))
                {
                    return false;
                }

                string str = (string)value;
                // For "a.jpg;b.jpg" where only b.jpg exists, the first check fails and the second
                // returns true. Empty entries such as those from ";;" are simply paths that don't
                // exist.
                foreach (string path in str.Split(new char[] { ';' }))
                {
                    if (File.Exists(path))
                    {
                        return true;
                    }
                }
                return false;

            }
            catch (Exception ex)
            {
                return false;
            }
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if ((bool)value)
                {
                    return "True";
                }
                return "False";
            }
            catch (Exception)
            {
                return "False";
            }
        }
    }
}
