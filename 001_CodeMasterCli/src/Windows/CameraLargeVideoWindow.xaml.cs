/*
 * Shows one camera's video enlarged in a WinForms picture box hosted in a WindowsFormsHost, with
 * wheel zoom and drag panning. On Loaded, the host is fitted to the camera's aspect ratio within
 * its measured size, and that fitted size becomes both the zoom step and the smallest allowed
 * size; the picture box handle is then passed to CameraHandler. Double click or Esc closes the
 * window, and closing runs the callback supplied by the opener so it can re-initialize its own
 * video.
 */
namespace CodeMasterCli.Windows
{
    using CodeMasterCli.Model.CameraConfig;
    using CodeMasterCli.Model.ImageDisplay;
    using CodeMasterCli.Utils;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using WindowsFormsHost = System.Windows.Forms.Integration.WindowsFormsHost;
    using Message = System.Windows.Forms.Message;
    using PictureBox = System.Windows.Forms.PictureBox;
    using System.Windows.Forms;
    using System.Windows.Controls;
    /// <summary>
    /// CameraLargeVideoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CameraLargeVideoWindow : Window
    {
        private int componentId = 0;

        private string cameraSerial = string.Empty;

        private string cameraName = string.Empty;

        private CameraModelResult cameraModelResult = null;
        //分别代表每次缩放X和Y方向上的变化
        private double zoomWidth;
        private double zoomHeight;
        /// <summary>
        /// The smallest size zoom-out allows; it is set at load to the same values as the zoom
        /// step.
        /// </summary>
        private double orgiWidth;
        private double orgiHeight;
        /// <summary>
        /// 合并时初始化小视窗口的视频内容方法
        /// </summary>
        private Action initSmallVideoContent;
        /// <summary>
        /// Mouse position inside picView, captured on button down. MoveFlag is true only between
        /// MouseDown and MouseUp, and MouseMove pans only while it is set.
        /// </summary>
        private int xPos;
        private int yPos;
        private bool MoveFlag;

        public CameraLargeVideoWindow(int componentId, string cameraSerial, string cameraName, CameraModelResult cameraModelResult, Action initSmallVideoContent)
        {
            this.InitializeComponent();
            this.componentId = componentId;
            this.cameraSerial = cameraSerial;
            this.cameraName = cameraName;
            this.cameraModelResult = cameraModelResult;
            this.initSmallVideoContent = initSmallVideoContent;
        }

        /// <summary>
        /// 初始化视频内容
        /// </summary>
        public void InitVideoContent()
        {
            // Sizing uses the host's ActualWidth and ActualHeight, so before layout both are 0 and
            // the host size is left alone.
            if (cameraModelResult != null && cameraModelResult.result != null && cameraModelResult.result.CameraList != null)
            {
                CameraModel cameraModel = cameraModelResult.result.CameraList.Find(n => n.cameraSerial == this.cameraSerial);
                if (cameraModel != null)
                {
                    SetCameraWidthAndHeight(cameraModel.CameraWidth, cameraModel.CameraHeight, this.picViewHost.ActualWidth, this.picViewHost.ActualHeight, this.picViewHost);
                }
                // Same call as in the small preview, but with this window's picture box handle, so
                // the video is drawn here.
                SingleInstance<CameraHandler>.GetInstance().InitVideoContent(componentId, cameraSerial, cameraName, this.picView.Handle.ToInt32(), cameraModelResult);
            }
        }

        /// <summary>
        /// 根据相机的宽高比和控件显示宽高比设置控件视频显示的大小
        /// </summary>
        /// <param name="cameraWidth">相机宽度</param>
        /// <param name="cameraHeight">相机高度</param>
        /// <param name="gridActualWidth">控件显示宽度</param>
        /// <param name="gridActualHeight">控件显示高度</param>
        private void SetCameraWidthAndHeight(double cameraWidth, double cameraHeight, double gridActualWidth, double gridActualHeight, WindowsFormsHost wFH)
        {
            this.Dispatcher.Invoke(() =>
                {
                    //如果相机的宽高都不等于0，并且grid的宽高都不等于0.那么此时需要根据比例来设置相机预览图片显示的大小
                    if (gridActualWidth != 0 && gridActualHeight != 0 && cameraWidth != 0 && cameraHeight != 0)
                    {
                        //Grid的宽高比
                        double actualWidthHeightRatio = gridActualWidth / gridActualHeight;
                        //相机的宽高比
                        double cameraWidthHeightRatio = cameraWidth / cameraHeight;
                        //如果grid的宽高比大于相机宽高，那么按照高度来缩放
                        if (actualWidthHeightRatio > cameraWidthHeightRatio)
                        {
                            // Example: a 1000 by 500 host (ratio 2) with a 1920 by 1080 camera
                            // (ratio 1.778) becomes about 889 by 500.
                            wFH.Width = cameraWidthHeightRatio * gridActualHeight;
                            wFH.Height = gridActualHeight;
                        }//否则，按宽度来缩放
                        else
                        {
                            wFH.Width = gridActualWidth;
                            wFH.Height = gridActualWidth / cameraWidthHeightRatio;
                        }
                    }
                    else
                    {
                        //相机的宽或者高有一个等于0，此时不进行视频显示，判断当前控件宽和高不等于0就设置为grid显示的宽或者高
                        if (cameraWidth == 0 || cameraHeight == 0)
                        {
                            if (gridActualWidth > 0)
                            {
                                wFH.Width = gridActualWidth;
                            }
                            if (gridActualHeight > 0)
                            {
                                wFH.Height = gridActualHeight;
                            }
                        }
                    }
                });
        }

        /// <summary>
        /// Runs the opener's callback on close. From CameraConfigWindow this is its
        /// InitVideoContent, which re-targets the video to the small preview.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (initSmallVideoContent != null)
            {
                initSmallVideoContent();
            }
        }

