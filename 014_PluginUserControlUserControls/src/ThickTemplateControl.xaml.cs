/*
 * Panel of snippet buttons. Clicking one raises AddTemplateEvent with the button's trimmed content
 * text and leaves it to the subscriber to insert that text. The three flags are dependency
 * properties that default to true.
 */
using PluginUserControl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using HIK.Toolkit.WPF.CustomControls;
namespace PluginUserControl.UserControls
{
    /// <summary>
    /// ThickTemplateControl.xaml 的交互逻辑
    /// </summary>
    public partial class ThickTemplateControl : UserControlBase
    {
        public static readonly DependencyProperty DataTemplateEnableProperty =
            DependencyProperty.Register("DataTemplateEnable", typeof(bool), typeof(ThickTemplateControl), new PropertyMetadata(true));
        public bool DataTemplateEnable
        {
            get { return (bool)GetValue(DataTemplateEnableProperty); }
            set { SetValue(DataTemplateEnableProperty, value); }
        }

        public static readonly DependencyProperty BinaryEnableProperty =
            DependencyProperty.Register("BinaryEnable", typeof(bool), typeof(ThickTemplateControl), new PropertyMetadata(true));
        public bool BinaryEnable
        {
            get { return (bool)GetValue(BinaryEnableProperty); }
            set { SetValue(BinaryEnableProperty, value); }
        }

        public static readonly DependencyProperty KeyboardEventEnableProperty =
            DependencyProperty.Register("KeyboardEventEnable", typeof(bool), typeof(ThickTemplateControl), new PropertyMetadata(true));
        public bool KeyboardEventEnable
        {
            get { return (bool)GetValue(KeyboardEventEnableProperty); }
            set { SetValue(KeyboardEventEnableProperty, value); }
        }

        /// <summary>
        /// Raised once per snippet click; with no subscriber the click has no effect.
        /// </summary>
        public event AddTemplate AddTemplateEvent;

        public ThickTemplateControl()
        {
            InitializeComponent();
        }

        private void AddDataTemplate(object sender, RoutedEventArgs e)
        {
            // Requires the sender to be a ButtonEx with non-null Content. The text is trimmed so
            // whitespace around the button label is not inserted.
            ButtonEx senderControl = sender as ButtonEx;
            String tmpstr = senderControl.Content.ToString().Trim();
            if (AddTemplateEvent != null)
            {
                AddTemplateEvent(tmpstr);
            }
        }
    }
}
