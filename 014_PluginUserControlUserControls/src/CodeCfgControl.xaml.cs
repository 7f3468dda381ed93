/*
 * Hosts a code-configuration panel that exposes a split type, front, back and middle delimiter
 * strings, and CustomNoread text as WPF dependency properties for binding. Each of the three
 * delimiter properties runs a coerce callback on every assignment. That callback asks LengthCheck
 * whether the new string is at most 100 characters long, counting each {0x..}-style hex token as a
 * single character. If the check fails, the property keeps its previous value. SplitType and
 * CustomNoread carry only defaults and have no validation.
 */
using PluginUserControl.UserControls;
using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;


namespace PluginUserControl.UserControls
{
    /// <summary>
    /// CodeCfgControl.xaml 的交互逻辑
    /// </summary>
    public partial class CodeCfgControl : UserControlBase
    {
        #region DependencyProperty
        /// <summary>
        /// Defaults to 0 and has no coerce or change callback, so any integer is stored as given.
        /// </summary>
        public static readonly DependencyProperty SplitTypeProperty = DependencyProperty.Register("SplitType",
                                                                                                typeof(int),
                                                                                                typeof(CodeCfgControl),
                                                                                                new PropertyMetadata(0));

        /// <summary>
        /// Registered with no property-changed callback (the null) and FrontCoerceCurrentValue as
        /// the coerce callback, so every local, bound or styled value for FrontDelimiter passes the
        /// length rule before it is stored.
        /// </summary>
        public static readonly DependencyProperty FrontDelimiterProperty =
            DependencyProperty.Register("FrontDelimiter",
                                        typeof(string),
                                        typeof(CodeCfgControl),
                                        new PropertyMetadata(String.Empty, null, FrontCoerceCurrentValue));

        /// <summary>
        /// Same shape as FrontDelimiter, with BackCoerceCurrentValue enforcing the length rule.
        /// </summary>
        public static readonly DependencyProperty BackDelimiterProperty =
            DependencyProperty.Register("BackDelimiter",
                                        typeof(string),
                                        typeof(CodeCfgControl),
                                        new PropertyMetadata(String.Empty, null, BackCoerceCurrentValue));

        /// <summary>
        /// Same shape as FrontDelimiter, with MiddleCoerceCurrentValue enforcing the length rule.
        /// </summary>
        public static readonly DependencyProperty MiddleDelimiterProperty =
            DependencyProperty.Register("MiddleDelimiter",
                                        typeof(string),
                                        typeof(CodeCfgControl),
                                        new PropertyMetadata(String.Empty, null, MiddleCoerceCurrentValue));

        /// <summary>
        /// Unlike the delimiters, CustomNoread has no coerce callback, so a string of any length is
        /// stored.
        /// </summary>
        public static readonly DependencyProperty CustomNoreadProperty = DependencyProperty.Register("CustomNoread",
                                                                                                    typeof(string),
                                                                                                    typeof(CodeCfgControl),
                                                                                                    new PropertyMetadata(
                                                                                                        string.Empty));
        /// <summary>
        /// 分隔符类型
        /// </summary>
        public int SplitType
        {
            get { return (int)GetValue(SplitTypeProperty); }
            set { SetValue(SplitTypeProperty, value); }
        }

        /// <summary>
        /// 左边界字符
        /// </summary>
        public string FrontDelimiter
        {
            get { return (string)GetValue(FrontDelimiterProperty); }
            set { SetValue(FrontDelimiterProperty, value); }
        }

        /// <summary>
        /// 右边界字符
        /// </summary>
        public string BackDelimiter
        {
            get { return (string)GetValue(BackDelimiterProperty); }
            set { SetValue(BackDelimiterProperty, value); }
        }

        /// <summary>
        /// 中间分隔字符
        /// </summary>
        public string MiddleDelimiter
        {
            get { return (string)GetValue(MiddleDelimiterProperty); }
            set { SetValue(MiddleDelimiterProperty, value); }
        }

