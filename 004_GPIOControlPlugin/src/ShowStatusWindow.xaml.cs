/*
 * A WPF window embedded in a host window that is identified by a native handle. On load it
 * reparents itself to the host, drops its border and maximizes. UpdateWindowState can later
 * reparent it and fit it to the host's window size. UpdateView receives key and value pairs, shows
 * upload status and response text, and switches a background brush depending on whether the text
 * is "OK". Its strings come from the shared LanguageResources dictionary.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using PriteNex.Common;
using IPluginProtocol;
using HIK.Toolkit.WPF.CustomControls;

namespace GPIOControlPlugin
{
    public partial class ShowStatusWindow : Window
    {
        private const string LogName = "PriteNexGPIOPlugin";

        //插件窗口句柄
        private IntPtr _mainPtr = IntPtr.Zero;
        /// <summary>
        /// Only stores the host handle; reparenting waits for Loaded. Errors are logged and do not
        /// reach the caller.
        /// </summary>
        public ShowStatusWindow(int parentHandle)
        {
            try
            {
                InitializeComponent();
                this.Resources = SingleInstance<LanguageResources>.GetInstance().ResourceDic;
                _mainPtr = new IntPtr(parentHandle);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(LogName).ErrorFormat("[err={0}]show status window create error", ex.Message);
            }
        }

        /// <summary>
        /// Takes the host's window rectangle and places this window at 0,0 at that size. Example:
        /// Left 100, Top 50, Right 900, Bottom 650 gives 800 by 600.
        /// </summary>
        public void UpdateWindowState(int parentHandle)
        {
            _mainPtr = new IntPtr(parentHandle);
            LPRect lpRect = new LPRect();
            Win32Utils.GetWindowRect(_mainPtr, ref lpRect);

            //子窗口内容真正显示
            WindowInteropHelper helper = new WindowInteropHelper(this);
            Win32Utils.SetParent(helper.Handle, _mainPtr);
            Win32Utils.MoveWindow(helper.Handle, 0, 0, lpRect.Right - lpRect.Left, lpRect.Bottom - lpRect.Top, false);

            SingleInstance<logger>.GetInstance().log(LogName).DebugFormat("[Left={0},Top={1},Right={2},Bottom={3}]",
                lpRect.Left, lpRect.Top, lpRect.Right, lpRect.Bottom);
        }

        /// <summary>
        /// Runs once the window is loaded: it embeds into the handle stored by the constructor or
        /// by UpdateWindowState.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //设置父窗口，嵌入
                WindowInteropHelper helper = new WindowInteropHelper(this);
                Win32Utils.SetParent(helper.Handle, _mainPtr);
                Win32Utils.SetWindowNoBorder(helper.Handle);
                WindowState = WindowState.Maximized;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(LogName).Error(ex);
            }
        }


        /// <summary>
        /// Keys other than "uploadStatus" and "uploadResponse" are ignored, and a single call may
        /// update both text blocks.
        /// </summary>
        public void UpdateView(ProtocolStruct.CUpdatePreview cPreview)
        {
            try
            {
                foreach (ProtocolStruct.CUpdatePreview.CPreviewParam c in cPreview.PreviewArray)
                {
                    switch (c.PreviewKey)
                    {
                        case "uploadStatus":
                            UpdateControl(this.uploadStatus, c.PreviewValue);
                            break;
                        case "uploadResponse":
                            UpdateControl(this.uploadResponse, c.PreviewValue);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(LogName).Error(ex);
            }
        }

        /// <summary>
        /// BeginInvoke queues the change on the UI thread, so callers on other threads can use it
        /// and return before it runs. Both text blocks set the same UploadStatusBg, so whichever
        /// was updated last decides the background.
        /// </summary>
        private void UpdateControl(TextBlock tb, string value)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                tb.Text = value;
                if (value.Equals("OK"))
                {
                    UploadStatusBg = (Brush)new BrushConverter().ConvertFrom("#04A63E");
                }
                else
                {
                    UploadStatusBg = (Brush)new BrushConverter().ConvertFrom("#E80000");
                }
            }));
        }

        /// <summary>
        /// The default brush is the same one the "OK" case sets.
        /// </summary>
        public static readonly DependencyProperty UploadStatusBgProperty =
           DependencyProperty.Register("UploadStatusBg", typeof(Brush), typeof(ShowStatusWindow), new PropertyMetadata((Brush)new BrushConverter().ConvertFrom("#04A63E")));

        public Brush UploadStatusBg
        {
            get { return (Brush)GetValue(UploadStatusBgProperty); }
            set { SetValue(UploadStatusBgProperty, value); }
        }
    }

}
