/*
 * Shows a self-closing notification: a message, an error icon when the outcome flag is false, and
 * optionally a clickable folder path. A dispatcher timer started at construction closes the window
 * after the given seconds through the same handler as the close button, which stops and drops the
 * timer first. Window_Closing then records the closed state for callers reading IsClosed.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using CodeMasterCli.Utils;
using System.Diagnostics;
using System.IO;

namespace CodeMasterCli.Windows
{
    /// <summary>
    /// MessageBlackWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageBlackWindow : Window
    {
        private string _filePath;
        private bool _isClosed = false;
        /// <summary>
        /// Static, so one lock is shared by every instance; it guards stopping and nulling the
        /// timer.
        /// </summary>
        private static object _timerLock = new Object();
        private System.Windows.Threading.DispatcherTimer _dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
        public bool IsClosed { get { return _isClosed; } }

        public MessageBlackWindow(bool flag, string msg, int seconds, string filePath, string filePathName)
        {
            InitializeComponent();

            Init(flag, msg, seconds,filePath,filePathName);
        }

        private void Init(bool flag, string msg, int seconds,string filePath, string filePathName)
        {

            try
            {
                //计时器
                _dispatcherTimer.Tick += new EventHandler(TimerProcess_Tick);
                //设置定时器属性
                _dispatcherTimer.Interval = new TimeSpan(0, 0, 0, seconds, 0);
                _dispatcherTimer.Start();

                textBlockMsg.Text = msg;
                if (!flag)
                {
                    imgIcon.Source = new BitmapImage(new Uri("pack://application:,,,../../Resources/Img/icon_error_big.png", UriKind.RelativeOrAbsolute));
                }


                //显示地址
                if (!string.IsNullOrEmpty(filePath))
                {
                    this.textBlockPath.Visibility = System.Windows.Visibility.Visible;
                    this.textBlockPath.Text = filePathName;
                    _filePath = filePath;
                }
                else {
                    this.textBlockPath.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        private void textBlockPath_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // The folder is checked at click time, so one removed since the message appeared
                // is only logged as a warning.
                if (Directory.Exists(_filePath))
                {
                    System.Diagnostics.Process.Start("explorer.exe", _filePath);
                }
                else
                {
                    SingleInstance<Logger>.GetInstance().log.WarnFormat("{0} is not exist.", _filePath);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }



        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                lock (_timerLock)
                {
                    // Stopping and nulling the timer before Close keeps it from ticking again on a
                    // closed window; the null check lets both the button and the tick path run
                    // through here.
                    if (_dispatcherTimer != null)
                    {
                        _dispatcherTimer.Stop();
                        _dispatcherTimer = null;
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            
            this.Close();
        }

        private void TimerProcess_Tick(object sender, EventArgs e)
        {
            closeBtn_Click(null, null);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _isClosed = true;
        }
    }
}
