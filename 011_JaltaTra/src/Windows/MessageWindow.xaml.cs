/*
 * Shows a message, optionally with buttons; only OK_Click sets DialogResult to true, while
 * Button_Click just closes, so a modal caller sees true only after OK.
 */
using System.Windows;

namespace JaltaTra.Windows
{
    /// <summary>
    /// MessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageWindow : Window
    {
        public MessageWindow(string msg, bool showBtn = false)
        {
            InitializeComponent();
            this.tbInfo.Text = msg;
            this.panelBtns.Visibility = showBtn ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult throws unless the window was opened with ShowDialog.
            this.DialogResult = true;
            Close();
        }
    }
}