        /// <summary>
        /// 双击关闭窗口
        /// </summary>
        private void picView_DoubleClick(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 按Esc关闭窗口
        /// </summary>
        private void VideoWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// 滚轮缩放
        /// </summary>
        private void picView_MouseEnter(object sender, EventArgs e)
        {
            // WinForms delivers MouseWheel to the focused control, so focus is moved to the host
            // and the picture box as soon as the mouse enters.
            this.picViewHost.Focus();
            this.picView.Focus();
        }

        private void picView_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Example with a step of 800 by 450: each notch up adds 800 to the width and 450 to
            // the height, and a zero delta also zooms in. Zooming out shrinks each side only while
            // the result stays at or above the original size, then closes any gap at the right or
            // bottom edge. A 1600-wide image at Left −700 shrinks to 800, its Right becomes 100,
            // so Left becomes min(0, 800 − 800) = 0.
            if (e.Delta >= 0)//滚轮进行判断
            {
                picView.Width = (int)(this.picView.Width + zoomWidth);
                picView.Height = (int)(this.picView.Height + zoomHeight);
            }
            else
            {
                if ((int)(this.picView.Width - zoomWidth) >= orgiWidth)
                {
                    this.picView.Width = (int)(this.picView.Width - zoomWidth);
                }
                if (this.picView.Right < this.picViewHost.Width)
                {
                    this.picView.Left = Math.Min(0, (int)(this.picViewHost.Width - this.picView.Width));
                }

                if ((int)(this.picView.Height - zoomHeight) >= orgiHeight)
                {
                    this.picView.Height = (int)(this.picView.Height - zoomHeight);
                }
                if (this.picView.Bottom < this.picViewHost.Height)
                {
                    this.picView.Top = Math.Min(0, (int)(this.picViewHost.Height - this.picView.Height));
                }
            }
        }

        #region 拖动
        private void picView_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            this.MoveFlag = true;
            this.xPos = e.X;
            this.yPos = e.Y;
        }

        private void picView_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (this.MoveFlag)
            {
                // Horizontal pan clamps the left edge to 0. A move that would leave the right edge
                // short of the host width is undone.
                this.picView.Left += Convert.ToInt16(e.X - this.xPos);
                if (this.picView.Left > 0)
                {
                    this.picView.Left = 0;
                }
                else
                {
                    if (this.picView.Right < this.picViewHost.Width)
                    {
                        this.picView.Left -= Convert.ToInt16(e.X - this.xPos);
                    }
                }
                // The same rule applies vertically against the host height.
                this.picView.Top += Convert.ToInt16(e.Y - this.yPos);
                if (this.picView.Top > 0)
                {
                    this.picView.Top = 0;
                }
                else
                {
                    if (this.picView.Bottom < this.picViewHost.Height)
                    {
                        this.picView.Top -= Convert.ToInt16(e.Y - this.yPos);
                    }
                }
            }
        }

        private void picView_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            this.MoveFlag = false;
        }

        #endregion

        private void VideoWindow_Loaded(object sender, RoutedEventArgs e)
        {
            InitVideoContent();
            // The first InitVideoContent call sets the host's Width and Height from the camera's
            // aspect ratio, so these reads take the fitted size as zoom step and minimum; the
            // video is then initialized again.
            this.zoomWidth = this.picViewHost.Width;
            this.zoomHeight = this.picViewHost.Height;
            this.orgiWidth = this.picViewHost.Width;
            this.orgiHeight = this.picViewHost.Height;
            InitVideoContent();
        }
    }
}
