/*
 * Converts between an image path string and a BitmapImage for bindings; a failure in either
 * direction is swallowed into an empty result.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace CodeMasterCli.Model.DataTypeConverter
{
    [ValueConversion(typeof(System.Windows.Media.ImageBrush), typeof(string))]
    public class ImageConverter : IValueConverter
    {
        public object ConvertBack(object value, Type targetType,
             object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                BitmapImage imge = value as BitmapImage;
                if (imge == null)
                {
                    return "";
                }
                else
                {
                    // LocalPath is valid only for absolute URIs. An image built from a relative
                    // URI, or one with no UriSource, throws here, and the catch returns an empty
                    // string.
                    return imge.UriSource.LocalPath;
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
                string imgPath = (string)value;
                if (!string.IsNullOrEmpty(imgPath))
                {
                    // RelativeOrAbsolute accepts both absolute paths and relative URIs; a string
                    // that is not a valid URI throws, and null is returned.
                    return new BitmapImage(new Uri(imgPath, UriKind.RelativeOrAbsolute));
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
