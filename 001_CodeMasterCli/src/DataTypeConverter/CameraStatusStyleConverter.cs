/*
 * Maps a camera status string to one of five button styles held in application resources. An empty
 * value means unconnected; ok, offline and busy each have their own key; any other text falls to
 * the error style. Matching uses the lower-cased text, so "OK" and "Busy" both match.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace CodeMasterCli.DataTypeConverter
{
    [ValueConversion(typeof(string), typeof(Style))]
    class CameraStatusStyleConverter : IValueConverter
    {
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
                    // Only an empty string reaches this branch; a null value throws on ToString
                    // first, and the catch turns it into null.
                    if (value.ToString().ToLower() == string.Empty)
                    {
                        return Application.Current.Resources["CameraUnConnectedStatusTagButtonStyle"] as Style;   
                    }
                    else
                    {
                        if (value.ToString().ToLower() == "ok")
                        {
                            return Application.Current.Resources["CameraOKStatusTagButtonStyle"] as Style;   
                        }
                        else if (value.ToString().ToLower() == "offline")
                        {
                            return Application.Current.Resources["CameraOfflineStatusTagButtonStyle"] as Style;
                        }
                        else if (value.ToString().ToLower() == "busy")
                        {
                            return Application.Current.Resources["CameraBusyStatusTagButtonStyle"] as Style;
                        }
                        else
                        {
                            // Catch-all branch: for example, "error" or "timeout" both land here.
                            return Application.Current.Resources["CameraErrorStatusTagButtonStyle"] as Style;
                        }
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
