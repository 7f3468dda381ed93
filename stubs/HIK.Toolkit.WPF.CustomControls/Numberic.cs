// Stand-in for the maker's toolkit control Numberic: a number box whose Value is edited as text, taken on Enter or focus lost.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace HIK.Toolkit.WPF.CustomControls
{
    public class Numberic : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(double), typeof(Numberic),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((Numberic)d).Text = e.NewValue.ToString()));

        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        /// <summary>
        /// Raised after the user's typed value, taken on Enter or focus lost, changed Value (and a two-way binding has passed it on).
        /// </summary>
        public event RoutedEventHandler OnValueChanged;

        public Numberic()
        {
            Text = "0";
            LostKeyboardFocus += (s, e) => Commit();
            KeyDown += (s, e) => { if (e.Key == Key.Enter) Commit(); };
        }

        private void Commit()
        {
            double value;
            if (double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value) && value != Value)
            {
                Value = value;
                OnValueChanged?.Invoke(this, new RoutedEventArgs());
            }
        }
    }
}
