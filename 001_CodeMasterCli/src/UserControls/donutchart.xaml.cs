/*
 * Draws a donut whose filled arc covers Percent of a full circle, with a label that shows the
 * value and a percent sign. Both are set only from the Percent change callback. CurrentPercent is
 * a separate string property, defaulting to "-", that this code does not read or write.
 */
using CodeMasterCli.Utils;
using Microsoft.Expression.Shapes;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace CodeMasterCli.UserControls
{
    /// <summary>
    /// Interaction logic for DonutChart.xaml
    /// </summary>
    public partial class DonutChart : UserControl
    {
        #region Constructor
        public DonutChart()
        {
            InitializeComponent();
        }
        #endregion

        #region Public Property 公共属性

        /// <summary>
        /// 百分百(0-100)
        /// </summary>
        public double Percent
        {
            get { return (double)GetValue(PercentProperty); }
            set { SetValue(PercentProperty, value); }
        }

        public string CurrentPercent
        {
            get { return (string)GetValue(CurrentPercentProperty); }
            set { SetValue(CurrentPercentProperty, value); }
        }
        #endregion

        #region Dependency Property 依赖项属性
        // Using a DependencyProperty as the backing store for Percent.  This enables animation, styling, binding, etc...
        [Description("百分比")]
        [Category("Data")]
        [Browsable(true)]
        public static readonly DependencyProperty PercentProperty =
            DependencyProperty.Register("Percent", typeof(double), typeof(DonutChart), new PropertyMetadata(0.0, new PropertyChangedCallback(PercentChangedCallBack)));

        /// <summary>
        /// Registered with no change callback, so setting it affects only whatever binds to it.
        /// </summary>
        public static readonly DependencyProperty CurrentPercentProperty =
            DependencyProperty.Register("CurrentPercent", typeof(string), typeof(DonutChart), new PropertyMetadata("-", null));
        #endregion

        #region Callback  回调函数

        /// <summary>
        /// 百分百属性变化时回调函数
        /// </summary>
        /// <param name="d">依赖属性所处于的类对象</param>
        /// <param name="e">事件参数</param>
        private static void PercentChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (e.OldValue == e.NewValue)
                {
                    return;
                }

                // Falls back to 0 if the new value is null.
                double percent = 0;
                if (e.NewValue != null)
                {
                    percent = (double)e.NewValue;
                }

                // The callback is static, so the instance is taken from d, the object whose
                // Percent changed.
                DonutChart donutChart = (DonutChart)d;
                // 3.6 degrees per percent: 25 gives 90 and 100 gives 360. Values are not clamped,
                // so 150 gives 540.
                donutChart.FillArea.EndAngle = percent * 3.6;
                // Uses the default double formatting, so 33.5 shows as "33.5%".
                donutChart.ShowLabel.Text = string.Format("{0}%", percent);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }
        #endregion
    }
}
