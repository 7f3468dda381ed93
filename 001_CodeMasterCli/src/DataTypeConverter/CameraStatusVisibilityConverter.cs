/*
 * Hides an element when the bound status is exactly "OK" and shows it for anything else, including
 * null, since casting null to string succeeds.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace CodeMasterCli.DataTypeConverter
{
    [ValueConversion(typeof(string), typeof(Visibility))]
    class CameraStatusVisibilityConverter : IValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Empty;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if ((string)value == "OK")
                {
                    return System.Windows.Visibility.Collapsed;
                }
                else
                {
                    return System.Windows.Visibility.Visible;
                }
            }
            catch (Exception)
            {
                // Reached when the value is not a string, for example a boxed int; the catch
                // returns the boolean false.
                return false;
            }
        }
    }
}
