/*
 * A wait dialog that runs a callback on a background thread once the window has loaded and closes
 * itself when the callback ends. One constructor takes a plain action; the other takes a camera
 * callback with its arguments and keeps the returned string for GetResult. A one-shot timer shows
 * the message and background only after 500 ms, so short work never displays them.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CodeMasterCli.Windows
{
    /// <summary>
    /// LoadDialogEx.xaml 的交互逻辑
    /// </summary>
    public partial class LoadDialogEx : Window
    {
        private Action _Callback;
        private Func<int, string, string, int, string> _CameraCallback;

        private int componentId;
        private string methodName;
        private string cameraSerial;
        private int timeOut;
        private string strResult;
        private System.Threading.Timer timer;

        /// <summary>
        /// 构造等待对话框
        /// </summary>
        /// <param name="callback">信息处理回调函数</param>
        /// <param name="titleMsg">消息框标题</param>
        public LoadDialogEx(Action callback, string titleMsg)
        {
            InitializeComponent();
            message.Content = titleMsg;
            _Callback = callback;

            // Removing the handler before adding it keeps it from being attached twice.
            this.Loaded -= WaitingBox_Loaded;
            this.Loaded += WaitingBox_Loaded;

            // A due time of 500 ms and a period of -1 fire ShowWindow once, on a thread-pool
            // thread.
            timer = new System.Threading.Timer(this.ShowWindow, null, 500, -1);
        }

        /// <summary>
        /// 构造等待对话框
        /// </summary>
        /// <param name="cameraCallback">Callback method to flush camera and get images. then analyse them and return error msg</param>
        /// <param name="titleMsg">message box title</param>
        public LoadDialogEx(Func<int, string, string, int, string> cameraCallback, int componentId, string methodName,
            string cameraSerial, int timeOut, string titleMsg)
        {
            InitializeComponent();
            message.Content = titleMsg;
            _CameraCallback = cameraCallback;
            this.componentId = componentId;
            this.methodName = methodName;
            this.cameraSerial = cameraSerial;
            this.timeOut = timeOut;

            this.Loaded -= CameraWaitingBox_Loaded;
            this.Loaded += CameraWaitingBox_Loaded;

            timer = new System.Threading.Timer(this.ShowWindow, null, 500, -1);
        }

        private void WaitingBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Delegate BeginInvoke runs the callback on a thread-pool thread and then calls
            // OnComplate there.
            _Callback.BeginInvoke(OnComplate, null);
        }

        private void CameraWaitingBox_Loaded(object sender, RoutedEventArgs e)
        {
            _CameraCallback.BeginInvoke(this.componentId, this.methodName, this.cameraSerial, this.timeOut,
                CameraOnComplate, null);
        }

        private void OnComplate(IAsyncResult ar)
        {
            this.Dispatcher.Invoke(() => this.Close());

            timer.Dispose();
        }

        private void CameraOnComplate(IAsyncResult ar)
        {
            // The result is stored before closing, so GetResult can read it after the dialog is
            // gone.
            strResult = _CameraCallback.EndInvoke(ar);

            this.Dispatcher.Invoke(() => this.Close());

            timer.Dispose();
        }

        /// <summary>
        /// Returns null until the camera callback finishes, and always returns null with the action
        /// constructor.
        /// </summary>
        public string GetResult()
        {
            return strResult;
        }

        private void ShowWindow(object obj)
        {
            // Called on the timer thread, so the UI changes go through the Dispatcher.
            this.Dispatcher.Invoke(() =>
            {
                r01.Visibility = Visibility.Visible;
                message.Visibility = Visibility.Visible;
                Background = (Brush)new BrushConverter().ConvertFrom("#161617");
            });
        }
    }
}
