/*
 * WPF binding converters that turn integer-coded settings into fixed display labels and back, plus
 * one that maps a bool to a Visibility. Each label converter matches known codes or strings
 * exactly and sends anything else to a default. As a result ConvertBack always yields an int and
 * never fails on unknown text. Convert unboxes its value as an int, so a null value throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace HttpOutputPlugin
{
    [ValueConversion(typeof(string),typeof(VOLUME_UNIT))]
    public class VolumeUnitToTextConverter : IValueConverter
    {

        /// <summary>
        /// Only VOLUME_MM gives "mm"; every other int, including out-of-range codes, shows as "cm".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int type = (int)value;
            switch (type)
            {
                case (int)VOLUME_UNIT.VOLUME_MM:
                    return "mm";
                default:
                    return "cm";

            }
           
        }

        /// <summary>
        /// The match is exact and case-sensitive: "mm" gives VOLUME_MM, while "MM", null or any
        /// other string gives VOLUME_CM. The result is returned as an int rather than the enum.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            
            string type = (string)value;
            switch (type)
            {
                case "mm":
                    return (int)VOLUME_UNIT.VOLUME_MM;
                default:
                    return (int)VOLUME_UNIT.VOLUME_CM;

            }
        }
    }
    [ValueConversion(typeof(string), typeof(WEIGHT_UNIT))]
    public class WeightUnitToTextConverter : IValueConverter
    {

        /// <summary>
        /// WEIGHT_KG gives "kg"; any other int shows as "g".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int type = (int)value;
            switch (type)
            {
                case (int)WEIGHT_UNIT.WEIGHT_KG:
                    return "kg";
                default:
                    return "g";

            }

        }

        /// <summary>
        /// Only the exact text "kg" maps to WEIGHT_KG; everything else, null included, becomes
        /// WEIGHT_G.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {

            string type = (string)value;
            switch (type)
            {
                case "kg":
                    return (int)WEIGHT_UNIT.WEIGHT_KG;
                default:
                    return (int)WEIGHT_UNIT.WEIGHT_G;

            }
        }
    }
    [ValueConversion(typeof(string), typeof(ENCRYPT_RESULT_ENCODE))]
    public class EncryptResultEncodeToTextConverter : IValueConverter
    {

        /// <summary>
        /// An unknown code falls back to "Base64", so it reads the same as ENCODE_BASE64.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int type = (int)value;
            switch (type)
            {
                case (int)ENCRYPT_RESULT_ENCODE.ENCODE_BASE64:
                    return "Base64";
                case (int)ENCRYPT_RESULT_ENCODE.ENCODE_UPPER:
                    return "UpperCase";
                case (int)ENCRYPT_RESULT_ENCODE.ENCODE_LOWER:
                    return "LowerCase";
                default:
                    return "Base64";

            }

        }

        /// <summary>
        /// Unmatched text maps to ENCODE_BASE64, so an out-of-range code that was shown as "Base64"
        /// is written back as ENCODE_BASE64.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {

            string type = (string)value;
            switch (type)
            {
                case "Base64":
                    return (int)ENCRYPT_RESULT_ENCODE.ENCODE_BASE64;
                case "UpperCase":
                    return (int)ENCRYPT_RESULT_ENCODE.ENCODE_UPPER;
                case "LowerCase":
                    return (int)ENCRYPT_RESULT_ENCODE.ENCODE_LOWER;
                default:
                    return (int)ENCRYPT_RESULT_ENCODE.ENCODE_BASE64;

            }
        }
    }
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class Bool2VisibilityConverter : IValueConverter
    {

        /// <summary>
        /// Only Visible gives true; Hidden, Collapsed and a value that fails the cast all give
        /// false.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if ((Visibility)value == Visibility.Visible)
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// True shows the element. False, null or a non-bool value ends in Collapsed, which frees
        /// the element's layout space instead of hiding it in place.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if ((bool)value)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
            catch (Exception)
            {
                return Visibility.Collapsed;
            }
        }
    }
}