        public string CustomNoread
        {
            get { return (string)GetValue(CustomNoreadProperty); }
            set { SetValue(CustomNoreadProperty, value); }
        }

        /// <summary>
        /// Coerce callback for MiddleDelimiter: reads the value currently held and tests the
        /// incoming one against a limit of 100. It returns the incoming string if it passes and the
        /// current one if it fails, so a too-long string leaves the property unchanged instead of
        /// being truncated.
        /// </summary>
        private static object MiddleCoerceCurrentValue(DependencyObject d, object value)
        {
            CodeCfgControl currentObject = (CodeCfgControl)d;
            string oldDelimiter = currentObject.MiddleDelimiter;
            string currentNewDelimiter = (string)value;
            // Each delimiter callback passes its own literal 100, so changing this limit affects
            // only MiddleDelimiter.
            bool checkResult = currentObject.LengthCheck(currentNewDelimiter, 100);
            if (false == checkResult)
            {
                currentObject.MiddleDelimiter = oldDelimiter;
                return currentObject.MiddleDelimiter;
            }
            return currentNewDelimiter;
        }

        /// <summary>
        /// Same logic as MiddleCoerceCurrentValue, applied to FrontDelimiter; a rejected value
        /// keeps the earlier front delimiter.
        /// </summary>
        private static object FrontCoerceCurrentValue(DependencyObject d, object value)
        {
            CodeCfgControl currentObject = (CodeCfgControl)d;
            string oldDelimiter = currentObject.FrontDelimiter;
            string currentNewDelimiter = (string)value;
            bool checkResult = currentObject.LengthCheck(currentNewDelimiter, 100);
            if (false == checkResult)
            {
                currentObject.FrontDelimiter = oldDelimiter;
                return currentObject.FrontDelimiter;
            }
            return currentNewDelimiter;
        }

        /// <summary>
        /// Same logic as MiddleCoerceCurrentValue, applied to BackDelimiter; a rejected value keeps
        /// the earlier back delimiter.
        /// </summary>
        private static object BackCoerceCurrentValue(DependencyObject d, object value)
        {
            CodeCfgControl currentObject = (CodeCfgControl)d;
            string oldDelimiter = currentObject.BackDelimiter;
            string currentNewDelimiter = (string)value;
            bool checkResult = currentObject.LengthCheck(currentNewDelimiter, 100);
            if (false == checkResult)
            {
                currentObject.BackDelimiter = oldDelimiter;
                return currentObject.BackDelimiter;
            }
            return currentNewDelimiter;
        }

        /// <summary>
        /// Returns true when the effective length of strValue is at most nMaxLength, where
        /// effective length is the raw length minus five per matched hex token. Any exception
        /// yields false, including the one Regex.Matches throws for a null string, so a null
        /// delimiter is rejected.
        /// </summary>
        private bool LengthCheck(string strValue, int nMaxLength)
        {
            bool isSucceed = false;

            try
            {
                // Matches a literal "{0x", two hex digits and "}", six characters in all;
                // IgnoreCase also accepts forms such as {0X0A} or {0x0a}.
                Regex regex = new Regex(@"{0x[0-9a-f][0-9a-f]}", RegexOptions.IgnoreCase);
                MatchCollection matches = regex.Matches(strValue);
                // Subtracting 5 from each six-character token counts it as one character:
                // "{0x0D}{0x0A}AB" has raw length 14 and two matches, giving 14 - 10 = 4.
                int delimiterLength = strValue.Length - (matches.Count * 5);
                // The comparison is strict, so an effective length of exactly 100 passes and 101
                // fails.
                isSucceed = (delimiterLength > nMaxLength) ? false : true;
            }
            catch
            {
                isSucceed = false;
            }

            return isSucceed;
        }

        #endregion
        public CodeCfgControl()
        {
            // Builds the XAML-defined content; the dependency properties keep their registered
            // defaults until something sets them.
            InitializeComponent();
        }
    }
}
