/*
 * Converts a bound Size into a Rect of that size at the origin (0,0); ConvertBack throws, so it
 * supports one-way bindings only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CodeMasterCli.UserControls
{
    public class SizeConvertot :IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new Rect((Size)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
