/*
 * Chooses a Style from application resources for a bound status string: exactly "OK"
 * (case-sensitive) selects the OK key, and any other text selects the not-OK key. A null input
 * throws inside the try and, like a missing Application, yields null.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows; 

namespace CodeMasterCli.DataTypeConverter
{
    [ValueConversion(typeof(string), typeof(Style))]
    class CameraInfoStyleConverter : IValueConverter
    {
        /// <summary>
        /// Returns an empty string for any input; only the forward direction carries meaning.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Empty;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (Application.Current != null && Application.Current.Resources != null)
                { 
                    if (value.ToString() == "OK")
                    { 
                        return Application.Current.Resources["TextBlockConnectedCameraInfoOK"] as Style;
                    }
                    else
                    { 
                        return Application.Current.Resources["TextBlockConnectedCameraInfoNotOK"] as Style;
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
