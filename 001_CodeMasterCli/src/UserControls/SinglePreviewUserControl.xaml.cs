/*
 * Hosts a camera preview surface, picView, and publishes a native window handle through GetHandle;
 * HandleChangedEvent carries no arguments, so the current value has to be fetched with GetHandle.
 * The handle is picView's while preview is on and 0 after btnPreview turns it off. It becomes the
 * magnifier window's handle from Enlarge_Click until that window's close callback hands it back.
 * The last camera size is kept so picView can be refitted into picBorder at the camera's aspect
 * ratio whenever gridPreview resizes. Clicking picView toggles an enlarge flag reported through
 * FullViewEvent.
 */
using CodeMasterCli.Model.ImageDisplay;
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Model.WindowsModule;
using CodeMasterCli.Utils;
using CodeMasterCli.Windows;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using SIZE = System.Drawing.Size;

namespace CodeMasterCli.UserControls
{
    /// <summary>
    /// Interaction logic for SinglePreviewUserControl.xaml
    /// </summary>

    public partial class SinglePreviewUserControl : UserControl
    {
        #region Member Variables
        private const string USBCameraModel = "DS-2CS55D7B";
        private bool _bEnlarge; //Whether to magnify the screen

        private int _nHandle;   //handle
        /// <summary>
        /// Stored truncated to int by SetCameraWidthAndHeight; reused on every resize and passed to
        /// the magnifier.
        /// </summary>
        private int _nHeight;//camera height
        private int _nWidth;//camera width
        /// <summary>
        /// Pack URIs for the preview button: previewopen is shown while previewing, previewclose
        /// while stopped.
        /// </summary>
        private string previewclose = "pack://application:,,,../Resources/Img/ic_stop_the_render_normal.png";
        private string previewopen = "pack://application:,,,../Resources/Img/ic_render_normal.png";

        #endregion

        #region Wrapper
        /// <summary>
        /// Camera name
        /// </summary>
        public string CameraName
        {
            get
            { return (string)GetValue(CameraNameProperty); }
            set
            { SetValue(CameraNameProperty, value); }
        }

        #region Dependency Propertys

        /// <summary>
        /// Camera name property
        /// </summary>
        public static readonly DependencyProperty CameraNameProperty =
            DependencyProperty.Register("CameraName", typeof(string), typeof(SinglePreviewUserControl), new PropertyMetadata(""));

        #endregion
        #endregion

        #region delegate

        public event HandleChangedAction HandleChangedEvent;

        public event FullViewAction FullViewEvent;
        #endregion

        #region constructor
        /// <summary>
        /// Field initialisers run before the constructor body, so the constructor sees preview as
        /// on and starts with picView's handle.
        /// </summary>
        private bool _bPreView = true;

        public SinglePreviewUserControl()
        {
            try
            {
                InitializeComponent();

                //Initialize handle
                _nHandle = _bPreView ? picView.Handle.ToInt32() : 0;
                UpdateDefImg();

                // Resizing gridPreview refits picView using the stored camera size.
                gridPreview.SizeChanged += new SizeChangedEventHandler(pGrid_SizeChanged);
            }
            catch (Exception e)
            {
                
                SingleInstance<Logger>.GetInstance().log.Error(e);
            }
           
        }

  
        /// <summary>
        /// updateui
        /// </summary>
        public void UpdateDefImg()
        {
            // The previous image is disposed before being replaced, so its resources are released
            // at once rather than left to the garbage collector.
            if (picView.Image != null)
            {
                picView.Image.Dispose();
                picView.Image = null;
            }

            // The image file name is looked up in the current language resources under
            // mainPageNoVideo, so the placeholder can differ by language.
            string path = AppDomain.CurrentDomain.BaseDirectory + "Resources/Img/" + (string)SingleInstance<LanguageResources>.GetInstance().GetResource("mainPageNoVideo");
            picView.Image = DisplayImage.GetImageFromFile(path);
        }
        #endregion
       
        /// <summary>
        /// Get window handle
        /// </summary>
        /// <returns>Window handle</returns>
        public int GetHandle()
        {   
            return _nHandle;
        }

        /// <summary>
        /// Update controls
        /// </summary>
        public void Refrush()
        {
            picView.Refresh();
        }

        #region Private method

        /// <summary>
        /// Magnifier Close Event
        /// </summary>
        private void LargeImgClose()
        {
            // Handed to the magnifier as its close callback: the handle returns to picView, or to
            // 0 if preview was turned off meanwhile, and listeners are told.
            _nHandle = _bPreView ? picView.Handle.ToInt32() : 0;
            if (HandleChangedEvent != null)
            {
                HandleChangedEvent();
            }
        }

