/*
 * Converts between a bool and a WPF Visibility for binding in both directions. Any value it cannot
 * cast falls to Collapsed or false instead of throwing.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace TcpOutputPlugin
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    class Bool2VisibilityConverter : IValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if ((Visibility)value== Visibility.Visible)
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A null or non-bool value throws on this unboxing cast and is caught, giving
                // Collapsed. Going back, Hidden also maps to false.
                if ((bool)value)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
            catch (Exception)
            {
                return Visibility.Collapsed;
            }
        }
    }
}
