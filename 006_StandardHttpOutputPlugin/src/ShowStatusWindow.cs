/*
 * Shows the last upload status and server response in a borderless WPF window that is made a Win32
 * child of a host window handle and sized to that host. HttpProtocol creates it from
 * SetUpdateHandle, calls UpdateWindowState for later handles, and pushes results through
 * UpdateView. Those results can arrive from its worker thread, so each control update is posted to
 * this window's dispatcher.
 */
using IPluginProtocol;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Interop;
using PriteNex.Common;
using ProtocolStruct;

namespace StandardHttpOutputPlugin
{
    /// <summary>
    /// ShowStatusWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ShowStatusWindow : Window
    {
        /// <summary>
        /// Backing property for the status background; its default is the same brush that
        /// UpdateControl applies for "OK".
        /// </summary>
        public static readonly DependencyProperty UploadStatusBgProperty = DependencyProperty.Register(
            "UploadStatusBg", typeof (Brush), typeof (ShowStatusWindow), new PropertyMetadata(new BrushConverter().ConvertFrom("#04A63E")));

        public Brush UploadStatusBg
        {
            get { return (Brush) GetValue(UploadStatusBgProperty); }
            set { SetValue(UploadStatusBgProperty, value); }
        }

        IntPtr _mainPtr = IntPtr.Zero;
  
        /// <summary>
        /// 初始化插件状态窗口
        /// </summary>
        public ShowStatusWindow(int parentHandle, LanguageTypeEnum language)
        {
            try
            {
                InitializeComponent();
                _mainPtr = new IntPtr(parentHandle);
                // Shares the single LanguageResources dictionary object rather than copying it.
                this.Resources = LanguageResources.GetInstance().ResourceDic;
            }
            catch (System.Exception error)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexStandardHttpPlugin").ErrorFormat("[err={0}]show status window create error",error.Message);
            }

        }

        public void UpdateWindowState(int parentHandle)
        {
            _mainPtr = new IntPtr(parentHandle);
            LPRect rect = new LPRect();
            rect = new LPRect();
            Win32Utils.GetWindowRect(_mainPtr, ref rect);
            WindowInteropHelper wndHelper = new WindowInteropHelper(this);
            Win32Utils.SetParent(wndHelper.Handle, _mainPtr);
          
            // Places the window at 0,0 inside the host and sizes it to the host rectangle, e.g.
            // Left 100, Top 50, Right 900, Bottom 650 gives 800 by 600.
            Win32Utils.MoveWindow(wndHelper.Handle, 0, 0, rect.Right - rect.Left, rect.Bottom - rect.Top, false);
            SingleInstance<logger>.GetInstance().log("PriteNexStandardHttpPlugin").DebugFormat("[Left={0},Top={1},Right={2},Bottom={3}]", rect.Left, rect.Top, rect.Right, rect.Bottom);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                WindowInteropHelper wndHelper = new WindowInteropHelper(this);
                // Re-parenting is done here because WindowInteropHelper.Handle is zero until the
                // window has been created; the window is then made borderless and maximized.
                Win32Utils.SetParent(wndHelper.Handle, _mainPtr);
                Win32Utils.SetWindowNoBorder(wndHelper.Handle);
                this.WindowState = WindowState.Maximized;
            }
            catch (System.Exception error)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexStandardHttpPlugin").Error(error);
            }
        }
        /// <summary>
        /// 更新插件状态栏显示
        /// </summary>
        /// <param name="cPreview"></param>
        public void UpdateView(CUpdatePreview cPreview)
        {
            try
            {
                foreach (CUpdatePreview.CPreviewParam previewPair in cPreview.PreviewArray)
                {
                    // Only the two keys that PluginDoOutputSync sends are shown; any other key is
                    // ignored.
                    switch (previewPair.PreviewKey)
                    {
                        case "uploadStatus":
                            UpdateControl(uploadStatus, previewPair.PreviewValue);
                            break;
                        case "uploadResponse":
                            UpdateControl(uploadResponse, previewPair.PreviewValue);
                            break;
                        default:
                            break;
                    }
                }

            }
            catch (System.Exception error)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexStandardHttpPlugin").Error(error);
            }
        }

        private void UpdateControl(TextBlock tb, string value)
        {
            // BeginInvoke queues the update on the UI thread without waiting, so a caller on the
            // output thread does not block.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                tb.Text = value;
                // Every update resets the background, the response text included: a response such
                // as "Succeed" first sets the non-OK brush, and the uploadStatus "OK" that follows
                // restores the OK brush.
                if (value.Equals("OK"))
                {
                    UploadStatusBg = new BrushConverter().ConvertFrom("#04A63E") as Brush;
                }
                else
                {
                    UploadStatusBg = new BrushConverter().ConvertFrom("#E80000") as Brush;
                }
            }));
        }
    }
}
