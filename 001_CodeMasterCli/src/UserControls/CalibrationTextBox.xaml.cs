/*
 * Numeric input control that keeps a double Value between MinValue and MaxValue. The value changes
 * through the up and down buttons, which step by Increment, or through text typed into ValueText
 * and committed with Enter or on losing focus. Typed text is first rounded to as many decimals as
 * Increment prints and then clamped, and every assignment through the Value property also passes
 * ConvertValue. A change raises ValueChanged with the ValueText box, not the number, as its
 * argument.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace CodeMasterCli.UserControls
{
    /// <summary>
    /// 校准区域自定义控件
    /// </summary>
    public partial class CalibrationTextBox : UserControl, INotifyPropertyChanged
    {
        #region Action
        /// <summary>
        /// 文本框值改变
        /// </summary>
        public event Action<object> ValueChanged;
        #endregion

        #region 属性
       /// <summary>
        /// 命令是否单发成功属性
       /// </summary>
        public static readonly DependencyProperty IsSendSuccessProperty =
            DependencyProperty.Register("IsSendSuccess", typeof(bool), typeof(CalibrationTextBox) , new PropertyMetadata(true));
       /// <summary>
        /// 命令是否单发成功
       /// </summary>
        public bool IsSendSuccess
        {
            get { return (bool)GetValue(IsSendSuccessProperty); }
            set { SetValue(IsSendSuccessProperty, value); }
        }

        /// <summary>
        /// 值属性
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(CalibrationTextBox), new PropertyMetadata(0.0));
        /// <summary>
        /// 值
        /// </summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set 
            {
                // Only assignments through this CLR setter get the two-decimal cut; WPF bindings
                // and styles write ValueProperty directly and skip it.
                ConvertValue(ref value);
                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// 增量属性
        /// </summary>
        public static readonly DependencyProperty IncrementProperty =
            DependencyProperty.Register("Increment", typeof(double), typeof(CalibrationTextBox), new PropertyMetadata(1.0));
        /// <summary>
        /// 增量
        /// </summary>
        public double Increment
        {
            get { return (double)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }


        /// <summary>
        /// 最大值属性
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(double), typeof(CalibrationTextBox), new PropertyMetadata(double.MaxValue));
        /// <summary>
        /// 最大值属性
        /// </summary>
        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// 最小值属性
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(double), typeof(CalibrationTextBox), new PropertyMetadata(double.MinValue));
        /// <summary>
        /// 最小值属性
        /// </summary>
        public double MinValue
        {
            // With the default double.MinValue and double.MaxValue bounds, nothing is clamped
            // until the bounds are set.
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }
        #endregion

        #region 构造及事件

        /// <summary>
        /// 构造
        /// </summary>
        public CalibrationTextBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 增加键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            // Overshoot is clamped rather than rejected, e.g. Value 9.5, Increment 1 and MaxValue
            // 10 give 10, not 10.5.
            double value = this.Value+this.Increment;
            if (value > this.MaxValue)
            {
                this.Value = this.MaxValue;
            }
            else
            {
                this.Value = value;
            }
            // Raised on every click, even when Value already sat at the bound and did not move.
            this.OnValueChanged();

            // After a step up, stepping down is possible again; UpButton itself is only disabled
            // by ValueHandle.
            this.DownButton.IsEnabled = true;
        }
        /// <summary>
        /// 减少键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            double value = this.Value - this.Increment;
            if (value < this.MinValue)
            {
                this.Value = this.MinValue;
            }
            else
            {
                this.Value = value;
            }
            this.OnValueChanged();

            this.UpButton.IsEnabled = true;
        }

        /// <summary>
        /// Losing focus and pressing Enter both commit the text; other keys only edit it.
        /// </summary>
        private void ValueText_LostFocus(object sender, RoutedEventArgs e)
        {
            this.ValueHandle();
        }

        private void ValueText_KeyDown(object sender, KeyEventArgs e)
        {
            if (Key.Return == e.Key)
            {
                this.ValueHandle();
            }
        }
        #endregion
        #region 实现

        /// <summary>
        /// 值改变
        /// </summary>
        private void OnValueChanged()
        {
            if (this.ValueChanged != null)
            {
                // Handlers receive the ValueText control and must read its text to get the value.
                this.ValueChanged(this.ValueText);
            }
        }

        /// <summary>
        /// 截取至两位小数，第三位小数大于5时进位
        /// </summary>
        /// <param name="value">值</param>
        private void ConvertValue(ref double value)
        {
            // Works on the ToString text: with more than two digits after a '.', it keeps the
            // integer part, the dot and two digits, and adds 0.01 when the third digit is above 5.
            // E.g. 1.236 gives 1.23 + 0.01 = 1.24, while 1.235 gives 1.23, since 5 is not above 5.
            string[] parts = value.ToString().Split(new char[] { '.' });
            if (parts.Length > 1 && parts[1].Length > 2)
            {
                int length = parts[0].Length + 3;
                if (double.Parse(parts[1].Substring(2, 1)) > 5)
                {
                    value = Convert.ToDouble(value.ToString().Substring(0, length)) + 0.01;
                    return;
                }
                value = Convert.ToDouble(value.ToString().Substring(0, length));
            }
        }

        /// <summary>
        /// 值处理
        /// </summary>
        private void ValueHandle()
        {
            try
            {
                double value = 0;
                double oldValue = this.Value;
                // Non-numeric text reassigns the current Value, which only reapplies ConvertValue;
                // the box is not rewritten and no ValueChanged is raised.
                if (!double.TryParse(this.ValueText.Text, out value))
                {
                    //值非数字无效值
                    this.Value = this.Value;
                    return;
                }

                // The decimals that Increment prints set the rounding, e.g. 0.05 gives 2, and 1
                // gives 0, so 3.7 becomes 4. Math.Round sends midpoints to even, so 2.5 gives 2.
                string incStr = this.Increment.ToString();
                var temp = incStr.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                var len = temp.Length > 1 ? temp[1].Length : 0;
                double parseV = Math.Round(double.Parse(this.ValueText.Text), len);
                if (parseV > this.MaxValue)
                {
                    this.Value = this.MaxValue;
                }
                else if (parseV < this.MinValue)
                {
                    this.Value = this.MinValue;
                }
                else
                {
                    this.Value = parseV;
                }
                // The box is rewritten to show the stored, clamped and cut number instead of what
                // was typed.
                this.ValueText.Text = this.Value.ToString();
                if (this.Value != oldValue)
                {
                    this.OnValueChanged();
                }
                // A button is disabled only when the rounded input equals its bound exactly; input
                // beyond a bound is compared before clamping.
                this.UpButton.IsEnabled = parseV == this.MaxValue ? false : true;
                this.DownButton.IsEnabled = parseV == this.MinValue ? false : true;
            }
            catch (Exception)
            {
                // Any exception, such as Math.Round rejecting more than 15 decimals, resets the
                // control to MinValue.
                this.Value = this.MinValue;
                this.ValueText.Text = this.Value.ToString();
            }
        }
        #endregion

        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
