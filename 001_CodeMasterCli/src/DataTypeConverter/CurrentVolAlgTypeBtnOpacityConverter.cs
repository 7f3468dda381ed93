/*
 * Turns the status into an opacity: "OK" gives full opacity as a boxed int 1, and any other text
 * gives 0.4 as a double.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace CodeMasterCli.DataTypeConverter
{
    [ValueConversion(typeof(string), typeof(int))]
    class CurrentVolAlgTypeBtnOpacityConverter : IValueConverter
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
                    return 1;
                }
                else
                {
                    return 0.4;
                }
            }
            catch (Exception)
            {
                // A null value throws on ToString and lands here, so it dims like any non-OK
                // status.
                return 0.4;
            }
        }
    }
}
