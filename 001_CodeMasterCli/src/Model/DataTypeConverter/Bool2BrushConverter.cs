/*
 * Converts a bool into one of two brushes built from hex colour strings: #BEBEBE for true and
 * #F53A3A for false. A new BrushConverter and a new brush are created on every call.
 */
using System;
using System.Windows.Data; 
using System.Windows.Media;
using System.Globalization; 

namespace CodeMasterCli.Model.DataTypeConverter
{
    [ValueConversion(typeof(bool), typeof(Brush))]
    class Bool2BrushConverter : IValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Matches by string form: only a brush that prints like one parsed from #BEBEBE
                // returns true; a non-Brush value throws and gives false.
                if (((Brush)value).ToString() == new BrushConverter().ConvertFrom("#BEBEBE").ToString())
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

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if ((bool)value)
                {
                    return (Brush)new BrushConverter().ConvertFrom("#BEBEBE");
                }
                else
                {
                    return (Brush)new BrushConverter().ConvertFrom("#F53A3A");
                }
            }
            catch (Exception)
            {
                // A null or non-bool value fails the cast and gets the false brush.
                return (Brush)new BrushConverter().ConvertFrom("#F53A3A");
            }
        }

    }
}