        /// <summary>
        /// Enlarge or restore windows
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void picView_Click(object sender, EventArgs e)
        {
            // Each click flips the enlarge state and reports it to FullViewEvent;
            // HandleChangedEvent follows, although _nHandle is not changed here.
            _bEnlarge = !_bEnlarge;
            if (FullViewEvent != null)
            {
                FullViewEvent(this, _bEnlarge);
            }
            if(HandleChangedEvent != null)
            {
                HandleChangedEvent();
            }
        }

        /// <summary>
        /// Magnifier size changed event
        /// </summary>
        private void EnlargeSizeChanged()
        {
            // A magnifier resize is passed on as a handle change.
            if (HandleChangedEvent != null)
            {
                HandleChangedEvent();
            }
        }
        /// <summary>
        /// Click the Magnifier Button
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void Enlarge_Click(object sender, EventArgs e)
        {
            try
            {
                ImagePreviewWindow win = ImagePreviewWindow.GetInstance();

                DialogHelper.Show(win, SingleInstance<WindowsManger>.GetInstance().m_wMain);

                win.Init(CameraName);
                win.SetCameraWidthAndHeight(_nWidth, _nHeight);
                // The close callback is assigned, replacing any earlier one, while the resize
                // handler is added with +=.
                win.ImageWimdowCloseEvent = new ImageWimdowClose(LargeImgClose);
                win.EnlargeSizeChangedAction += new EnlargeSizeChanged(EnlargeSizeChanged);
                // From here the handle belongs to the magnifier until its close callback runs
                // LargeImgClose.
                _nHandle = win.GetHandle();
                if (HandleChangedEvent != null)
                {
                    HandleChangedEvent();
                }
            }
            catch (Exception exc)
            {
                SingleInstance<Logger>.GetInstance().log.Error(exc);
            }
        }

        /// <summary>
        /// Adjust height and width
        /// </summary>
        /// <param name="cameraWidth">Camera preview width</param>
        /// <param name="cameraHeight">Camera preview height</param>
        public void SetCameraWidthAndHeight(double cameraWidth, double cameraHeight)
        {
            try
            {
                _nHeight = (int)cameraHeight;
                _nWidth = (int)cameraWidth;

                double height = picBorder.ActualHeight;
                double width = picBorder.ActualWidth;
                // A zero size, as before layout or before any camera size is known, skips fitting
                // and keeps the divisions below defined.
                if (width != 0 && height != 0 && cameraWidth != 0 && cameraHeight != 0)
                {
                    double widthHeight = width / height;
                    double cw = cameraWidth / cameraHeight;

                    // picView is fitted inside picBorder at the camera's aspect ratio: a 1000x400
                    // border is wider than an 800x400 camera, so the height 400 is kept and the
                    // width becomes 2 * 400 = 800. A 600x600 border with the same camera keeps
                    // width 600 and gets height 300.
                    if (widthHeight > cw)
                    {
                        
                        picView.Width = (int)Math.Ceiling(cw * height);
                        picView.Height = (int)Math.Ceiling(height);
                    }
                    else
                    {
                        picView.Width = (int)Math.Ceiling(width);
                        picView.Height = (int)Math.Ceiling(width / cw);
                    }
                }
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
            }
        }

        /// <summary>
        /// Call the method of adjusting the width and height of the control following the change of width and height of grid
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void pGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {

            // Refits with the stored size; until a camera size is set, both are 0 and nothing is
            // resized.
            SetCameraWidthAndHeight(_nWidth, _nHeight);
        }

       
        /// <summary>
        /// start preview
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPreview_Click(object sender, RoutedEventArgs e)
        {
             _bPreView = !_bPreView;
            // Turning preview off publishes handle 0; either way, this replaces a magnifier handle
            // if one was in use.
            _nHandle = _bPreView ? picView.Handle.ToInt32() : 0;
            // The same new BitmapImage is used for the normal, hover and pressed icons.
            btnPreview.Icon = btnPreview.HoverIcon = btnPreview.PressedIcon = _bPreView ? new BitmapImage(new Uri(previewopen)) : new BitmapImage(new Uri(previewclose));

            if (HandleChangedEvent != null)
            {
                HandleChangedEvent();
            }

            picView.Refresh();
        }
        /// <summary>
        /// full view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFullView_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion
    }
}
