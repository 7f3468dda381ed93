/*
 * WPF converter that shows the bound element only when the bound path string names at least one
 * existing file. HistoryWindow.ConvertStr2PathArr splits the string into paths. Empty text or any
 * exception gives Collapsed. ConvertBack maps Visible to "Visible" and anything else to
 * "Collapsed".
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;

namespace CodeMasterCli.Windows
{
    [ValueConversion(typeof(Visibility), typeof(string))]
    class HisToryString2VisibilityConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A null value throws here and lands in the catch, so it also yields Collapsed.
                string paths = value.ToString();
                if (string.IsNullOrEmpty(paths))
                {
                    return Visibility.Collapsed;
                }
                // Stops at the first existing file. The file system is checked again on every
                // conversion.
                foreach (string path in HistoryWindow.ConvertStr2PathArr(paths))
                {
                    if (File.Exists(path))
                    {
                        return Visibility.Visible;
                    }
                }
                return Visibility.Collapsed;
            }
            catch (System.Exception ex)
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if ((Visibility)value == Visibility.Visible)
                {
                    return "Visible";

                }
                return "Collapsed";
            }
            catch (System.Exception)
            {
                return "Collapsed";
            }
        }
    }
}
