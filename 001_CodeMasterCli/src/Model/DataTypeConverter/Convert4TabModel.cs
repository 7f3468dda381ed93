using CodeMasterCli.Model.WindowsModule;
using CodeMasterCli.Utils;
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Data;

namespace CodeMasterCli.Model.DataTypeConverter
{
    /// <summary>
    /// Binds a "True"/"False" string source to a bool target.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(String))]
    class String2BoolConverter : IValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A null or non-bool value throws on the cast and ends up as "False".
                if ((bool)value)
                {
                    return "True";
                }
                else
                {
                    return "False";
                }
            }
            catch (Exception)
            {
                return "False";
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Only the exact, case-sensitive "True" gives true. "true", null or a non-string
                // value gives false.
                if ((string)value == "True")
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
                return false;
            }
        }
    }

    [ValueConversion(typeof(Double), typeof(String))]
    class String2DoubleConverter : IValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Both conversion and text use the current thread culture, which Convert below may
                // have switched to en-US. Unconvertible input gives "0".
                Decimal test = System.Convert.ToDecimal(value);
                return test.ToString();
            }
            catch
            {
                return "0";
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (!string.IsNullOrEmpty((string)value))
                {
                    // This changes the culture for the whole thread, not just this parse, so later
                    // formatting on the thread also uses en-US. "1.5" then parses as 1.5.
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                    return Double.Parse((string)value);
                }
                else
                {
                    // Empty or null text, like any parse failure, gives 0.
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
