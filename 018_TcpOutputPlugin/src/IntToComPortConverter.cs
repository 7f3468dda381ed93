/*
 * Binds a serial port name to a numeric box. Going forward, it drops the first three characters
 * and parses the rest as a number; going back, it rounds the number and prefixes COM.
 */
using PriteNex.Common;
using IPluginProtocol;
using System;
using System.Windows.Data;

namespace TcpOutputPlugin
{
    public class IntToComPortConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string strValue = "";
            try
            {
                string strPathValue = (string)value;
                // A null value, a name shorter than three characters or no number after them is
                // caught and logged, and the box keeps its value.
                strValue = strPathValue.Substring(3, strPathValue.Length - 3);
                // For "COM3" the substring is "3", and the result is 3.0 as a double.
                return (double)int.Parse(strValue);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").Error(ex);
            }

            return Binding.DoNothing;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string str = "" ;
            double dValue = (double)value;
            // Math.Round uses banker's rounding by default, so 3.6 gives COM4 and 2.5 gives COM2.
            int nValue = (int)Math.Round(dValue, 0);
            try
            {
                str = "COM" + nValue.ToString();
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").Error(ex);
            }
            return str;
        }
    }
}
