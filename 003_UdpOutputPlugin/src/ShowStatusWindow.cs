/*
 * Shows the upload status inside a host window. The constructor takes the host handle and the
 * shared language dictionary, and Window_Loaded reparents the window, removes its border and
 * maximizes it. UpdateWindowState can later reparent it to another host and resize it to that
 * host. UpdateView picks the uploadStatus and uploadResponse entries out of a preview update and
 * writes them to two text blocks on the UI thread, switching the UploadStatusBg brush between the
 * OK color and a second color.
 */
using PriteNex.Common;
using IPluginProtocol;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace UdpOutputPlugin
{
    /// <summary>
    /// ShowStatusWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ShowStatusWindow : Window
    {
        /// <summary>
        /// Bindable background brush whose default equals the brush used for an OK value.
        /// </summary>
        public static readonly DependencyProperty UploadStatusBgProperty = DependencyProperty.Register("UploadStatusBg", typeof(Brush), typeof(ShowStatusWindow), new PropertyMetadata((Brush)new BrushConverter().ConvertFrom("#04A63E")));

        public Brush UploadStatusBg
        {
            get { return (Brush)GetValue(UploadStatusBgProperty); }
            set { SetValue(UploadStatusBgProperty, value); }
        }

        /// <summary>
        /// Set in the constructor and overwritten by UpdateWindowState, so Window_Loaded reparents
        /// to whichever handle is current when it fires.
        /// </summary>
        private IntPtr _mainPtr = IntPtr.Zero;

        public ShowStatusWindow(int parentHandle)
        {
            try
            {
                InitializeComponent();
                // Assigned directly rather than merged, so this window uses the same dictionary
                // instance that LanguageResources reloads.
                Resources = SingleInstance<LanguageResources>.GetInstance().ResourceDic;
                _mainPtr = new IntPtr(parentHandle);
            }
            catch (Exception expt)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").ErrorFormat("[err={0}]show status window create error", expt.Message);
            }
        }

        /// <summary>
        /// Unlike the other methods here it has no try block, so exceptions from the Win32 wrappers
        /// reach the caller.
        /// </summary>
        public void UpdateWindowState(int parentHandle)
        {
            _mainPtr = new IntPtr(parentHandle);
            LPRect rect = default(LPRect);
            // GetWindowRect fills screen coordinates, and only the width and height are used: Left
            // 100 and Right 900 give a width of 800.
            Win32Utils.GetWindowRect(_mainPtr, ref rect);
            WindowInteropHelper self = new WindowInteropHelper(this);
            Win32Utils.SetParent(self.Handle, _mainPtr);
            // The position 0,0 is relative to the new parent, so the window covers the host from
            // its top-left corner; the final false asks for no immediate repaint.
            Win32Utils.MoveWindow(self.Handle, 0, 0, (rect.Right - rect.Left), (rect.Bottom - rect.Top), false);
            SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").DebugFormat("[Left={0},Top={1},Right={2},Bottom={3}]", rect.Left, rect.Top, rect.Right, rect.Bottom);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                WindowInteropHelper self = new WindowInteropHelper(this);
                Win32Utils.SetParent(self.Handle, _mainPtr);
                Win32Utils.SetWindowNoBorder(self.Handle);
                this.WindowState = WindowState.Maximized;
            }
            catch (Exception expt)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").Error(expt);
            }
        }

        public void UpdateView(ProtocolStruct.CUpdatePreview cPreview)
        {
            try
            {
                // Keys other than the two handled below are ignored.
                foreach(var preview in cPreview.PreviewArray)
                {
                    switch (preview.PreviewKey)
                    {
                        case "uploadStatus":
                            {
                                UpdateControl(uploadStatus, preview.PreviewValue);
                                break;
                            }
                        case "uploadResponse":
                            {
                                UpdateControl(uploadResponse, preview.PreviewValue);
                                break;
                            }
                    }
                }
            }
            catch (Exception expt)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").Error(expt);
            }
        }

        private void UpdateControl(TextBlock tb, string value)
        {
            // BeginInvoke queues the update on the UI thread and returns at once, so UpdateView
            // can be called from a non-UI thread.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                tb.Text = value;
                // The comparison is exact and case-sensitive, and since both text blocks pass
                // through here, the entry applied last decides the background.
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
    }
}
