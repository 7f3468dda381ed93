/*
 * Lays out two NumericControls side by side with a dash between them. Their limits and values are
 * exposed as pass-through properties. Each Left or Right property reads or writes the matching
 * inner control directly and keeps no state of its own. Nothing here ties the lower value to the
 * upper one.
 */
using HIK.Toolkit.WPF.UserControls;
using System.Windows;
using System.Windows.Controls;

namespace CodeMasterCli.UserControls
{
    /// <summary>
    /// 范围输入控件: two number boxes, lower and upper value, with their own limits and a shared
    /// step.
    /// </summary>
    public class RangeControl : UserControl
    {
        /// <summary>
        /// With private setters, callers can reach the inner controls, for example to handle their
        /// events, but cannot replace them.
        /// </summary>
        public NumericControl LeftNumericControl { get; private set; }
        public NumericControl RightNumericControl { get; private set; }

        public RangeControl()
        {
            LeftNumericControl = new NumericControl() { Width = 120 };
            RightNumericControl = new NumericControl() { Width = 120 };
            StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal };
            panel.Children.Add(LeftNumericControl);
            panel.Children.Add(new TextBlock() { Text = "-", Margin = new Thickness(6, 0, 6, 0), VerticalAlignment = VerticalAlignment.Center });
            panel.Children.Add(RightNumericControl);
            Content = panel;
        }

        public double LeftMinValue { get { return LeftNumericControl.MinValue; } set { LeftNumericControl.MinValue = value; } }
        public double LeftMaxValue { get { return LeftNumericControl.MaxValue; } set { LeftNumericControl.MaxValue = value; } }
        public double RightMinValue { get { return RightNumericControl.MinValue; } set { RightNumericControl.MinValue = value; } }
        public double RightMaxValue { get { return RightNumericControl.MaxValue; } set { RightNumericControl.MaxValue = value; } }
        public double LeftValue { get { return LeftNumericControl.Value; } set { LeftNumericControl.Value = value; } }
        public double RightValue { get { return RightNumericControl.Value; } set { RightNumericControl.Value = value; } }

        /// <summary>
        /// The setter writes both controls, but the getter reads only the left one. An increment
        /// set directly on RightNumericControl is therefore not seen here.
        /// </summary>
        public double Increment
        {
            get { return LeftNumericControl.Increment; }
            set
            {
                LeftNumericControl.Increment = value;
                RightNumericControl.Increment = value;
            }
        }
    }
}
