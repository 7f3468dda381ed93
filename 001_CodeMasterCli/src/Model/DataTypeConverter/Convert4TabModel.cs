/*
 * Two WPF value converters move between text and typed values, and each turns a failure into a
 * fixed fallback instead of throwing. In String2BoolConverter, Convert reads a string into a bool
 * and ConvertBack writes a bool as "True" or "False". In String2DoubleConverter, Convert parses
 * en-US text into a number and ConvertBack formats a value as en-US text.
 */
using CodeMasterCli.Model.WindowsModule;
using CodeMasterCli.Utils;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CodeMasterCli.Model.DataTypeConverter
{
    [ValueConversion(typeof(bool), typeof(String))]
    class String2BoolConverter : IValueConverter
    {
        /// <summary>
        /// A null or non-bool value fails the unboxing cast and lands in the catch, so it is
        /// written back as "False".
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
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
                // The match is exact and case-sensitive, so "true" or "TRUE" give false. A null
                // string gives false without throwing, and a non-string value fails the cast and
                // also gives false.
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
                // Both conversion and text use en-US, matching Convert below. Unconvertible input
                // gives "0".
                Decimal test = System.Convert.ToDecimal(value, new CultureInfo("en-US"));
                return test.ToString(new CultureInfo("en-US"));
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
                    // The parse uses en-US without changing the thread culture. "1.5" parses as 1.5.
                    return Double.Parse((string)value, new CultureInfo("en-US"));
                }
                else
                {
                    // Null or empty text gives a boxed int 0, not a double.
                    return 0;
                }
            }
            catch (Exception)
            {
                // Text that en-US cannot read, such as "abc", ends here as 0. "1,5" does not fail:
                // the comma is taken as a group separator, so it parses as 15.
                return 0;
            }
        }
    }
}
