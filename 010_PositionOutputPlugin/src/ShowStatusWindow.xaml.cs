/*
 * Shows the last upload result as a borderless child window embedded in a host window given by a
 * native handle. The constructor stores the handle and the shared language resources,
 * Window_Loaded re-parents the window into the host and maximizes it, and UpdateWindowState later
 * moves it into a new host sized to that host's rectangle. UpdateView takes keyed preview values
 * and writes them to two text blocks on the UI thread, colouring the status background by the
 * text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using IPluginProtocol;
using PriteNex;
using PriteNex.Common;
using System.Windows.Threading;
using ProtocolStruct;
using System.Windows.Media.Effects;

namespace PositionOutputPlugin
{
    /// <summary>
    /// ShowStatusWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ShowStatusWindow : Window
    {
        /// <summary>
        /// Starts with the colour UpdateControl sets for "OK", so the window shows the success
        /// colour before any upload.
        /// </summary>
        public static readonly DependencyProperty UploadStatusBgProperty = DependencyProperty.Register(
    "UploadStatusBg", typeof(System.Windows.Media.Brush), typeof(ShowStatusWindow),
    new PropertyMetadata(new BrushConverter().ConvertFrom("#04A63E")));

        public System.Windows.Media.Brush UploadStatusBg
        {
            get { return (System.Windows.Media.Brush)GetValue(UploadStatusBgProperty); }
            set { SetValue(UploadStatusBgProperty, value); }
        }

        /// <summary>
        /// Native handle of the host window; set in the constructor and replaced by
        /// UpdateWindowState.
        /// </summary>
        private IntPtr _mainPtr = IntPtr.Zero;

        public ShowStatusWindow(int parentHandle, LanguageTypeEnum language)
        {
            try
            {
                InitializeComponent();

                _mainPtr = new IntPtr(parentHandle);

                // Replaces the window's resource dictionary with the shared language dictionary,
                // so texts follow the language the plugin merged.
                Resources = SingleInstance<LanguageResources>.GetInstance().ResourceDic;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").ErrorFormat("[err={0}]show status window create error", ex.Message);
            }
        }

        /// <summary>
        /// Re-parents the window and sizes it to the host rectangle, placed at 0,0 inside the host
        /// without repainting: a host from (100,50) to (900,650) gives an 800 by 600 window.
        /// </summary>
        public void UpdateWindowState(int parentHandle)
        {
            _mainPtr = new IntPtr(parentHandle);

            LPRect parentRect = new LPRect();
            Win32Utils.GetWindowRect(_mainPtr, ref parentRect);
            WindowInteropHelper ownerWineHelp = new WindowInteropHelper(this);
            Win32Utils.SetParent(ownerWineHelp.Handle, _mainPtr);
            Win32Utils.MoveWindow(ownerWineHelp.Handle, 0, 0, parentRect.Right - parentRect.Left, parentRect.Bottom - parentRect.Top, false);

            SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").DebugFormat("[Left={0},Top={1},Right={2},Bottom={3}]",
                parentRect.Left, parentRect.Top, parentRect.Right, parentRect.Bottom);
        }

        /// <summary>
        /// Re-parenting is done here and not in the constructor, because the native handle from
        /// WindowInteropHelper exists once the window is shown.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                WindowInteropHelper ownerWineHelp = new WindowInteropHelper(this);
                Win32Utils.SetParent(ownerWineHelp.Handle, _mainPtr);
                Win32Utils.SetWindowNoBorder(ownerWineHelp.Handle);

                this.WindowState = System.Windows.WindowState.Maximized;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").Error(ex);
            }
        }

        public void UpdateView(CUpdatePreview cPreview)
        {
            try
            {
                foreach (var previewItem in cPreview.PreviewArray)
                {
                    switch (previewItem.PreviewKey)
                    {
                        case "uploadStatus":
                            UpdateControl(uploadStatus, previewItem.PreviewValue);
                            break;
                        case "uploadResponse":
                            UpdateControl(uploadResponse, previewItem.PreviewValue);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").Error(ex);
            }
        }

        /// <summary>
        /// Changes are posted through BeginInvoke, so UpdateView can be called from the worker
        /// thread. Both keys call this and any value other than exactly "OK" sets red, so the
        /// colour comes from the last item; PluginDoOutputSync adds uploadStatus after
        /// uploadResponse.
        /// </summary>
        private void UpdateControl(TextBlock tb, string value)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                tb.Text = value;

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
