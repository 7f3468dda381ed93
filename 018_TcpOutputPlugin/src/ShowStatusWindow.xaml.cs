/*
 * A status panel placed inside a host window given by its handle, showing texts for upload status,
 * upload response and connection status. Two brush dependency properties hold the backgrounds of
 * the upload indicator and the connection indicator. UpdateView takes key-value pairs from a
 * CUpdatePreview and routes each known key to its text block on the UI thread. A value of exactly
 * OK sets the matching brush to one color, and anything else sets it to the other.
 * UpdateWindowState moves the panel into a host and resizes it to that host's size.
 */
using PriteNex.Common;
using IPluginProtocol;
using ProtocolStruct;
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace TcpOutputPlugin
{
    /// <summary>
    /// ShowStatusWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ShowStatusWindow : Window
    {
        /// <summary>
        /// Host window handle. It is set in the constructor and replaced by UpdateWindowState.
        /// </summary>
        IntPtr _mainPtr = IntPtr.Zero;

        /// <summary>
        /// Starts with the same brush that an OK upload status sets.
        /// </summary>
        public static readonly DependencyProperty UploadStatusBgProperty =
           DependencyProperty.Register("UploadStatusBg", typeof(Brush), typeof(ShowStatusWindow),
               new PropertyMetadata((Brush)new BrushConverter().ConvertFrom("#04A63E")));

        /// <summary>
        /// Starts with the same brush that a non-OK connection status sets, so the connection shows
        /// as failing until an activeStatus of OK arrives.
        /// </summary>
        public static readonly DependencyProperty ConnectStatusBgProperty =
            DependencyProperty.Register("ConnectStatusBg", typeof(Brush), typeof(ShowStatusWindow),
                new PropertyMetadata((Brush)new BrushConverter().ConvertFrom("#E80000")));

        #region UploadStatusBg
        /// <summary>
        /// 上传状态背景
        /// </summary>
        public Brush UploadStatusBg
        {
            get
            {
                return (Brush)GetValue(UploadStatusBgProperty);
            }
            set
            {
                SetValue(UploadStatusBgProperty, value);
            }
        }
        #endregion //UploadStatusBg

        #region ConnectStatusBg
        /// <summary>
        /// 连接状态背景
        /// </summary>
        public Brush ConnectStatusBg
        {
            get
            {
                return (Brush)GetValue(ConnectStatusBgProperty);
            }
            set
            {
                SetValue(ConnectStatusBgProperty, value);
            }
        }
        #endregion //ConnectStatusBg

        public ShowStatusWindow(int parentHandle)
        {
            try
            {
                InitializeComponent();
                // Assigns the shared dictionary itself rather than merging it in, so this window's
                // resources are exactly the strings LanguageResources holds.
                this.Resources = SingleInstance<LanguageResources>.GetInstance().ResourceDic;
                _mainPtr = new IntPtr(parentHandle);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWeightPlugin1").ErrorFormat("[err={0}]show status window create error", ex.Message);
            }
        }

        public void UpdateWindowState(int parentHandle)
        {
            _mainPtr = new IntPtr(parentHandle);

            LPRect lpRect = new LPRect();
            // lpRect is filled with the host's rectangle, and the size comes from the differences.
            // For example, Left 100 and Right 740 give a width of 640.
            Win32Utils.GetWindowRect(_mainPtr, ref lpRect);

            WindowInteropHelper mainWindow = new WindowInteropHelper(this);

            Win32Utils.SetParent(mainWindow.Handle, _mainPtr);
            // Places the panel at 0,0 inside its new parent, using the host's width and height.
            Win32Utils.MoveWindow(mainWindow.Handle, 0, 0, lpRect.Right - lpRect.Left, lpRect.Bottom - lpRect.Top, false);
            SingleInstance<logger>.GetInstance().log("PriteNexWeightPlugin1").DebugFormat("[Left={0},Top={1},Right={2},Bottom={3}]", lpRect.Left, lpRect.Top, lpRect.Right, lpRect.Bottom);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The native handle exists once the window has loaded, so reparenting and border
                // removal happen here and not in the constructor.
                WindowInteropHelper mainWindow = new WindowInteropHelper(this);

                Win32Utils.SetParent(mainWindow.Handle, _mainPtr);
                Win32Utils.SetWindowNoBorder(mainWindow.Handle);

                WindowState = WindowState.Maximized;


            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWeightPlugin1").Error(ex);
            }
        }

        public void UpdateView(CUpdatePreview cPreview)
        {
            try
            {
                // Unknown keys are ignored. uploadStatus and uploadResponse both drive
                // UploadStatusBg, so whichever of the two comes later in the array sets that
                // color.
                foreach (CUpdatePreview.CPreviewParam preview in cPreview.PreviewArray)
                {
                    switch (preview.PreviewKey)
                    {
                        case "uploadStatus":
                            UpdateControl(uploadStatus, preview.PreviewValue);
                            break;
                        case "uploadResponse":
                            UpdateControl(uploadResponse, preview.PreviewValue);
                            break;
                        case "activeStatus":
                            ConnectUpdateControl(activeStatus, preview.PreviewValue);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWeightPlugin1").Error(ex);
            }
        }

        private void UpdateControl(System.Windows.Controls.TextBlock tb, String value)
        {
            // BeginInvoke queues the change on the UI thread without waiting, so callers on any
            // thread return before the text changes. The OK comparison is exact and
            // case-sensitive, so "ok" gets the other brush.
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

        private void ConnectUpdateControl(System.Windows.Controls.TextBlock tb, String value)
        {
            // Follows the same pattern as UpdateControl, but drives ConnectStatusBg.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                tb.Text = value;

                if (value.Equals("OK"))
                {
                    ConnectStatusBg = (Brush)new BrushConverter().ConvertFrom("#04A63E");
                }
                else
                {
                    ConnectStatusBg = (Brush)new BrushConverter().ConvertFrom("#E80000");
                }

            }));
        }
    }
}
