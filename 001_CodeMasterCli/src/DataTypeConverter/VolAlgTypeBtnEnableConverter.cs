/*
 * Enables a control only when the bound status text is exactly "OK"; any other text gives false.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace CodeMasterCli.DataTypeConverter
{
    [ValueConversion(typeof(string), typeof(bool))]
    class VolAlgTypeBtnEnableConverter : IValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Empty;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value.ToString() == "OK")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                // A null input throws on ToString and is caught, so it disables the control like
                // any non-OK value, while a non-string value uses its own ToString text.
                return false;
            }
        }
    }
}
