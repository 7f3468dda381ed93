/*
 * Asks whether to save changed configuration: Save runs the save action and closes the window,
 * while either of the other two buttons runs the optional back action and then closes it.
 */
namespace PriteNexServerWPF.View
{
    using System;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// ConfigSaveTipWindow.xaml 的交互逻辑 (after 001 ConfigSaveTipWindow)
    /// </summary>
    public partial class ConfigSaveTipWindow : Window
    {
        private Action SaveConfig;

        private Action BackConfig;

        public ConfigSaveTipWindow(Action SaveConfig, Action BackConfig)
        {
            this.InitializeComponent();
            this.SaveConfig = SaveConfig;
            this.BackConfig = BackConfig;
        }

        private void Window_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Back();
        }

        private void BtnCanel_Click(object sender, RoutedEventArgs e)
        {
            Back();
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // SaveConfig is called without a null check, so it must be supplied; BackConfig is not
            // run on this path.
            this.SaveConfig();
            this.Close();
        }

        private void Back()
        {
            // BackConfig may be null; ConfigWindow passes null, so cancelling there just closes
            // the window.
            if (BackConfig != null)
            {
                BackConfig();
            }
            this.Close();
        }
    }
}
