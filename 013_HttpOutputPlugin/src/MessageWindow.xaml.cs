/*
 * Topmost message box that shows a text string. The second constructor also closes it
 * automatically after a number of seconds. That timer's tick goes through Button_Click, which
 * stops and drops the timer under a lock and then closes the window. IsClosed lets callers check
 * afterwards whether the closing handler has run.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;

namespace HttpOutputPlugin
{
    /// <summary>
    /// MessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageWindow : Window
    {
        private static object _timerLock = new object();
        public bool IsClosed
        {
            get { return _isClosed; }
            set { _isClosed = value; }
        }
        bool _isClosed = false;

        private DispatcherTimer _dispatcherTimer = new DispatcherTimer();
        public MessageWindow(string msg, bool showBtn = false)
        {
            InitializeComponent();
            tbInfo.Text = msg;
            this.Topmost = true;
        }

        /// <summary>
        /// Auto-closing variant, which does not set Topmost. For example, seconds = 5 gives a 5
        /// second interval, and the tick runs on the dispatcher thread.
        /// </summary>
        public MessageWindow(string msg, int seconds)
        {
            InitializeComponent();
            tbInfo.Text = msg;

            _dispatcherTimer.Tick += new EventHandler(TimerProcess_Tick);
            _dispatcherTimer.Interval = new TimeSpan(0, 0, 0, seconds, 0);
            _dispatcherTimer.Start();
        }


        /// <summary>
        /// Used both by the button and by the timer tick. The timer is stopped before Close so that
        /// it cannot fire again on a closed window.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This Monitor.Enter overload sets bLock to true only once the lock is actually
                // taken, so the finally block releases only a lock that is held.
                bool bLock = false;
                try
                {
                    System.Threading.Monitor.Enter(_timerLock, ref bLock);
                    if (_dispatcherTimer != null)
                    {
                        _dispatcherTimer.Stop();
                        // Nulling the field makes a second call skip the stop, so the window can
                        // still close after the timer is gone.
                        _dispatcherTimer = null;
                    }
                }
                finally
                {
                    if (bLock)
                    {
                        System.Threading.Monitor.Exit(_timerLock);
                    }
                }
            }
            catch (Exception ex)
            {
                PriteNex.Common.SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexHttpPlugin").Error(ex);
            }

            Close();
        }

        /// <summary>
        /// Unlike Button_Click, this sets DialogResult to true before closing, which reports
        /// acceptance to a ShowDialog caller.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }


        private void TimerProcess_Tick(object sender, EventArgs e)
        {
            Button_Click(null, null);
        }
        /// <summary>
        /// Records the close so that IsClosed turns true once the window begins closing.
        /// </summary>
        private void OnClosing_Event(object sender, CancelEventArgs e)
        {
            _isClosed = true;
        }
    }
}
