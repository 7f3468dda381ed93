/*
 * Binds a CodeSplitType value to a set of checkable controls, each of which holds the integer of
 * one enum member in its converter parameter.
 */
using PluginUserControl.UserControls;
using System;
using System.Windows.Data;

namespace TcpOutputPlugin
{
    [ValueConversion(typeof(bool), typeof(CodeSplitType))]
    public class CodeSplitTypeToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            CodeSplitType codeSplitType = (CodeSplitType)value;
            // True only when the enum's integer equals the parameter. For example, parameter "2"
            // matches the member whose value is 2.
            return (int)codeSplitType == int.Parse(parameter.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isChecked = (bool)value;
            // An unchecked control returns null, so only the control being checked supplies a
            // value.
            if (isChecked == false)
                return null;

            return int.Parse(parameter.ToString());
        }
    }
}
