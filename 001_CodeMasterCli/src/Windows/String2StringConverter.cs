/*
 * One-way WPF converter that shows a boxed int of Unix seconds as a local date-time string in the
 * current culture's default format. ConvertBack always returns "0".
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CodeMasterCli.Utils;

namespace CodeMasterCli.Windows
{
    [ValueConversion(typeof(string), typeof(string))]
    class String2StringConverter:IValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return "0";
            }
            catch (Exception)
            {
                return "0";
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {


                DateTime startTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                int tstamp = 0;
                if (value!=null)
                {
                    tstamp = (int)value;
                }
                // Appending seven zeros multiplies by 10,000,000, turning seconds into 100-ns
                // ticks. For example, 86400 gives one day, so the result is 1970-01-02 00:00 UTC
                // shown in local time. Null gives the epoch; a value not boxed as int is logged
                // and shows "0".
                string tmp = tstamp.ToString()+"0000000";
                long num = long.Parse(tmp);
                TimeSpan toNow = new TimeSpan(num);
               return startTime.Add(toNow).ToLocalTime().ToString();

            }
            catch (Exception ex)
            {
                SingleInstance<CodeMasterCli.Utils.Logger>.GetInstance().log.Error(ex);
                return "0";
            }
        }
    }
}
