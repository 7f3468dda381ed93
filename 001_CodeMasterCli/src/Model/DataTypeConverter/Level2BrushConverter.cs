/*
 * Maps localized level texts to one of three shared brushes and back again. The constructor reads
 * the high, medium and low texts from language resources once. Convert compares the bound value's
 * text against them, and ConvertBack identifies a brush by its color string. Both directions
 * default to the low level.
 */
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Utils;
using System;
using System.Windows;
using System.Windows.Data;

namespace CodeMasterCli.Model.DataTypeConverter
{
    [ValueConversion(typeof(System.Windows.Media.SolidColorBrush), typeof(string))]
    public class Level2BrushConverter : IValueConverter
    {
        /// <summary>
        /// The three brushes are created once per converter instance, and every Convert returns
        /// these same objects.
        /// </summary>
        private System.Windows.Media.SolidColorBrush _brushLow = new System.Windows.Media.SolidColorBrush(
        System.Windows.Media.Color.FromRgb(0x66, 0x66, 0x66));

        private System.Windows.Media.SolidColorBrush _brushMedium = new System.Windows.Media.SolidColorBrush(
        System.Windows.Media.Color.FromRgb(0xfc, 0x74, 0x10));

        private System.Windows.Media.SolidColorBrush _brushHigh = new System.Windows.Media.SolidColorBrush(
        System.Windows.Media.Color.FromRgb(0xe8, 0x00, 0x00));

        private string _strHigh;
        private string _strMedium;
        private string _strLow;

        public Level2BrushConverter()
        {
            try
            {
                _strHigh = (string)(SingleInstance<LanguageResources>.GetInstance().GetResource("debugInfoErrorHigh"));
                _strMedium = (string)(SingleInstance<LanguageResources>.GetInstance().GetResource("debugInfoErrorMedium"));
                _strLow = (string)(SingleInstance<LanguageResources>.GetInstance().GetResource("debugInfoErrorLow"));
            }
            catch (Exception ex)
            {
                // Texts not yet assigned when the failure happens stay null; Convert then never
                // matches them and returns the low brush.
                SingleInstance<Logger>.GetInstance().log.Error(ex.Message);
            }
        }

        public object ConvertBack(object value, Type targetType,
             object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                System.Windows.Media.SolidColorBrush brush = value as System.Windows.Media.SolidColorBrush;
                if (brush == null)
                {
                    return "";
                }
                else
                {
                    // Color.ToString gives #AARRGGBB and FromRgb sets alpha to FF, so these labels
                    // match the three brushes above exactly. Any other color, including one with a
                    // different alpha, falls to default and gives the low text.
                    switch (brush.Color.ToString())
                    {
                        default:
                        case "#FF666666":
                            return _strLow;

                        case "#FFFC7410":
                            return _strMedium;

                        case "#FFE80000":
                            return _strHigh;
                    }
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        public object Convert(object value, Type targetType,
             object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Matching is exact and ordered, so if the high and medium texts were equal, high
                // would win. A null value throws on ToString, and the catch returns the low brush.
                string brushType = (value).ToString();
                if (brushType == _strHigh)
                {
                    return _brushHigh;
                }
                else if (brushType == _strMedium)
                {
                    return _brushMedium;
                }
                else
                {
                    return _brushLow;
                }
            }
            catch (Exception)
            {
                return _brushLow;
            }
        }
    }
}
