/*
 * Shows an upload status inside another application's window. The constructor stores the host's
 * handle and loads the shared language resources. Window_Loaded then reparents this WPF window
 * into that host and maximizes it without a border. UpdateWindowState can later move it under a
 * new handle, sized to the host's rectangle. UpdateView routes incoming preview key/value pairs to
 * two text blocks through UpdateControl, which also switches the shared background brush between
 * green and red.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IPluginProtocol;
using log4net;
using PluginUserControl;
using PriteNex.Common;
using System.Windows.Interop;
using FocusOutputPlugin;
using System.Runtime.CompilerServices;


namespace FocusOutputPlugin 
{
    /// <summary>
    /// 聚焦输出ErrorCode 定义
    /// </summary>
    enum FOCUS_OUTPUT_ERROR
    {
        FOCUS_OK = 0,
        FOCUS_SEND_ERROR = -1,

    };

    internal enum FOCUS_OUTPUT_MODE
    {
        NONLOCKED_MODE = 0, //非锁定模式
        LOCKED_MODE = 1, //锁定模式
    };
    /// <summary>
    /// 重量单位 
    /// </summary>
    internal enum WEIGHT_UNIT
    {
        WEIGHT_KG = 0,
        WEIGHT_G = 1,
    };

    /// <summary>
    /// 体积单位 
    /// </summary>
    internal enum VOLUME_UNIT
    {
        VOLUME_MM = 0,
        VOLUME_CM = 1,
    };
    public partial class ShowStatusWindow : Window
    {
        /// <summary>
        /// Defaults to the same green brush that UpdateControl sets for "OK".
        /// </summary>
        public static readonly DependencyProperty UploadStatusBgProperty =
            DependencyProperty.Register("UploadStatusBg", typeof(System.Windows.Media.Brush), typeof(ShowStatusWindow),
            new PropertyMetadata((Brush)new BrushConverter().ConvertFrom("#04A63E")));
        public System.Windows.Media.Brush UploadStatusBg
        {
            get { return (System.Windows.Media.Brush)GetValue(UploadStatusBgProperty); }
            set { SetValue(UploadStatusBgProperty, value); }
        }
        private IntPtr _mainPtr = IntPtr.Zero;
        /// <summary>
        /// The handle is only stored here; reparenting waits for Window_Loaded, when this window
        /// has its own handle. Exceptions are logged and swallowed, so the caller still gets a
        /// window object even if InitializeComponent failed.
        /// </summary>
        public ShowStatusWindow(int parentHandle, LanguageTypeEnum language)
        {
            try
            {
                InitializeComponent();
                _mainPtr = new IntPtr(parentHandle);
                this.Resources = SingleInstance<LanguageResources>.GetInstance().ResourceDic;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").ErrorFormat("[err={0}]show status window create error", ex.Message);
            }
        }
        public void UpdateWindowState(int parentHandle)
        {
            _mainPtr = new IntPtr(parentHandle);
            // The host rectangle is in screen coordinates, so only its size is used. For example,
            // Left 100 and Right 900 give a width of 800, and the child is placed at 0,0 inside
            // the host.
            LPRect rect = new LPRect();
            Win32Utils.GetWindowRect(_mainPtr, ref rect);
            WindowInteropHelper ourWindow = new WindowInteropHelper(this);
            int value = Win32Utils.SetParent(ourWindow.Handle, _mainPtr);
            Win32Utils.MoveWindow(ourWindow.Handle, 0, 0, rect.Right - rect.Left, rect.Bottom - rect.Top, false);
            SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").DebugFormat("[Left={0},Top={1},Right={2},Bottom={3}]", rect.Left, rect.Top, rect.Right, rect.Bottom);
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                WindowInteropHelper ourWindow = new WindowInteropHelper(this);

                // WindowInteropHelper.Handle is available here because the window has been created
                // by the time Loaded fires.
                int value = Win32Utils.SetParent(ourWindow.Handle, _mainPtr);
                Win32Utils.SetWindowNoBorder(ourWindow.Handle);
                WindowState = System.Windows.WindowState.Maximized;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").Error(ex);
            }
        }
        public void UpdateView(ProtocolStruct.CUpdatePreview cPreview)
        {
            try
            {
                foreach (ProtocolStruct.CUpdatePreview.CPreviewParam param in cPreview.PreviewArray)
                {
                    // Keys other than these two are ignored.
                    switch (param.PreviewKey)
                    {
                        case "uploadStatus":
                            UpdateControl(uploadStatus, param.PreviewValue);
                            break;
                        case "uploadResponse":
                            UpdateControl(uploadResponse, param.PreviewValue);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").Error(ex);
            }
        }
        private void UpdateControl(TextBlock tb, String value)
        {
            // BeginInvoke queues the change on the UI thread and returns immediately, so
            // UpdateView can be called from any thread. Both text blocks share one brush, so
            // whichever update runs last decides the colour.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                tb.Text = value;
                // The comparison is ordinal and case-sensitive, so "ok" turns the background red.
                if (value.Equals("OK"))
                {
                    UploadStatusBg = (Brush)new BrushConverter().ConvertFrom("#04A63E");
                }
                else
                {
                    UploadStatusBg = (Brush)new BrushConverter().ConvertFrom("#E80000");
                }
            }), new object[0]);
        }
    }
}
