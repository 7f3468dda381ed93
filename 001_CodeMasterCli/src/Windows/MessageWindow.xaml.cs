/*
 * Shows a message that either waits for the user, optionally with buttons, or closes itself once
 * after a delay. The timed variant uses a thread-pool timer whose callback marshals back to the UI
 * thread and reuses Button_Click, which disposes the timer before closing. The Closing handler
 * sets IsClosed.
 */
using System;
using System.Threading;
using System.Windows;
using CodeMasterCli.Model;
using CodeMasterCli.Utils;

namespace CodeMasterCli.Windows
{
    /// <summary>
    /// MessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageWindow : Window
    {
        private Timer _timer;
        private bool _isClosed = false;
        private static object _timerLock = new Object();
        public bool IsClosed { get { return _isClosed; } set { _isClosed = value; } }
 


        public MessageWindow(string msg, bool showBtn = false)
        {
            InitializeComponent();
            this.tbInfo.Text = msg;
            this.panelBtns.Visibility = showBtn ? Visibility.Visible : Visibility.Collapsed;
        }

        public MessageWindow(string msg, int milliSecond)
        {
            InitializeComponent();
            this.tbInfo.Text = msg;
            this.panelBtns.Visibility = Visibility.Collapsed;
            // A period of -1 makes the callback fire once, milliSecond ms after construction.
            _timer = new Timer(TimerProcess_Tick, null, milliSecond, -1);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                lock (_timerLock)
                {
                    if (_timer != null)
                    {
                        // Disabling before disposing keeps a pending callback from firing again;
                        // with the first constructor the timer is null and this only closes.
                        _timer.Change(-1, -1);
                        _timer.Dispose();
                        _timer = null;
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }

            Close();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult reports true to a ShowDialog caller; WPF throws if the window
            // was not shown modally.
            this.DialogResult = true;
            Close();
        }

        private void TimerProcess_Tick(object state)
        {
            try
            {
                // The timer callback runs on a thread-pool thread, so the close is queued on the
                // UI thread instead of touching the window here.
                Application.Current.Dispatcher.BeginInvoke(new Action(() => { Button_Click(null, null); }));
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        private void OnClosing_Event(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _isClosed = true;
        }
    }
}
