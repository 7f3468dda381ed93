/*
 * Converts a bound DateTime to text through CommonFunctionUtils.FormatDateTime with "-" as the
 * separator, and parses text back; neither direction lets an exception out.
 */
using System;
using System.Windows.Data;
using CodeMasterCli.Utils;

namespace CodeMasterCli.UserControls
{
    /// <summary>
    /// 日期时间与字符串的转换器
    /// </summary>
    [ValueConversion(typeof(System.DateTime), typeof(String))]
    public class DateTimeValueConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A null or non-DateTime value fails the cast and yields an empty string.
                var temp = (DateTime)value;
                return CommonFunctionUtils.FormatDateTime(temp, "-");
            }
            catch(Exception)
            {
                return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Unparsable text becomes the current time instead of raising an error.
                return DateTime.Parse(value.ToString());
            }
            catch(Exception)
            {
                return DateTime.Now;
            }
        }
    }
}
