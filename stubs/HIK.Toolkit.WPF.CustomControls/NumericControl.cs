// Stand-in for the maker's toolkit control NumericControl (namespace HIK.Toolkit.WPF.UserControls): a number box with ▲/▼ buttons whose Value keeps as many decimals as Increment has.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace HIK.Toolkit.WPF.UserControls
{
    public class NumericControl : UserControl
    {
        private double _value;

        public double MinValue { get; set; } = double.MinValue;
        public double MaxValue { get; set; } = double.MaxValue;
        public double Increment { get; set; } = 1;

        /// <summary>
        /// Rounded to Increment's decimals and held within MinValue and MaxValue; ValueText shows it.
        /// </summary>
        public double Value
        {
            get => _value;
            set
            {
                string[] parts = Increment.ToString("R", CultureInfo.InvariantCulture).Split('.');
                _value = Math.Max(MinValue, Math.Min(MaxValue, Math.Round(value, parts.Length > 1 ? parts[1].Length : 0)));
                ValueText.Text = _value.ToString();
            }
        }

        /// <summary>
        /// The text box. A typed value is taken into Value on Enter or focus lost, before the caller's own handlers of these events run.
        /// </summary>
        public TextBox ValueText { get; }

        /// <summary>
        /// Raised after ▲/▼ changed Value, with ValueText as the argument.
        /// </summary>
        public event Action<object> ValueChanged;

        public NumericControl()
        {
            ValueText = new TextBox { Text = "0", VerticalContentAlignment = VerticalAlignment.Center };
            ValueText.LostFocus += (s, e) => Commit();
            ValueText.KeyDown += (s, e) => { if (e.Key == Key.Enter) Commit(); };
            Button up = new Button { Content = "▲", FontSize = 7, Padding = new Thickness(0) };
            Button down = new Button { Content = "▼", FontSize = 7, Padding = new Thickness(0) };
            up.Click += (s, e) => Step(Increment);
            down.Click += (s, e) => Step(-Increment);
            UniformGrid buttons = new UniformGrid { Rows = 2, Width = 20 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            DockPanel.SetDock(buttons, Dock.Right);
            DockPanel panel = new DockPanel();
            panel.Children.Add(buttons);
            panel.Children.Add(ValueText);
            Content = panel;
        }

        private void Commit()
        {
            // Text that is no number gives the current Value back.
            double value;
            Value = double.TryParse(ValueText.Text, out value) ? value : Value;
        }

        private void Step(double delta)
        {
            Value = Value + delta;
            ValueChanged?.Invoke(ValueText);
        }
    }
}
