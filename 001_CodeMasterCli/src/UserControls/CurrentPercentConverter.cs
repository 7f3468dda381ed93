/*
 * Formats a bound number as percent text and parses percent text back into a number for WPF
 * bindings; a failed conversion in either direction gives zero instead of throwing.
 */
using System;
using System.Windows.Data;

namespace CodeMasterCli.UserControls
{
    class CurrentPercentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // 12.5 gives "12.5%"; input the decimal conversion rejects falls to the catch and
                // shows "0%".
                decimal d = System.Convert.ToDecimal(value);
                return d.ToString() + "%"; 
            }
            catch
            {
                return "0%";
            }
        }


        public object ConvertBack(object value, Type targetType, object parameter,System.Globalization.CultureInfo culture)
        {
            try
            {
                if (!string.IsNullOrEmpty((string)value))
                {
                    string val = (string)value;
                    // Every '%' is removed before parsing, so "45%" yields the double 45;
                    // non-numeric text returns 0.
                    val = val.Replace("%", "");
                    return double.Parse(val);
                }
                else
                {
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
