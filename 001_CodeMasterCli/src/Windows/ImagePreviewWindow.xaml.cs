/*
 * Shows one camera's enlarged preview in a borderless window. Init sets the camera label, loads a
 * placeholder image into picViewSrc and, on a pool thread, sends that control's native handle to
 * the server component as a JSON SetEnlargeImageRender message. GetInstance creates a shared
 * instance lazily, and the close button clears it so the next call builds a new window. Window
 * resizes swap the maximize icon and raise EnlargeSizeChangedAction. Resizes of pGrid re-fit
 * picViewSrc to the camera aspect ratio stored by SetCameraWidthAndHeight.
 */
using log4net;
using Newtonsoft.Json;
using CodeMasterCli.Model;
using CodeMasterCli.Model.ComponentMsg;
using CodeMasterCli.Model.ImageDisplay;
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CodeMasterCli.Windows
{
    /// <summary>
    /// ImagePreviewWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ImagePreviewWindow : Window
    {
        /// <summary>
        /// Set on a left press over a ContentControl and cleared on release; MouseMove forwards to
        /// Domousemove only while it is true.
        /// </summary>
        private bool mouseDown;
        /// <summary>
        /// Bounds for ScaleX in DowheelZoom: a step that would cross either bound is dropped whole
        /// rather than clamped.
        /// </summary>
        double min = 0.1;
        double max = 6.0;
        /// <summary>
        /// Press position relative to the pressed control, taken when the button goes down.
        /// </summary>
        private Point mouseXY;
        /// <summary>
        /// Raised from Page_SizeChanged after every window size change.
        /// </summary>
        public event EnlargeSizeChanged EnlargeSizeChangedAction;
        /// <summary>
        /// Invoked by the close button before the shared instance is cleared and the window closes.
        /// </summary>
        public ImageWimdowClose ImageWimdowCloseEvent;
        /// <summary>
        /// Shared by Instance and GetInstance; closing through closeBtn resets it to null.
        /// </summary>
        private static ImagePreviewWindow _instance;
        /// <summary>
        /// Last camera size, truncated to int, kept so ResetWindoow can re-fit the preview after
        /// layout changes.
        /// </summary>
        private int _nHeight;
        private int _nWidth;

        /// <summary>
        /// 全局的状态值
        /// </summary>
        public static ImagePreviewWindow Instance
        {
            get { return _instance; }
            set { _instance = value; }
        }

        /// <summary>
        /// Builds a window only on the first call or after the close button reset _instance; the
        /// Instance setter can also replace it.
        /// </summary>
        public static ImagePreviewWindow GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ImagePreviewWindow();
            }
            return _instance;

        }

        public ImagePreviewWindow()
        {
            InitializeComponent();            
        }

        public void Init(string cameraName)
        {
            try
            {
                textBlockCamera.Text = cameraName;
                // The resource value is a file name that depends on the current language; it is
                // joined to Resources/Img under the application base directory.
                string blankImagePath = LanguageResources.GetInstance().GetResourceStr("mainPageNoVideo");

                string path = AppDomain.CurrentDomain.BaseDirectory + "Resources/Img/" + blankImagePath;
                picViewSrc.Image = DisplayImage.GetImageFromFile(path);
                // The handle is read here on the UI thread, and only the long value is captured by
                // the pool task.
                IntPtr pi = picViewSrc.Handle;
                long picSrcHandle = pi.ToInt64();
                // The post waits 200 ms, so it runs on the pool.
                System.Threading.Tasks.Task.Run(() => SetEnlargeImageRender(picSrcHandle, true));

                // From here on every pGrid resize re-fits the preview through ResetWindoow.
                pGrid.SizeChanged += pGrid_SizeChanged;
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so the caller gets no signal that the
                // placeholder or handle post failed.
                Logger.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Returns 0 when reading the handle throws, for example when ToInt32 overflows on a 64-bit
        /// handle value too large for int; callers should read 0 as no handle.
        /// </summary>
        public int GetHandle()
        {
            try
            {
                int picSrcHandle = picViewSrc.Handle.ToInt32();
                return picSrcHandle;
            }
            catch (Exception ex)
            {
                Logger.GetInstance().log.Error(ex);
                return 0;
            }
        }

        #region 窗口操作
        /// <summary>
        /// DragMove throws InvalidOperationException when the left button is not down (e.g. a right
        /// click); that lands in the catch and is only logged.
        /// </summary>
        private void Page_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ClickCount == 1)
                {
                    DragMove();
                }
                if (e.ClickCount == 2)
                {
                    if (WindowState.Maximized == this.WindowState)
                    {
                        WindowState = WindowState.Normal;
                    }
                    else
                    {
                        WindowState = WindowState.Maximized;
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.GetInstance().log.Error(ex);
            }
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            var border = (Border)sender;
            // The brush is parsed on every enter; alpha 0x99 makes it about 60% opaque.
            border.Background = (Brush)new BrushConverter().ConvertFrom("#99454546");
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            var border = (Border)sender;
            border.Background = Brushes.Transparent;
        }

        private void closeBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ImageWimdowCloseEvent != null)
            {
                ImageWimdowCloseEvent();
            }

            // Cleared before Close so GetInstance does not hand back the closed window.
            _instance = null;
            this.Close();
        }

        private void minisizeBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void changeSizeBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (WindowState.Maximized == this.WindowState)
            {
                WindowState = WindowState.Normal;
            }
            else
            {
                WindowState = WindowState.Maximized;
            }
        }

        /// <summary>
        /// Attached in Window_Loaded, so size changes before the window has loaded do not reach it.
        /// </summary>
        private void Page_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                if (WindowState == System.Windows.WindowState.Maximized)
                {
                    this.MinHeight = 0;
                    this.BorderThickness = new System.Windows.Thickness(8);
                    changeSizeBtn.Source = new BitmapImage(new Uri(@"pack://application:,,,../../Resources/Img/ic_nav_reduce_normal.png"));
                }
                else
                {
                    changeSizeBtn.Source = new BitmapImage(new Uri(@"pack://application:,,,../../Resources/Img/ic_maximize_normal.png"));
                    this.BorderThickness = new System.Windows.Thickness(0);
                }
                IntPtr pi = picViewSrc.Handle;
                long picSrcHandle = pi.ToInt64();

                if (this.EnlargeSizeChangedAction != null)
                {
                    this.EnlargeSizeChangedAction();
                }

            }
            catch (Exception ex)
            {
                Logger.GetInstance().log.Error(ex);
            }
        }

        #endregion 窗口操作


        #region 相机预览画面操作

        private void ContentControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var image = sender as ContentControl;
            if (image == null)
            {
                return;
            }
            // Capturing keeps move and up events coming to this control when the pointer leaves it
            // mid-drag.
            image.CaptureMouse();
            mouseDown = true;
            mouseXY = e.GetPosition(image);

        }

        private void ContentControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var image = sender as ContentControl;
            if (image == null)
            {
                return;
            }
            image.ReleaseMouseCapture();
            mouseDown = false;
        }

        private void ContentControl_MouseMove(object sender, MouseEventArgs e)
        {
            var image = sender as ContentControl;
            if (image == null)
            {
                return;
            }
            if (mouseDown)
            {
                Domousemove(image, e);
            }
        }

        private void ContentControl_MouseWheel(object sender, MouseWheelEventArgs e)
        {
        }
        #endregion

        #region Private Method
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Subscribing here, not in the constructor, keeps Page_SizeChanged from running
                // before Loaded.
                this.SizeChanged += Page_SizeChanged;
            }
            catch (Exception ex)
            {
                Logger.GetInstance().log.Error(ex);
            }
        }
        private void Domousemove(ContentControl img, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
        }

        /// <summary>
        /// Zooms about the point under the cursor: the content point x is found through the inverse
        /// before scaling, then the translation puts it back under point. Example: scale 1, no
        /// offset, point (100,50), delta 0.5 gives scale 1.5 and offset (-50,-25), and 100*1.5-50 =
        /// 100. Expects Children[0] to be a ScaleTransform and Children[1] a TranslateTransform.
        /// </summary>
        private void DowheelZoom(TransformGroup group, Point point, double delta)
        {
            var x = group.Inverse.Transform(point);
            ScaleTransform zoom = group.Children[0] as ScaleTransform;
            if (zoom == null)
            {
                return;
            }
            // Only ScaleX is checked; ScaleY moves by the same delta. Example: scale 0.15 with
            // delta -0.1 would give 0.05 and is ignored.
            if (zoom.ScaleX + delta < min)
            {
                return;
            }
            if (zoom.ScaleX + delta > max)
            {
                return;
            }
            zoom.ScaleX += delta;
            zoom.ScaleY += delta;

            // If the second child is not a TranslateTransform, the scale change above stays
            // applied without re-centring.
            var transform = group.Children[1] as TranslateTransform;
            if (transform == null)
            {
                return;
            }

            transform.X = (-1 * ((x.X * zoom.ScaleX) - point.X));
            transform.Y = (-1 * ((x.Y * zoom.ScaleY) - point.Y));
        }

        /// <summary>
        /// 设置放大窗口渲染句柄
        /// </summary>
        /// <param name="handle"></param>
        private void SetEnlargeImageRender(long handle, bool isNewWindow)
        {
            try
            {
                // Runs on the pool thread, so this pause blocks neither the UI nor its caller.
                System.Threading.Thread.Sleep(200);
                Logger.GetInstance().log.Debug("SetEnlargeImageRender Begin.");

                EnlargeImageRenderConfig config = new  EnlargeImageRenderConfig();
                config.ZoomRenderConfig.zoomHandle = handle;
                // True when sent from Init, false when re-sent through the public overload.
                config.ZoomRenderConfig.isNewWindow = isNewWindow;
                string configPara = JsonConvert.SerializeObject(config);
                Logger.GetInstance().log.Debug(configPara);
                int ret = CMComponentSDKUtils.CMPostMessageToServer(ComponentMsgTypeEnum.SetEnlargeImageRender, configPara, configPara.Length);
                // A non-zero result is only logged at debug level; there is no retry and no error
                // is raised.
                if (ret != 0)
                {
                    Logger.GetInstance().log.DebugFormat("[ret={0}] {1}", ret, configPara);
                }
                Logger.GetInstance().log.Debug("SetEnlargeImageRender End.");
            }
            catch (Exception ex)
            {
                Logger.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Sends the enlarged view's handle again, e.g. after the main window changed state.
        /// </summary>
        public void SetEnlargeImageRender()
        {
            // Must be called on the UI thread, as it reads the control's handle before leaving for
            // the pool.
            IntPtr pi = picViewSrc.Handle;
            long picSrcHandle = pi.ToInt64();
            System.Threading.Tasks.Task.Run(() => SetEnlargeImageRender(picSrcHandle, false));
        }

        /// <summary>
        /// Fits picViewSrc inside its current size while keeping the camera ratio. Example: box
        /// 800x600 (1.33) and camera 1920x1080 (1.78) give 800x450; box 1000x400 (2.5) gives
        /// 711x400. The current size is the box, so the result is never larger than it. Any zero
        /// dimension skips resizing, but the camera size is still stored.
        /// </summary>
        public void SetCameraWidthAndHeight(double cameraWidth, double cameraHeight)
        {
            _nHeight = (int)cameraHeight;
            _nWidth = (int)cameraWidth;
            double preViewHeight = picViewSrc.Height;
            double preViewWidth = picViewSrc.Width;

            if (preViewWidth != 0 && preViewHeight != 0 && cameraWidth != 0 && cameraHeight != 0)
            {
                double previewRate = preViewWidth / preViewHeight;
                double cameraRate = cameraWidth / cameraHeight;

                if (previewRate > cameraRate)
                {
                    picViewSrc.Width = (int)(cameraRate * preViewHeight);
                    picViewSrc.Height = (int)preViewHeight;
                }
                else
                {
                    picViewSrc.Width = (int)preViewWidth;
                    picViewSrc.Height = (int)(preViewWidth / cameraRate);
                }

            }
        }

        /// <summary>
        /// Re-applies the stored size; if none was set both values are 0 and the zero check leaves
        /// the control unchanged.
        /// </summary>
        public void ResetWindoow()
        {
            SetCameraWidthAndHeight(_nWidth, _nHeight);
        }

        private void pGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ResetWindoow();
        }
        #endregion 预览画面



    }
}
