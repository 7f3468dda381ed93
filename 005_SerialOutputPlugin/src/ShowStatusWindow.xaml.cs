/*
 * A WPF status window that embeds itself inside a host window given as a raw handle and shows
 * upload and connection status. The constructor stores the handle and loads the shared language
 * resources. On load, the window moves itself under that handle. UpdateWindowState can later
 * re-parent it and resize it to a new host. UpdateView routes keyed preview entries to three text
 * blocks. It queues each change onto the UI dispatcher and switches the two background brush
 * dependency properties to match.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PriteNex.Common;

namespace SerialOutputPlugin
{
    public partial class ShowStatusWindow : Window
    {
        /// <summary>
        /// Host window handle. It stays zero until the constructor succeeds or UpdateWindowState
        /// runs, and Window_Loaded parents the window to it.
        /// </summary>
        IntPtr _mainPtr = IntPtr.Zero;
        public ShowStatusWindow(int parentHandle, IPluginProtocol.LanguageTypeEnum language)
        {
            try
            {
                InitializeComponent();
                this._mainPtr = new IntPtr(parentHandle);
                // Replaces the window's whole resource dictionary with the shared language
                // dictionary.
                this.Resources = SingleInstance<LanguageResources>.GetInstance().ResourceDic;
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed, so a window can exist whose components or
                // parent handle never got set.
                SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexSerialPlugin").ErrorFormat("[err={0}]show status window create error", ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other public methods, this one catches nothing, so errors reach the caller.
        /// </summary>
        public void UpdateWindowState(int parentHandle)
        {
            _mainPtr = new IntPtr(parentHandle);

            IPluginProtocol.LPRect rect = new IPluginProtocol.LPRect();
            // Only the size of the host rectangle is used below, not its position.
            IPluginProtocol.Win32Utils.GetWindowRect(_mainPtr, ref rect);

            // Handle is zero until the native window exists, so this needs the window to have been
            // shown.
            System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(this);
            IPluginProtocol.Win32Utils.SetParent(helper.Handle, this._mainPtr);
            // Places the window at the parent's origin at the host's size. For example, a host at
            // 100,50,900,650 gives 800 by 600.
            IPluginProtocol.Win32Utils.MoveWindow(helper.Handle, 0, 0, rect.Right - rect.Left, rect.Bottom - rect.Top, false);
            SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexSerialPlugin").DebugFormat("[Left={0},Top={1},Right={2},Bottom={3}]", rect.Left, rect.Top, rect.Right, rect.Bottom);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(this);

                // Order on load is re-parent, then strip the border, then maximize.
                IPluginProtocol.Win32Utils.SetParent(helper.Handle, this._mainPtr);

                IPluginProtocol.Win32Utils.SetWindowNoBorder(helper.Handle);

                WindowState = WindowState.Maximized;
            }
            catch (Exception ex)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexSerialPlugin").Error(ex);
            }
        }

        public void UpdateView(ProtocolStruct.CUpdatePreview cPreview)
        {
            try
            {
                // Entries run in array order, and queued updates keep that order. If a key
                // repeats, the last value is the one left showing.
                foreach (var item in cPreview.PreviewArray)
                {
                    switch (item.PreviewKey)
                    {
                        case "uploadStatus":
                            UpdateControl(this.uploadStatus, item.PreviewValue);
                            break;
                        case "uploadResponse":
                            UpdateControl(this.uploadResponse, item.PreviewValue);
                            break;
                        case "activeStatus":
                            ConnectUpdateControl(this.activeStatus, item.PreviewValue);
                            break;
                        // Unknown keys are ignored.
                        default:
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexSerialPlugin").Error(ex);
            }
        }

        /// <summary>
        /// Both uploadStatus and uploadResponse come here, so whichever arrives last sets the
        /// shared UploadStatusBg colour.
        /// </summary>
        private void UpdateControl(TextBlock tb, string value)
        {
            // BeginInvoke queues the change on the window's dispatcher and returns without
            // waiting, so callers on any thread can update the view.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                tb.Text = value;
                // The match is exact and case-sensitive. Any value except "OK", including "ok",
                // gets the second colour.
                if (value.Equals("OK"))
                {
                    this.UploadStatusBg = (Brush)new BrushConverter().ConvertFrom("#04A63E");
                }
                else
                {
                    this.UploadStatusBg = (Brush)new BrushConverter().ConvertFrom("#E80000");
                }
            }));
        }

        /// <summary>
        /// Same as UpdateControl, but it drives ConnectStatusBg, which only activeStatus updates.
        /// </summary>
        private void ConnectUpdateControl(TextBlock tb, string value)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                tb.Text = value;
                if (value.Equals("OK"))
                {
                    this.ConnectStatusBg = (Brush)new BrushConverter().ConvertFrom("#04A63E");
                }
                else
                {
                    this.ConnectStatusBg = (Brush)new BrushConverter().ConvertFrom("#E80000");
                }
            }));
        }
        #region dependencyProperty
        public Brush UploadStatusBg
        {
            get { return (Brush)this.GetValue(UploadStatusBgProperty); }
            set { this.SetValue(UploadStatusBgProperty, value); }
        }
        /// <summary>
        /// Defaults to the OK colour, so the upload area looks successful before any update
        /// arrives.
        /// </summary>
        public static readonly DependencyProperty UploadStatusBgProperty = DependencyProperty.Register("UploadStatusBg", typeof(Brush), typeof(ShowStatusWindow), new PropertyMetadata((Brush)new BrushConverter().ConvertFrom("#04A63E")));


        public Brush ConnectStatusBg
        {
            get { return (Brush)this.GetValue(ConnectStatusBgProperty); }
            set { this.SetValue(ConnectStatusBgProperty, value); }
        }
        /// <summary>
        /// Defaults to the non-OK colour until an activeStatus of "OK" arrives.
        /// </summary>
        public static readonly DependencyProperty ConnectStatusBgProperty = DependencyProperty.Register("ConnectStatusBg", typeof(Brush), typeof(ShowStatusWindow), new PropertyMetadata((Brush)new BrushConverter().ConvertFrom("#E80000")));
        #endregion
    }
}
