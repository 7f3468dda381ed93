/*
 * Edits an IPv4 address as four text boxes, valueFirst to valueFourth, kept in step with the
 * dotted string in the Text dependency property. Setting Text, by binding or by code, runs
 * ConvertValue, which splits the string on dots and raises PropertyChanged for each segment
 * property. Setting a segment property instead rebuilds Text in ResetText and recomputes IsValid.
 * Keystrokes are filtered per box: dots and Enter jump to the next box, non-digits are rejected,
 * and an edit that leaves more than three characters or a value outside 0–255 is undone.
 * IpValueChangedEvent fires only when focus leaves the whole control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CodeMasterCli.UserControls
{
    /// <summary>
    /// Interaction logic for TextBoxIP.xaml
    /// </summary>
    public partial class TextBoxIP : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// Inclusive range that each segment's number must stay within, enforced in tb_TextChanged.
        /// </summary>
        private int min = 0;
        private int max = 255;

        /// <summary>
        /// Starts true and is recomputed only in ResetText, so assigning Text alone never changes
        /// it.
        /// </summary>
        private bool _isValid = true;

        private string _addressFirst;
        private string _addressSecond;
        private string _addressThird;
        private string _addressFourth;

        public TextBoxIP()
        {
            InitializeComponent();
            // Text still holds its default "" at this point, so this call clears all four boxes.
            ResetValue(this.Text);
            this.LostKeyboardFocus += TextBoxIP_LostKeyboardFocus;
        }

        /// <summary>
        /// Raised with this control as sender when an edit is committed, i.e. when the keyboard
        /// focus leaves the four boxes.
        /// </summary>
        public event Action<object> IpValueChangedEvent;

        /// <summary>
        /// The dotted address; the same value as Text.
        /// </summary>
        public string Value
        {
            get { return Text; }
            set { Text = value; }
        }

        private void TextBoxIP_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            DependencyObject newFocus = e.NewFocus as DependencyObject;
            // Focus moving between the inner boxes also raises LostKeyboardFocus here.
            // IsAncestorOf filters those moves out, so the event fires when focus goes outside the
            // control or to nothing.
            if (newFocus != null && IsAncestorOf(newFocus))
            {
                return;
            }
            if (IpValueChangedEvent != null)
            {
                IpValueChangedEvent(this);
            }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            // A binding sets the property without calling this setter, which is why ConvertValue
            // also splits the string; ResetValue here only fills the backing fields, without
            // notifications.
            set { SetValue(TextProperty, value); ResetValue(value); }
        }
        // Using a DependencyProperty as the backing store for Text.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(TextBoxIP),
           new UIPropertyMetadata("", ConvertValue));

        private static void ConvertValue(DependencyObject obj, DependencyPropertyChangedEventArgs r)
        {
            TextBoxIP tb = obj as TextBoxIP;
            if (tb == null)
                return;

            var values = (tb.Text ?? "").Split('.');
            if (values.Length > 0)
            {
                tb._addressFirst = values[0];
                tb.OnPropertyChanged("AddressFirst");
            }
            if (values.Length > 1)
            {
                tb._addressSecond = values[1];
                tb.OnPropertyChanged("AddressSecond");
            }
            if (values.Length > 2)
            {
                tb._addressThird = values[2];
                tb.OnPropertyChanged("AddressThird");
            }
            if (values.Length > 3)
            {
                tb._addressFourth = values[3];
                tb.OnPropertyChanged("AddressFourth");
            }
        }

        #region 八位段属性

        /// <summary>
        /// 地址第一段
        /// </summary>
        public string AddressFirst
        {
            get { return _addressFirst; }
            set
            {
                // An emptied box is stored as "0", so clearing a segment never leaves an empty
                // part in the rebuilt Text.
                _addressFirst = string.IsNullOrEmpty(value) ? "0" : value;
                ResetText();
                OnPropertyChanged("AddressFirst");
            }
        }

        /// <summary>
        /// 地址第二段
        /// </summary>
        public string AddressSecond
        {
            get { return _addressSecond; }
            set
            {
                _addressSecond = string.IsNullOrEmpty(value) ? "0" : value;
                ResetText();
                OnPropertyChanged("AddressSecond");
            }
        }

        /// <summary>
        /// 地址第三段
        /// </summary>
        public string AddressThird
        {
            get { return _addressThird; }
            set
            {
                _addressThird = string.IsNullOrEmpty(value) ? "0" : value;
                ResetText();
                OnPropertyChanged("AddressThird");
            }
        }

        /// <summary>
        /// 地址第四段
        /// </summary>
        public string AddressFourth
        {
            get { return _addressFourth; }
            set
            {
                _addressFourth = string.IsNullOrEmpty(value) ? "0" : value;
                ResetText();
                OnPropertyChanged("AddressFourth");
            }
        }

        /// <summary>
        /// 地址检测
        /// </summary>
        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                _isValid = value;
                OnPropertyChanged("IsValid");
            }
        }
        #endregion

        /// <summary>
        /// 手动赋值
        /// </summary>
        private void ResetText()
        {
            try
            {
                // Fields that were never assigned are null and format as empty, so setting only
                // AddressFirst to "1" yields "1...".
                var ipStr = string.Format("{0}.{1}.{2}.{3}", _addressFirst, _addressSecond, _addressThird, _addressFourth);
                // Writing through SetValue bypasses the Text setter, so ResetValue does not run.
                // ConvertValue still runs when the string differs from the current Text, splitting
                // it back into the same fields and raising their notifications.
                SetValue(TextProperty, ipStr);

                //检测ip是否合法
                System.Net.IPAddress checkIpResult;
                // A failed parse only sets IsValid to false; Text keeps the string built above.
                IsValid = System.Net.IPAddress.TryParse(ipStr, out checkIpResult);
            }
            catch (Exception ex)
            {
                CodeMasterCli.Utils.SingleInstance<CodeMasterCli.Utils.Logger>.GetInstance().log.Error(ex);
            }
        }

        private void ResetValue(string value)
        {
            try
            {
                // An empty value clears the visible boxes but leaves the four backing fields as
                // they were.
                if (string.IsNullOrEmpty(value))
                {
                    valueFirst.Text = "";
                    valueSecond.Text = "";
                    valueThird.Text = "";
                    valueFourth.Text = "";
                    return;
                }

                var values = value.Split('.');
                if (values.Length > 0)
                {
                    _addressFirst = values[0];
                }
                if (values.Length > 1)
                {
                    _addressSecond = values[1];
                }
                if (values.Length > 2)
                {
                    _addressThird = values[2];
                }
                if (values.Length > 3)
                {
                    _addressFourth = values[3];
                }
            }
            catch (Exception ex)
            {
                CodeMasterCli.Utils.SingleInstance<CodeMasterCli.Utils.Logger>.GetInstance().log.Error(ex);
            }
        }

        private string FormatIp(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return "0";
            }
            return str;
        }

        /// <summary>
        /// 判断是数字
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private bool IsNotNum(string text)
        {
            // Returns true when the text contains any non-digit: "7" gives false, "7a" gives true,
            // and an empty string gives false.
            Regex re = new Regex("[^0-9]+");
            return re.IsMatch(text);
        }
        /// <summary>
        /// 处理三位数问题
        /// </summary>
        /// <param name="tb"></param>
        /// <param name="text"></param>
        private void HandleTbText(TextBox tb, string text)
        {
            // Acts only when the box holds two characters and the typed text is all digits. The
            // caller marks the input handled, so this insertion replaces WPF's own, and the caret
            // position picks the slot: with "19" and "2" typed, caret 0 gives "219", caret 1 gives
            // "129", and the end gives "192".
            if (tb.Text.Length == 2 && !IsNotNum(text))
            {
                string str1 = tb.Text.Substring(0, 1);
                string str2 = tb.Text.Substring(1, 1);

                if (tb.SelectionStart == 0)
                {
                    tb.Text = string.Format("{0}{1}{2}", text, str1, str2);
                }
                else if (tb.SelectionStart == 1)
                {
                    tb.Text = string.Format("{0}{1}{2}", str1, text, str2);
                }
                else
                {
                    tb.Text = string.Format("{0}{1}{2}", str1, str2, text);
                }
            }
        }

        private void tb_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                var tb = sender as TextBox;
                if (tb == null)
                {
                    return;
                }

                // && binds tighter than ||, so the last three tests form one group: a dot, a
                // line-break character, or a digit typed into a two-character box with no
                // selection. Each case moves focus to the next box with the caret at its end and
                // swallows the input, so dots and line breaks are never inserted; in the fourth
                // box focus stays where it is.
                if (e.Text == "." || e.Text == "\r" || e.Text == "\n" || e.Text == "\r\n" || e.Text == "\n\r" || tb.Text.Length == 2 && tb.SelectionLength == 0 && !IsNotNum(e.Text))
                {
                    //判断位数
                    HandleTbText(tb, e.Text);
                    switch (tb.Name)
                    {
                        case "valueFirst":
                            valueSecond.Focus(); valueSecond.SelectionStart = valueSecond.Text.Length;
                            break;
                        case "valueSecond":
                            valueThird.Focus(); valueThird.SelectionStart = valueThird.Text.Length;
                            break;
                        case "valueThird":
                            valueFourth.Focus(); valueFourth.SelectionStart = valueFourth.Text.Length;
                            break;
                        default:
                            break;
                    }

                    e.Handled = true;
                }
                else
                {
                    // Any other input is blocked if it contains a non-digit and passes through
                    // otherwise.
                    e.Handled = IsNotNum(e.Text);
                }
            }
            catch (Exception ex)
            {
                CodeMasterCli.Utils.SingleInstance<CodeMasterCli.Utils.Logger>.GetInstance().log.Error(ex);
            }
        }

        private void tb_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            try
            {
                var tb = sender as TextBox;
                if (tb == null)
                {
                    return;
                }

                TextChange[] change = new TextChange[e.Changes.Count];
                e.Changes.CopyTo(change, 0);
                // Only the first recorded change is examined; deletions and changes that add
                // nothing are left alone.
                int offset = change[0].Offset;
                if (change[0].AddedLength <= 0 || tb.Text.Length <= offset)
                {
                    return;
                }

                double v = 0;
                // The added characters are removed and the caret returns to where they were
                // inserted. Typing "6" after "25" gives "256", which is above max, so the box goes
                // back to "25"; typing into "000" is undone by the three-character limit.
                if (change[0].AddedLength <= 0 || tb.Text.Length > 3 || !double.TryParse(tb.Text, out v) || v > max || v < min)
                {
                    tb.Text = tb.Text.Remove(offset, change[0].AddedLength);
                    tb.Select(offset, 0);
                }
            }
            catch (Exception ex)
            {
                CodeMasterCli.Utils.SingleInstance<CodeMasterCli.Utils.Logger>.GetInstance().log.Error(ex);
            }
        }

        #region 绑定

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        private void CommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Any command routed to this handler is reported as unavailable and marked handled, so
            // it is not offered further up the tree.
            e.CanExecute = false;
            e.Handled = true;
        }
    }
}
