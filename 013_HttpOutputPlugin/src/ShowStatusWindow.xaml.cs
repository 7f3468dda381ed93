/*
 * Status panel embedded as a borderless child inside a host window, given by its native handle. It
 * uses the shared language dictionary for its resources. UpdateView takes key/value preview pairs
 * from the host and writes the upload status and response texts. The UploadStatusBg flag is true
 * when the status text is "OK". All control updates are queued to the window's dispatcher, so the
 * host may call in from another thread.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace HttpOutputPlugin
{
    /// <summary>
    /// ShowStatusWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ShowStatusWindow : Window
    {
        /// <summary>
        /// Defaults to true, so the status reads as OK until a different status value arrives.
        /// </summary>
        public static readonly DependencyProperty UploadStatusBgProperty = DependencyProperty.Register("UploadStatusBg", typeof(bool), typeof(ShowStatusWindow), new PropertyMetadata(true));

        public bool UploadStatusBg
        {
            get { return (bool)GetValue(UploadStatusBgProperty); }
            set { SetValue(UploadStatusBgProperty, value); }
        }


        /// <summary>
        /// Handle of the host window the panel is parented to. It is set in the constructor and
        /// replaced by UpdateWindowState.
        /// </summary>
        private IntPtr _mainPtr = IntPtr.Zero;

        /// <summary>
        /// Failures here are logged by message only, so the window can come back without the shared
        /// resources applied.
        /// </summary>
        public ShowStatusWindow(int parentHandle, IPluginProtocol.LanguageTypeEnum language)
        {
            try
            {
                InitializeComponent();

                _mainPtr = new IntPtr(parentHandle);
                // Assigns the singleton's dictionary instance itself, so
                // LanguageResources.MergeResource must already have loaded the right language.
                this.Resources = PriteNex.Common.SingleInstance<LanguageResources>.GetInstance().ResourceDic;
            }
            catch (Exception ex)
            {
                PriteNex.Common.SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexHttpPlugin").ErrorFormat("[err={0}]show status window create error", ex.Message);
            }
        }


        /// <summary>
        /// 画窗口函数,其中有非托管代码
        /// </summary>
        /// <param name="parentHandle"></param>
        public void UpdateWindowState(Int32 parentHandle)
        {
            // Re-parents the panel to a possibly new host window and sizes it to that window's
            // rectangle, placed at 0,0. For example, Left 100 and Right 740 give a width of 640.
            // WindowInteropHelper.Handle is zero until the WPF window has been created, so this is
            // only meaningful after the window has been shown.
            _mainPtr = new IntPtr(parentHandle);
            IPluginProtocol.LPRect rect = new IPluginProtocol.LPRect();
            IPluginProtocol.Win32Utils.GetWindowRect(_mainPtr, ref rect);

            WindowInteropHelper wndhelper = new WindowInteropHelper(this);
            IPluginProtocol.Win32Utils.SetParent(wndhelper.Handle, _mainPtr);
            IPluginProtocol.Win32Utils.MoveWindow(wndhelper.Handle, 0, 0, rect.Right - rect.Left, rect.Bottom - rect.Top, false);
            PriteNex.Common.SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexHttpPlugin").DebugFormat("[Left={0},Top={1},Right={2},Bottom={3}]", rect.Left, rect.Top, rect.Right, rect.Bottom);
        }

        /// <summary>
        /// At Loaded the native handle exists, so the constructor's host handle can be applied.
        /// Maximizing then makes the borderless panel fill its parent.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                WindowInteropHelper wndhelper = new WindowInteropHelper(this);
                IPluginProtocol.Win32Utils.SetParent(wndhelper.Handle, _mainPtr);
                IPluginProtocol.Win32Utils.SetWindowNoBorder(wndhelper.Handle);

                this.WindowState = WindowState.Maximized;
            }
            catch (Exception ex)
            {
                PriteNex.Common.SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexHttpPlugin").Error(ex);
            }
        }

        /// <summary>
        /// Keys other than uploadStatus and uploadResponse are ignored.
        /// </summary>
        public void UpdateView(ProtocolStruct.CUpdatePreview cPreview)
        {
            try
            {
                foreach (ProtocolStruct.CUpdatePreview.CPreviewParam param in cPreview.PreviewArray)
                {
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
                PriteNex.Common.SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexHttpPlugin").Error(ex);
            }
        }

        private void UpdateControl(System.Windows.Controls.TextBlock tb, string value)
        {
            // BeginInvoke queues the change and returns at once. Exceptions thrown inside the
            // lambda are raised on the dispatcher, not caught by UpdateView.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                // An unchanged value is skipped, so repeated identical updates do not touch the
                // text or the status flag.
                if (tb.Text == value)
                {
                    return;
                }
                tb.Text = value;
                // The comparison is exact and case-sensitive: "OK" sets the flag true, while "ok"
                // or any other text sets it false.
                if (value.Equals("OK"))
                {
                    UploadStatusBg = true;
                }
                else
                {
                    UploadStatusBg = false;
                }
            }));
        }
    }
}
