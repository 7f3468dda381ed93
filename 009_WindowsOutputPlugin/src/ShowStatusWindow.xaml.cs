/*
 * Borderless status panel embedded in a host window that shows the latest upload status and
 * response text. UpdateView picks the "uploadStatus" and "uploadResponse" entries out of a preview
 * update. UpdateControl posts each text change to the UI thread and recolors the shared status
 * background green for "OK" and red otherwise. UpdateWindowState reparents the window and resizes
 * it whenever the host's handle or size changes.
 */
using PriteNex.Common;
using ProtocolStruct;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace WindowsOutputPlugin
{
    public partial class ShowStatusWindow : Window
    {
        private IntPtr _mainPtr = IntPtr.Zero;

        /// <summary>
        /// Background brush bound by the XAML. Its default is the same green used for an "OK"
        /// status.
        /// </summary>
        public static readonly DependencyProperty UploadStatusBgProperty =
          DependencyProperty.Register("UploadStatusBg", typeof(Brush), typeof(ShowStatusWindow), new PropertyMetadata(new BrushConverter().ConvertFrom("#04A63E")));

        public Brush UploadStatusBg
        {
            get { return (Brush)GetValue(UploadStatusBgProperty); }
            set { SetValue(UploadStatusBgProperty, value); }
        }

        public ShowStatusWindow(int parentHandle, IPluginProtocol.LanguageTypeEnum language)
        {
            try
            {
                InitializeComponent();
                // Replaces the window's whole resource dictionary with the shared language
                // dictionary instead of merging it in.
                Resources = SingleInstance<LanguageResources>.GetInstance().ResourceDic;
                _mainPtr = new IntPtr(parentHandle);
            }
            catch (Exception e)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexWindowsPlugin").ErrorFormat("[err={0}]show status window create error", e.Message);
            }
        }

        /// <summary>
        /// Unlike the other methods, this has no try/catch, so failures of the Win32 calls or the
        /// logger reach the caller.
        /// </summary>
        public void UpdateWindowState(int parentHandle)
        {
            _mainPtr = new IntPtr(parentHandle);
            IPluginProtocol.LPRect rect = new IPluginProtocol.LPRect();
            IPluginProtocol.Win32Utils.GetWindowRect(_mainPtr, ref rect);
            WindowInteropHelper helper = new WindowInteropHelper(this);
            IPluginProtocol.Win32Utils.SetParent(helper.Handle, _mainPtr);
            // Places the window at the parent's origin, sized to the parent's outer rectangle. For
            // example, Left=100 and Right=900 give a width of 800.
            IPluginProtocol.Win32Utils.MoveWindow(helper.Handle, 0, 0, rect.Right - rect.Left, rect.Bottom - rect.Top, false);
            SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexWindowsPlugin").DebugFormat("[Left={0},Top={1},Right={2},Bottom={3}]", rect.Left, rect.Top, rect.Right, rect.Bottom);                
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                WindowInteropHelper helper = new WindowInteropHelper(this);
                IPluginProtocol.Win32Utils.SetParent(helper.Handle, _mainPtr);
                // The border is removed before maximizing, so the embedded window fills the host
                // with no chrome.
                IPluginProtocol.Win32Utils.SetWindowNoBorder(helper.Handle);
                WindowState = WindowState.Maximized;
            }
            catch (Exception exc)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexWindowsPlugin").Error(exc);
            }
        }

        public void UpdateView(CUpdatePreview cPreview)
        {
            try
            {
                // Only the two known keys are handled and all others are ignored. If a key
                // repeats, the last value wins.
                foreach (CUpdatePreview.CPreviewParam param in cPreview.PreviewArray)
                {
                    switch (param.PreviewKey)
                    {
                        case "uploadStatus":
                            UpdateControl(uploadStatus, param.PreviewValue);
                            break;
                        case "uploadResponse":
                            UpdateControl(uploadResponse, param.PreviewValue);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch(Exception exp)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexWindowsPlugin").Error(exp);
            }
        }

        private void UpdateControl(TextBlock tb, string value)
        {
            // BeginInvoke only queues the change, so UpdateView can be called from worker threads.
            // Exceptions inside this delegate occur later on the UI thread and are not covered by
            // UpdateView's catch.
            Dispatcher.BeginInvoke(new Action(delegate
            {
                tb.Text = value;
                // The comparison is exact and case-sensitive, so "ok" turns the background red.
                // Both keys write the same brush, so the last value processed sets the color.
                if (value.Equals("OK"))
                {
                    UploadStatusBg = new BrushConverter().ConvertFrom("#04A63E") as SolidColorBrush;
                }
                else
                {
                    UploadStatusBg = new BrushConverter().ConvertFrom("#E80000") as SolidColorBrush;
                }
            }));
        }
    }
}
