/*
 * Message popup that either stays up until it is closed or closes itself after a set number of
 * seconds. The timed constructor starts a DispatcherTimer whose tick runs the same close path as
 * the button. OnClosing_Event records the close in IsClosed so the owner can check it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using PriteNex.Common;
using IPluginProtocol;

namespace SerialOutputPlugin
{
    /// <summary>
    /// MessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageWindow : Window
    {
        private bool _isClosed = false;
        public bool IsClosed
        {
            get { return _isClosed; }
            set { _isClosed = value; }
        }

        /// <summary>
        /// Static, so one lock is shared by every MessageWindow; it guards stopping and clearing
        /// the timer.
        /// </summary>
        static private object _timerLock = new object();
        private DispatcherTimer _dispatcherTimer = new DispatcherTimer();

        public MessageWindow(string msg, bool showBtn = false)
        {
            InitializeComponent();

            this.tbInfo.Text = msg;
            this.Topmost = true;        //保持窗口在最前
        }

        public MessageWindow(string msg, int seconds)
        {
            InitializeComponent();
            this.tbInfo.Text = msg;

            _dispatcherTimer.Tick += new EventHandler(TimerProcess_Tick);
            // Example: seconds = 3 fires the first tick after three seconds, and that tick closes
            // the window.
            _dispatcherTimer.Interval = new TimeSpan(0, 0, 0, seconds, 0);
            _dispatcherTimer.Start();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                lock (_timerLock)
                {
                    if (_dispatcherTimer != null)
                    {
                        _dispatcherTimer.Stop();
                        // Setting the field to null makes a later click or tick skip the stop, so
                        // the timer is stopped at most once.
                        _dispatcherTimer = null;
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").Error(ex);
            }

            this.Close();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult is only allowed when the window was opened with ShowDialog,
            // which then returns true.
            this.DialogResult = true;
            this.Close();
        }

        private void TimerProcess_Tick(object sender, EventArgs e)
        {
            Button_Click(null, null);
        }

        private void OnClosing_Event(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _isClosed = true;
        }
    }
}
