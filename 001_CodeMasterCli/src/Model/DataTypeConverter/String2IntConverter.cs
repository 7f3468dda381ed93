/*
 * Binding converter that turns a string into an int and an object back into its text, returning 0
 * or "0" instead of throwing.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace CodeMasterCli.Model.DataTypeConverter
{
    [ValueConversion(typeof(int), typeof(string))]
    class String2IntConverter : IValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A null value throws here, and the catch returns "0".
                return value.ToString();
            }
            catch (Exception)
            {
                return "0";
            }
        }

        /// <summary>
        /// Parses with en-US without changing the thread culture.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (!string.IsNullOrEmpty((string)value))
                {
                    // The culture argument is ignored. Surrounding spaces and a sign are accepted,
                    // so " -5 " gives -5; "12a" or "2147483648" throw and yield 0.
                    return Int32.Parse((string)value, new System.Globalization.CultureInfo("en-US"));
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
