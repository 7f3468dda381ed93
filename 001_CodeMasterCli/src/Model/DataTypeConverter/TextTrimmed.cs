/*
 * Decides whether a TextBlock is showing more text than fits, so that a binding can show an extra
 * element only when the text is cut off. Convert receives the TextBlock itself as the bound value,
 * measures its text in its own font and returns Visible or Collapsed. The converter only works one
 * way.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace CodeMasterCli.Model.DataTypeConverter
{
    /// <summary>
    /// 文本字符串转换类
    /// 用于判断TextBlock控件是否包含超出其边界的字符串
    /// 若超出，在其后添加悬浮窗
    /// </summary>
    public class TextTrimmed : IValueConverter
    {
        /// <summary>
        /// A null value gives Collapsed. Any non-null value must be a TextBlock, or the cast
        /// throws. Before layout, ActualWidth is 0, so any text with a measured width of one pixel
        /// or more counts as trimmed.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }

			TextBlock textBlock = (TextBlock)value;
			bool isTrimmed = IsTextTrimmed(textBlock);
			if (isTrimmed)
			{
				return Visibility.Visible;
			}
			else
			{
				return Visibility.Collapsed;
			}
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 判断TextBlock文本内容是否超出边界
        /// </summary>
        /// <param name="textBlock"></param>
        /// <returns></returns>
        public bool IsTextTrimmed(TextBlock textBlock)
        {
            Typeface typeface = new Typeface(
                textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);

            FormattedText ft = new FormattedText(
                textBlock.Text, System.Threading.Thread.CurrentThread.CurrentCulture,
                textBlock.FlowDirection, typeface, textBlock.FontSize, textBlock.Foreground);

            // Both widths are cut down to whole pixels before they are compared. For example, a
            // text width of 120.7 against an ActualWidth of 120.2 becomes 120 against 120, which
            // is not trimmed.
            return (int)ft.Width > (int)textBlock.ActualWidth;
        }
    }
}
