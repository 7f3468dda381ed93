/*
 * Three WPF value converters between Visibility and bool or int. Each Convert casts the incoming
 * object directly. Each ConvertBack compares only against Visibility.Visible, so Hidden is treated
 * the same as Collapsed. Any cast failure is caught and replaced by a fixed fallback.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace CodeMasterCli.Model.DataTypeConverter
{
    [ValueConversion(typeof(bool), typeof(System.Windows.Visibility))]
    class Bool2VisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Visible gives true; Hidden and Collapsed give false. A non-Visibility value fails the
        /// cast and also gives false.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if ((Visibility)value == Visibility.Visible)
                    return true;
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Only a boxed true gives Visible; false, null or a non-bool value all end as Collapsed.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if ((bool)value == true)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
            catch (Exception)
            {
                return Visibility.Collapsed;
            }
        }
    }
    /// <summary>
    /// Inverse mapping: false shows and true collapses. Its Convert falls back to Collapsed on a
    /// bad value, while its ConvertBack falls back to true.
    /// </summary>
    class BoolFalse2VisibilityConverter : IValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if ((Visibility)value == Visibility.Visible)
                    return false;
                else
                    return true;
            }
            catch (Exception)
            {
                return true;
            }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if ((bool)value == false)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
            catch (Exception)
            {
                return Visibility.Collapsed;
            }
        }
    }

    [ValueConversion(typeof(int), typeof(System.Windows.Visibility))]
    class Int2VisibilityConverter : IValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if ((Visibility)value == Visibility.Visible)
                    return 1;
                else
                    return 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Any non-zero int, including negatives such as -3, gives Visible. The value must be a
        /// boxed int: a boxed long or double cannot be unboxed as int, so it throws and yields
        /// Collapsed.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if ((int)value != 0)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
            catch (Exception)
            {
                return Visibility.Collapsed;
            }
        }
    }
}
