/*
 * Shows a list of codes in a WPF TextBox, one per line, with bracketed parts removed, and cuts the
 * end with "..." when the text overflows the box. FormatTextTrimmed cleans and joins the codes,
 * then asks Fits, which lays the text out with the box's own font through FormattedText, whether
 * it fits the space inside the padding.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Media;

namespace CodeMasterCli.Utils
{
    /// <summary>
    /// 文本框显示处理
    /// </summary>
    public class TextBoxUtils
    {
        /// <summary>
        /// A bracketed part, in ASCII or full-width brackets, e.g. "(EAN13)" in "6901234(EAN13)".
        /// </summary>
        private static readonly Regex _bracketRegex = new Regex(@"\([^)]*\)|（[^）]*）");

        private const string _ellipsis = "...";

        /// <summary>
        /// 去除括号内的值后显示条码. Codes go one per line. When the box has been laid out and the text
        /// does not fit its visible lines, the end is cut and "..." appended.
        /// </summary>
        public void FormatTextTrimmed(List<string> codeList, TextBox textBox)
        {
            try
            {
                List<string> codes = new List<string>();
                foreach (string code in codeList)
                {
                    // A null entry becomes empty; "6901234(EAN13)" becomes "6901234", and a code
                    // made only of a bracketed part is dropped.
                    string value = _bracketRegex.Replace(code ?? string.Empty, string.Empty).Trim();
                    if (!string.IsNullOrEmpty(value))
                    {
                        codes.Add(value);
                    }
                }
                string text = string.Join("\r\n", codes);
                textBox.Text = text;

                // Eight more units come off besides the padding: a box 200 wide with padding 4 on
                // each side is measured at 184.
                double width = textBox.ActualWidth - textBox.Padding.Left - textBox.Padding.Right - 8;
                double height = textBox.ActualHeight - textBox.Padding.Top - textBox.Padding.Bottom;
                // Before the box is laid out its actual size is 0, so the full text stays uncut.
                if (width <= 0 || height <= 0)
                {
                    return;
                }
                if (Fits(text, textBox, width, height))
                {
                    return;
                }
                int length = text.Length;
                // Removes one character at a time from the end until the shortened text plus "..."
                // fits; if nothing fits, only "..." is shown.
                while (length > 0 && !Fits(text.Substring(0, length) + _ellipsis, textBox, width, height))
                {
                    length--;
                }
                textBox.Text = text.Substring(0, length) + _ellipsis;
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        private bool Fits(string text, TextBox textBox, double width, double height)
        {
            Typeface typeface = new Typeface(textBox.FontFamily, textBox.FontStyle, textBox.FontWeight, textBox.FontStretch);
            FormattedText formattedText = new FormattedText(text, CultureInfo.CurrentCulture, textBox.FlowDirection, typeface, textBox.FontSize, textBox.Foreground);
            // Without wrapping, the width of the widest line decides and the height is not
            // checked.
            if (textBox.TextWrapping == System.Windows.TextWrapping.NoWrap)
            {
                return formattedText.Width <= width;
            }
            // With wrapping, lines break at the given width, so the total height decides the fit.
            formattedText.MaxTextWidth = width;
            return formattedText.Height <= height;
        }
    }
}
