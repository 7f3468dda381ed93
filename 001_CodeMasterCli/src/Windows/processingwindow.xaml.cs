/*
 * Small message window whose close button notifies a listener before closing; holding the left
 * button anywhere drags it.
 */
using System.Windows;
using System.Windows.Input;

namespace CodeMasterCli.Windows
{
    /// <summary>
    /// ProcessingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ProcessingWindow : Window
    {
        public ProcessingWindow(string msg)
        {
            InitializeComponent();
            textMessage.Text = msg;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The callback runs before IsClosed is set and before Close, so the listener still
            // sees the window open.
            if (ProgressClosed != null)
            {
                ProgressClosed();
            }
            IsClosed = true;
            Close();
        }

        public ProgressWindow.ProgressClosedEventHandler ProgressClosed;

        /// <summary>
        /// 窗口已关闭并处理完成
        /// </summary>
        public bool IsClosed = false;

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
