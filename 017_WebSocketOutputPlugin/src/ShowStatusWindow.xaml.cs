/*
 * Shows upload and connection status inside a native parent window identified by an int handle.
 * The constructor only stores that handle. Window_Loaded reparents the window into it, removes the
 * border and maximises it, and UpdateWindowState can later re-parent and resize it to the parent's
 * size. UpdateView routes key/value pairs to four TextBlocks, and every text and brush change is
 * queued to the dispatcher, so callers may be on any thread but the change appears later. Three
 * Brush dependency properties hold the indicator backgrounds, switched between the "#04A63E" brush
 * for the exact text "OK" and the "#E80000" brush for anything else.
 */
using PriteNex.Common;
using IPluginProtocol;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace WebSocketOutputPlugin
{
    /// <summary>
    /// ShowStatusWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ShowStatusWindow : Window
    {
        #region 成员变量
        /// <summary>
        /// The upload brush defaults to "#04A63E" and both connection brushes to "#E80000", the
        /// same brushes the update methods set for "OK" and for anything else.
        /// </summary>
        public static readonly DependencyProperty UploadStatusBgProperty =
                  DependencyProperty.Register("UploadStatusBg", typeof(Brush), typeof(ShowStatusWindow), new PropertyMetadata((Brush)new BrushConverter().ConvertFrom("#04A63E")));
        public Brush UploadStatusBg
        {
            get { return (Brush)GetValue(UploadStatusBgProperty); }
            set { SetValue(UploadStatusBgProperty, value); }
        }
        
        public static readonly DependencyProperty ConnectStatusBgProperty =
                  DependencyProperty.Register("ConnectStatusBg", typeof(Brush), typeof(ShowStatusWindow), new PropertyMetadata((Brush)new BrushConverter().ConvertFrom("#E80000")));
        public Brush ConnectStatusBg
        {
            get { return (Brush)GetValue(ConnectStatusBgProperty); }
            set { SetValue(ConnectStatusBgProperty, value); }
        }

        /// <summary>
        /// WPF knows this property by the registered string, not by the field name, so renaming
        /// ConnectStatusBgOutput means changing that string too.
        /// </summary>
        public static readonly DependencyProperty ConnectStatusBgPropertyOutput =
          DependencyProperty.Register("ConnectStatusBgOutput", typeof(Brush), typeof(ShowStatusWindow), new PropertyMetadata((Brush)new BrushConverter().ConvertFrom("#E80000")));
        public Brush ConnectStatusBgOutput
        {
            get { return (Brush)GetValue(ConnectStatusBgPropertyOutput); }
            set { SetValue(ConnectStatusBgPropertyOutput, value); }
        }

        /// <summary>
        /// 定义窗口句柄
        /// </summary>
        private IntPtr _mainPtr = IntPtr.Zero;
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public ShowStatusWindow(int parentHandle)
        {
            // If InitializeComponent or the resource lookup throws, the error is only logged and
            // the window is still built, with _mainPtr left at IntPtr.Zero.
            try
            {
                InitializeComponent();

                // Assigning Resources replaces the whole dictionary, so any resources
                // InitializeComponent placed there give way to the shared language dictionary.
                this.Resources = SingleInstance<LanguageResources>.GetInstance().ResourceDic;
                _mainPtr = new IntPtr(parentHandle);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").ErrorFormat("[err={0}]show status window create error", ex.Message);
            }
        }
        #endregion

        #region 公共方法
        public void UpdateWindowState(int parentHandle)
        {
            _mainPtr = new IntPtr(parentHandle);
            LPRect mainRect = new LPRect();
            // GetWindowRect fills the parent's outer rectangle. For example, Left 100, Top 50,
            // Right 900, Bottom 650 gives an 800 by 600 window placed at 0,0 inside the parent.
            Win32Utils.GetWindowRect(_mainPtr, ref mainRect);
            // WindowInteropHelper.Handle is IntPtr.Zero until the native window exists, so call
            // this only after the window has been shown. Unlike Window_Loaded, nothing here
            // catches exceptions.
            WindowInteropHelper myWindow = new WindowInteropHelper(this);
            int nResult = Win32Utils.SetParent(myWindow.Handle, _mainPtr);

            Win32Utils.MoveWindow(myWindow.Handle, 0, 0, mainRect.Right - mainRect.Left, mainRect.Bottom - mainRect.Top, false);
            SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").DebugFormat("[Left={0},Top={1},Right={2},Bottom={3}]", mainRect.Left, mainRect.Top, mainRect.Right, mainRect.Bottom);
        }

        #endregion
        #region 窗口初始化
        /// <summary>
        /// 页面加载完成后，父类绑定页面
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                WindowInteropHelper myWindow = new WindowInteropHelper(this);
                int nResult = Win32Utils.SetParent(myWindow.Handle, _mainPtr);
                Win32Utils.SetWindowNoBorder(myWindow.Handle);
                WindowState = WindowState.Maximized;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").Error(ex);
            }

        }
        #endregion

        public void UpdateView(ProtocolStruct.CUpdatePreview cPreview)
        {
            try
            {
                // Pairs are handled in array order, and keys match exactly and case-sensitively.
                // Unknown keys are skipped, and a later pair for the same key overwrites the
                // earlier text.
                foreach (ProtocolStruct.CUpdatePreview.CPreviewParam param in cPreview.PreviewArray)
                {
                    switch (param.PreviewKey)
                    {
                        // Both upload keys go through UpdateControl, so whichever of the two is
                        // applied last decides the shared UploadStatusBg brush.
                        case ("uploadStatus"):
                            UpdateControl(uploadStatus, param.PreviewValue);
                            break;
                        case ("uploadResponse"):
                            UpdateControl(uploadResponse, param.PreviewValue);
                            break;
                        case "activeStatus":
                            ConnectUpdateControl(activeStatus, param.PreviewValue);
                            break;
                        case "activeStatusOutput":
                            ConnectUpdateControl(activeStatusOutput, param.PreviewValue);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                {
                    SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").Error(ex);
                }
            }
        }
        private void UpdateControl(TextBlock tb, string value)
        {
            // BeginInvoke returns at once, so UpdateView's catch never sees exceptions thrown
            // inside this delegate, such as value.Equals on a null value.
            this.Dispatcher.BeginInvoke(new Action(delegate ()
               {
                   tb.Text = value;
                   // Only the exact string "OK" selects "#04A63E"; "ok", "OK " or any other text
                   // selects "#E80000".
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
        private void ConnectUpdateControl(TextBlock tb, string value)
        {
            this.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                tb.Text = value;
                // Picks the brush by comparing the TextBlock reference. A TextBlock that is
                // neither named control gets its text but no brush change.
                if (tb == activeStatus)
                {
                    if (value.Equals("OK"))
                    {
                        ConnectStatusBg = (Brush)new BrushConverter().ConvertFrom("#04A63E");
                    }
                    else
                    {
                        ConnectStatusBg = (Brush)new BrushConverter().ConvertFrom("#E80000");
                    }
                }
                else if(tb==activeStatusOutput)
                {
                    if (value.Equals("OK"))
                    {
                        ConnectStatusBgOutput = (Brush)new BrushConverter().ConvertFrom("#04A63E");
                    }
                    else
                    {
                        ConnectStatusBgOutput = (Brush)new BrushConverter().ConvertFrom("#E80000");
                    }
                }
            }));
        }
      
        public void SetOutputStatusShowEnable(bool bShow)
        {
            this.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                if (bShow)
                {
                    OutputStatus.Visibility = Visibility.Visible;
                }
                else
                {
                    OutputStatus.Visibility = Visibility.Collapsed;
                }
            }));
        }
    }
}
