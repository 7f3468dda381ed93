/*
 * A modal confirmation dialog that closes on any of its buttons. It records in IsConfirmBtnEnter
 * whether the confirm button was used, for the caller to read after it closes. The window can be
 * dragged while the left mouse button is held.
 */
using System.Windows;
using System.Windows.Input;

namespace CodeMasterCli.Windows
{
    /// <summary>
    /// CalibrationConfirmWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CalibrationConfirmWindow : Window
    {
        private bool _isConfirmBtnEnter;
        /// <summary>
        /// 是否确认按钮录入
        /// </summary>
        public bool IsConfirmBtnEnter
        {
            get
            {
                return _isConfirmBtnEnter;
            }

            set
            {
                _isConfirmBtnEnter = value;
            }
        }

        public CalibrationConfirmWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Closing this way leaves the flag unchanged, false unless it was set earlier.
            this.Close();
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            _isConfirmBtnEnter = true;
        }

        private void BtnCanel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            _isConfirmBtnEnter = false;
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}
