/*
 * Maps the integer weight unit to combo-box text and back. Convert gives "kg" for 0 and "g" for
 * any other value, and ConvertBack gives 0 for "kg" and 1 for any other string, so 5 goes to "g"
 * and then to 1.
 */
using System;
using System.Windows.Data;

namespace PositionOutputPlugin
{
    [ValueConversion(typeof(string), typeof(WEIGHT_UNIT))]
    public class WeightUnitToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The direct cast throws if the bound value is not a boxed int.
            int unit = (int)value;

            return unit == 0 ? "kg" : "g";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string str = (string)value;

            return str == "kg" ? 0 : 1;
        }
    }
}
