/*
 * Shows a set of image files one at a time in a borderless window, with previous/next paging,
 * drag-to-pan and wheel zoom, and can draw barcode results, weight and volume onto the shown
 * image. The constructors filter the given paths into m_strImagePath, keep _lstCodeResult matched
 * with it by position, then show index 0. Paging changes m_nImageIndex and calls ShowImage again.
 * When the CImageShow flags ask for it, ShowImage has MakePicture render a copy carrying
 * DrawPackageInfo's text and green boxes around each code. Pan and zoom both act on imgDst's
 * TransformGroup resource "TransFormGrop", whose child 0 must be a ScaleTransform and child 1 a
 * TranslateTransform.
 */
using CodeMasterCli.Model;
using CodeMasterCli.Model.ImageDisplay;
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Model.WindowsModule;
using CodeMasterCli.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CodeMasterCli.Windows
{
    /// <summary>
    /// MultiImagePreviewWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MultiImagePreviewWindow : Window
    {
        /// <summary>
        /// Paths that passed Init's filter, in input order; entry i pairs with _lstCodeResult[i].
        /// </summary>
        private List<string> m_strImagePath = new List<string>();//可显示的图片文件集合
        /// <summary>
        /// The paging buttons change this before ShowImage checks its range.
        /// </summary>
        private int m_nImageIndex;//当前图片索引
        /// <summary>
        /// Lower bound for ScaleX; DowheelZoom refuses a wheel step that would go below it rather
        /// than clamping.
        /// </summary>
        private double min = 0.1;//最小缩放倍数
        /// <summary>
        /// Upper bound for ScaleX, enforced the same way as min.
        /// </summary>
        private double max = 6;//最大缩放倍数
        /// <summary>
        /// True between left button down and up; mouse moves pan only while it is set.
        /// </summary>
        private bool mouseDown = false;
        /// <summary>
        /// Last pointer position relative to the ContentControl; each pan step moves by the offset
        /// from it and then replaces it.
        /// </summary>
        private Point mouseXY;

        /// <summary>
        /// Filled from the JSON in cImageShow.cPackageData.other by the second constructor; the
        /// first constructor leaves the default instance.
        /// </summary>
        CPackageDetail _cPackageDetail = new CPackageDetail();
        /// <summary>
        /// Bound as DataContext; ShowImage writes the joined code string into its Code property.
        /// </summary>
        MultiImagePreviewWindowModel m_cModel = new MultiImagePreviewWindowModel();

        /// <summary>
        /// Code results per image, matched by position with m_strImagePath. The first constructor
        /// leaves this empty, so when codes are to be shown every image is labelled NoRead.
        /// </summary>
        List<CodeResultsList> _lstCodeResult = new List<CodeResultsList>();

        /// <summary>
        /// Supplies the package data and the bShowCode, bShowWeight and bShowVolume flags read by
        /// ShowImage and DrawPackageInfo.
        /// </summary>
        CImageShow _cImageShow = new CImageShow();

        /// <summary>
        /// Preview without package data: no code results are loaded and _cImageShow keeps its
        /// default instance, so overlays depend only on that instance's flags.
        /// </summary>
        public MultiImagePreviewWindow(string[] imgSource, string cameraName)
        {
            InitializeComponent();
            DataContext = m_cModel;

            Init(imgSource, cameraName);
        }

        /// <summary>
        /// Preview with package data: code results come from the package's JSON, and cImageShow's
        /// flags decide which overlays are drawn.
        /// </summary>
        public MultiImagePreviewWindow(string[] imgSource, CImageShow cImageShow)
        {
            InitializeComponent();
            DataContext = m_cModel;

            // A JSON null at any level replaces the non-null field defaults, hence the checks
            // below. This call is outside any try block, so a deserialization exception reaches
            // the caller.
            _cPackageDetail = JsonConvert.DeserializeObject<CPackageDetail>(cImageShow.cPackageData.other);
            if (_cPackageDetail != null && 
                _cPackageDetail.PackageInfo != null && 
                _cPackageDetail.PackageInfo.CodeInfo != null && 
                _cPackageDetail.PackageInfo.CodeInfo.CodeResults != null)
            {
                // Copied in order, so result i belongs to imgSource[i] before Init drops unusable
                // paths.
                for(int i = 0; i < _cPackageDetail.PackageInfo.CodeInfo.CodeResults.Count; i++)
                {
                    _lstCodeResult.Add(_cPackageDetail.PackageInfo.CodeInfo.CodeResults[i]);
                }
            }

            // Must be set before Init, because Init calls ShowImage, which reads the flags and
            // package data from this field.
            _cImageShow = cImageShow;

            Init(imgSource, "");
        }

        /// <summary>
        /// Keeps each path that is non-empty, exists on disk and is not already listed; for a
        /// skipped path it removes the code result at the current kept count so both lists stay
        /// matched. Example: sources [a, missing, b] with results [r0, r1, r2]: a is kept, missing
        /// removes r1, b is kept, giving [a, b] and [r0, r2].
        /// </summary>
        private void Init(string[] imgSource, string cameraName)
        {
            try
            {
                for (int i = 0; i < imgSource.Length; i++)
                {
                    if (!string.IsNullOrEmpty(imgSource[i]) && File.Exists(imgSource[i]) &&
                        -1 == m_strImagePath.IndexOf(imgSource[i]))
                    {
                        m_strImagePath.Add(imgSource[i]);
                    }
                    else if (_lstCodeResult.Count > m_strImagePath.Count)
                    {
                        // The code results of a skipped image go too, so each image keeps its own.
                        _lstCodeResult.RemoveAt(m_strImagePath.Count);
                    }
                }

                // With no path kept, ShowImage only hides both paging buttons.
                m_nImageIndex = 0;
                ShowImage(m_strImagePath, m_nImageIndex);
            }
            catch (Exception ex)
            {                
                // A null imgSource also lands here; the window still opens, without an image.
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        #region 标题栏设置
        //鼠标按下
        private void Page_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove needs the left button down; otherwise its exception is caught and
                // logged below.
                if (e.ClickCount == 1)
                {
                    DragMove();
                }
                // The first click of a double click has already run the single-click branch; the
                // second toggles maximized and normal.
                if (e.ClickCount == 2)
                {
                    if (WindowState.Maximized == this.WindowState)
                    {
                        this.WindowState = WindowState.Normal;
                    }
                    else
                    {
                        this.WindowState = WindowState.Maximized;
                    }
                }
            }
            catch (Exception ex)
            {                
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        //鼠标进入
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            //BorderTitleRight边框区域颜色变化
            Border border = (Border)sender;

            // Hover highlight parsed from a hex ARGB string on each enter; MouseLeave sets it back
            // to transparent.
            border.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFrom("#99454546");
        }

        //鼠标离开
        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            Border border = (Border)sender;

            border.Background = System.Windows.Media.Brushes.Transparent;
        }

        private void closeBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void minisizeBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Same toggle as a title-area double click; Page_SizeChanged then swaps this button's
        /// icon.
        /// </summary>
        private void changeSizeBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (WindowState.Maximized == this.WindowState)
            {
                this.WindowState = WindowState.Normal;
            }
            else
            {
                this.WindowState = WindowState.Maximized;
            }
        }

        /// <summary>
        /// Keeps the chrome in step with the state: maximized clears MinHeight, adds an 8-unit
        /// border and shows the restore icon; otherwise the maximize icon returns and the border
        /// goes to 0.
        /// </summary>
        private void Page_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                if (this.WindowState == WindowState.Maximized)
                {
                    this.MinHeight = 0;
                    this.BorderThickness = new System.Windows.Thickness(8);
                    changeSizeBtn.Source = new BitmapImage(new Uri(@"pack://application:,,,../../Resources/Img/ic_nav_reduce_normal.png"));
                }
                else
                {
                    changeSizeBtn.Source = new BitmapImage(new Uri(@"pack://application:,,,../../Resources/Img/ic_maximize_normal.png"));
                    this.BorderThickness = new Thickness(0);
                }
            }
            catch (Exception ex)
            {                
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }
        #endregion

        #region 图片缩放平移

        /// <summary>
        /// Example: mouseXY (100, 50) and pointer now at (110, 45) give move.X += 10 and move.Y -=
        /// 5; mouseXY then becomes (110, 45), so the next event applies only the new movement.
        /// </summary>
        private void Domousemove(ContentControl img, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            // Pan and zoom share this one group, so their offsets combine.
            TransformGroup Group = imgDst.FindResource("TransFormGrop") as TransformGroup;
            if (Group == null)
            {
                return;
            }
            
            // If child 1 is not a translation, the pan is skipped.
            TranslateTransform move = Group.Children[1] as TranslateTransform;
            if (move == null)
            {
                return;
            }
            
            Point point = e.GetPosition(img);
            move.X -= mouseXY.X - point.X;
            move.Y -= mouseXY.Y - point.Y;
            this.mouseXY = point;
        }

        /// <summary>
        /// Zooms about the pointer so the image point under it stays put. The inverse of the
        /// current group maps point to image space p before the scale changes; afterwards translate
        /// is set to point - p * scale, which works because the group applies child 0 (scale)
        /// before child 1 (translate). Example: point (200, 100), scale 1, no offset gives p (200,
        /// 100); delta 0.12 makes scale 1.12 and translate (-24, -12), and 200 * 1.12 - 24 = 200.
        /// </summary>
        private void DowheelZoom(TransformGroup group, Point point, double delta)
        {
            if (group == null)
            {
                return;
            }
            //delta = 正表示放大 负值表示缩小
            Point p = group.Inverse.Transform(point);
            
            ScaleTransform scale = group.Children[0] as ScaleTransform;
            if (scale == null)
            {
                return;
            }
            //最小缩放到[0.1倍]
            if (scale.ScaleX + delta < min)
                return;
            //最大缩放到[6倍]
            if (scale.ScaleX + delta > max)
                return;
            // Reaching here means the new scale is within [min, max]; X and Y get the same delta.
            scale.ScaleX += delta;
            scale.ScaleY += delta;
            
            TranslateTransform translate = group.Children[1] as TranslateTransform;
            if (translate == null)
            {
                return;
            }
            
            translate.X = -1 * (p.X * scale.ScaleX - point.X);
            translate.Y = -1 * (p.Y * scale.ScaleY - point.Y);
        }
        /// <summary>
        /// Capturing keeps moves and the release reaching this control when the pointer leaves it
        /// mid-drag; the press point becomes the pan anchor.
        /// </summary>
        private void ContentControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ContentControl content = (sender as ContentControl);

            if (content == null)
                return;

            content.CaptureMouse();
            this.mouseDown = true;
            this.mouseXY = e.GetPosition(content);
        }

        private void ContentControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ContentControl content = (sender as ContentControl);

            if (content == null)
                return;

            content.ReleaseMouseCapture();
            this.mouseDown = false;
        }

        /// <summary>
        /// Domousemove also checks the left button, so a move after a missed button-up does not
        /// pan.
        /// </summary>
        private void ContentControl_MouseMove(object sender, MouseEventArgs e)
        {
            ContentControl content = (sender as ContentControl);

            if (content == null)
                return;

            if (this.mouseDown)
            {
                Domousemove(content, e);
            }
        }

        private void ContentControl_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            ContentControl content = (sender as ContentControl);

            if (content == null)
                return;
            
            Point point = e.GetPosition(content);
            
            TransformGroup Group = imgDst.FindResource("TransFormGrop") as TransformGroup;
            if (Group == null)
            {
                return;
            }
            // A standard wheel notch reports Delta 120, giving a 0.12 zoom step; scrolling down
            // gives a negative step.
            double d = e.Delta * 0.001;
            DowheelZoom(Group, point, d);
        }
        #endregion

        #region 图片显示
        /// <summary>
        /// The button is collapsed at index 0, and ShowImage bounds-checks the index anyway.
        /// </summary>
        private void PreviewImageButton_Click(object sender, RoutedEventArgs e)
        {
            m_nImageIndex--;
            ShowImage(this.m_strImagePath, m_nImageIndex);
        }

        private void NextImageButton_Click(object sender, RoutedEventArgs e)
        {
            m_nImageIndex++;
            ShowImage(this.m_strImagePath, m_nImageIndex);
        }

        /// <summary>
        /// Sets paging button visibility, loads the file, and when bShowCode is set replaces the
        /// bitmap with a rendered copy carrying the code text and boxes. It then shows the image
        /// with its path as caption. An exception is logged and leaves imgDst showing the previous
        /// image.
        /// </summary>
        private void ShowImage(List<string> filePathList, int index)
        {
            try
            {
                // Set before the range check, so an empty list hides both buttons: 0 > 0 and 0 >=
                // -1 both collapse them.
                PreviewImageButton.Visibility = index > 0 ? Visibility.Visible : Visibility.Collapsed;
                NextImageButton.Visibility = index >= filePathList.Count - 1 ? Visibility.Collapsed : Visibility.Visible;

                if(index < 0 || index >= filePathList.Count)
                {
                    return;
                }

                string strPath = filePathList[index];
                if (File.Exists(strPath))
                {
                    bool bShowWarn = false;
                    //当图片为千兆BIN文件时，显示转换后的图片
                    BitmapSource bitmapSource = new BitmapImage();
                    // bShowWarn is filled by DisplayImage and drives textBlockWarn below.
                    bitmapSource = DisplayImage.GetImageSource(strPath, ref bShowWarn);
                    if (_lstCodeResult.Count > index && _cImageShow.bShowCode && bitmapSource != null)
                    {
                        string strCode = string.Empty;
                        if (_lstCodeResult[index].CodeResult != null)
                        foreach(var item in _lstCodeResult[index].CodeResult)
                        {
                            strCode += string.Format("{0}+", item.CodeValue);
                        }
                        // Example: values "A1" and "B2" build "A1+B2+", trimmed to "A1+B2";
                        // TrimEnd would also strip a '+' ending the last value.
                        m_cModel.Code = strCode.TrimEnd(new char[] { '+' });

                        bitmapSource = MakePicture(bitmapSource, _lstCodeResult[index], m_cModel.Code);
                    }

                    // No entry at this index: the overlay says NoRead and has no boxes. An entry
                    // whose CodeResult is null takes the branch above instead and shows an empty
                    // code.
                    if(_lstCodeResult.Count <= index && _cImageShow.bShowCode && bitmapSource != null)
                    {
                        m_cModel.Code = "NoRead";
                        bitmapSource = MakePicture(bitmapSource, null, m_cModel.Code);
                    }

                    imgDst.Source = bitmapSource;
                    textBlockWarn.Visibility = bShowWarn ? Visibility.Visible : Visibility.Collapsed;
                    // A null source is still assigned, which clears the view, and is logged.
                    if (imgDst.Source == null)
                    {                        
                        SingleInstance<Logger>.GetInstance().log.WarnFormat("[path={0}] image source is null.", strPath);
                    }
                }
                else
                {
                    // The view is cleared for a missing file, but its path is still captioned
                    // below.
                    imgDst.Source = null;
                    SingleInstance<Logger>.GetInstance().log.WarnFormat("[path={0}] path is not exist.", strPath);
                }

                textBlockCamera.Text = strPath;
                textBlockCamera.ToolTip = strPath;
            }
            catch(Exception ex)
            {                
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Renders bgImage plus overlays into a new bitmap with the same pixel size and DPI. The
        /// image is drawn at its Width and Height in device-independent units, which at its own DPI
        /// cover exactly its pixels; code corners use the same units. Text is drawn first, so boxes
        /// lie over it.
        /// </summary>
        private BitmapSource MakePicture(BitmapSource bgImage, CodeResultsList codeResultsList, string code)
        {
            var rtb = new RenderTargetBitmap(bgImage.PixelWidth, bgImage.PixelHeight, bgImage.DpiX, bgImage.DpiY, PixelFormats.Default);
            var drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();
            drawingContext.DrawImage(bgImage, new Rect(0, 0, bgImage.Width, bgImage.Height));
            
            DrawPackageInfo((int)bgImage.Height, (int)bgImage.Width, drawingContext, code);
            
            // Each box is the closed outline through corners 1, 2, 3, 4 and back to 1 in a 6-unit
            // green pen; entries without a position are skipped.
            if (codeResultsList != null && codeResultsList.CodeResult != null && codeResultsList.CodeResult.Count > 0)
            {
                foreach (CodeResult codeResult in codeResultsList.CodeResult)
                {
                    if (codeResult != null && codeResult.CodePosition != null)
                    {
                        drawingContext.DrawLine(new Pen(Brushes.Green, 6), new Point(codeResult.CodePosition.X1, codeResult.CodePosition.Y1), new Point(codeResult.CodePosition.X2, codeResult.CodePosition.Y2));
                        drawingContext.DrawLine(new Pen(Brushes.Green, 6), new Point(codeResult.CodePosition.X2, codeResult.CodePosition.Y2), new Point(codeResult.CodePosition.X3, codeResult.CodePosition.Y3));
                        drawingContext.DrawLine(new Pen(Brushes.Green, 6), new Point(codeResult.CodePosition.X3, codeResult.CodePosition.Y3), new Point(codeResult.CodePosition.X4, codeResult.CodePosition.Y4));
                        drawingContext.DrawLine(new Pen(Brushes.Green, 6), new Point(codeResult.CodePosition.X4, codeResult.CodePosition.Y4), new Point(codeResult.CodePosition.X1, codeResult.CodePosition.Y1));
                    }
                }
            }

            // The context must be closed before Render, or the drawing is not committed.
            drawingContext.Close();
            rtb.Render(drawingVisual);

            return rtb;
        }

        /// <summary>
        /// Writes the code line, then weight and volume lines if flagged, downward from (50, 10),
        /// each line nImageHeight / 20 below the last. Example: height 1000 gives a 50-unit step;
        /// with a LineSpacing of 1.25 the font size is 40, a line about 50 units tall.
        /// </summary>
        private void DrawPackageInfo(int nImageHeight, int nImageWidth, DrawingContext drawingContext, string code)
        {
            Point point = new Point(50, 10);
            // Integer division happens first, so a height of 1010 also gives 50.
            double fontHeightScale = nImageHeight / 20;
            int nFontSize = (int)(fontHeightScale / this.FontFamily.LineSpacing);
            string strConvId = string.Format("{1}:{0}", code, (string)SingleInstance<LanguageResources>.GetInstance().GetResource("historyPageCode"));
            FormattedText convIdText = new FormattedText(
                strConvId,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                nFontSize,
                Brushes.Green);

            //放内容的区域表示从50开始放，到最右边50结束，所以宽度总共为 nImageWidth-50-50
            int nRealWidthForClacAvgWidth = nImageWidth - 100;
            //字符长度
            int nConvIdLen = strConvId.Length;
            //需要的行数
            int nConvIdLineCount = (int)(Math.Ceiling(convIdText.Width / (double)nImageWidth));
            //求每个字符的宽度
            int nConvIdAvgWidth = (int)(Math.Ceiling(convIdText.Width / (double)(nConvIdLen)));
            //求每行能放多少个字符
            int nConvIdCharsPerLine = (int)(Math.Floor((double)nRealWidthForClacAvgWidth / (double)nConvIdAvgWidth));

            // Wraps by character count: lines = text width over full image width, rounded up; each
            // line but the last takes nConvIdCharsPerLine characters, the last takes the rest
            // whatever its length. Example: 60 characters, 1500 wide, image 1000 wide: 2 lines, 25
            // units per character, floor(900 / 25) = 36 characters, then 24.
            int nCurrentCur = 0;
            for (int c = 0; c < nConvIdLineCount; c++)
            {
                string strlabel;
                if (c == nConvIdLineCount - 1)
                    strlabel = strConvId.Substring(nCurrentCur, (nConvIdLen - nCurrentCur));
                else
                    strlabel = strConvId.Substring(nCurrentCur, nConvIdCharsPerLine);
                FormattedText formattedText = new FormattedText(
                strlabel,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                nFontSize,
                Brushes.Green);

                drawingContext.DrawText(formattedText, point);
                nCurrentCur += nConvIdCharsPerLine;
                point.Y += nImageHeight / 20;
            }
            
            //显示重量
            if (_cImageShow.bShowWeight)
            {
                string weightUnit = SingleInstance<WindowsManger>.GetInstance().CommonConfig.WeightUnit;
                string weight = string.Format("{2}:{0}{1}", _cImageShow.cPackageData.weight, weightUnit,(string)SingleInstance<LanguageResources>.GetInstance().GetResource("historyPageWeight"));
                FormattedText weightText = new FormattedText(
                weight,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                nFontSize,
                Brushes.Green);

                drawingContext.DrawText(weightText, point);
                point.Y += nImageHeight / 20;
            }

            //显示体积
            if (_cImageShow.bShowVolume)
            {
                string volUnit = SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolUnit;
                // Unit "mm" gives mm³, any other gives cm³; length, width and height follow in
                // parentheses.
                string vol = string.Format("{5}:{0}{1}({2} * {3} * {4})", _cImageShow.cPackageData.volume, volUnit == "mm" ? "mm³" : "cm³", _cImageShow.cPackageData.length, _cImageShow.cPackageData.width, _cImageShow.cPackageData.height, (string)SingleInstance<LanguageResources>.GetInstance().GetResource("historyPageVolume"));
                FormattedText volText = new FormattedText(
                vol,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                nFontSize,
                Brushes.Green);

                //字符长度
                int nVolLen = vol.Length;
                //需要的行数
                int nVolLineCount = (int)(Math.Ceiling(volText.Width / (double)nImageWidth));
                //求每个字符的宽度
                int nVolAvgWidth = (int)(Math.Ceiling(volText.Width / (double)(nVolLen)));
                //求每行能放多少个字符
                int nVolCharsPerLine = (int)(Math.Floor((double)nRealWidthForClacAvgWidth / (double)nVolAvgWidth));

                // Wrapped as the code line, with the same usable width.
                int nVolCurrentCur = 0;
                for (int c = 0; c < nVolLineCount; c++)
                {
                    string strlabel;
                    if (c == nVolLineCount - 1)
                        strlabel = vol.Substring(nVolCurrentCur, (nVolLen - nVolCurrentCur));
                    else
                        strlabel = vol.Substring(nVolCurrentCur, nVolCharsPerLine);
                    FormattedText formattedText = new FormattedText(
                    strlabel,
                    System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight,
                    new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                    nFontSize,
                    Brushes.Green);

                    drawingContext.DrawText(formattedText, point);
                    nVolCurrentCur += nVolCharsPerLine;
                    point.Y += nImageHeight / 20;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Shape of the JSON in the package's other field; only PackageInfo.CodeInfo.CodeResults is
    /// read.
    /// </summary>
    public class CPackageDetail
    {
        public CPackageInfo PackageInfo = new CPackageInfo();
    }
    public class CPackageInfo
    {
        public CodeResultsStruct CodeInfo = new CodeResultsStruct();
    }

    /// <summary>
    /// The window's DataContext; each setter stores the value and raises a change notification with
    /// the property name. The Visibility flags start Collapsed, and this window's code writes only
    /// Code.
    /// </summary>
    public class MultiImagePreviewWindowModel : ModelBase
    {
        /// <summary>
        /// Weight
        /// </summary>
        private System.Windows.Visibility _showWeight = System.Windows.Visibility.Collapsed;
        /// <summary>
        /// ShowWeight获取或设置ShowWeight
        /// </summary>
        public System.Windows.Visibility ShowWeight
        {
            get { return _showWeight; }
            set { _showWeight = value; RaisePropertyChanged("ShowWeight"); }
        }

        /// <summary>
        /// Volume
        /// </summary>
        private System.Windows.Visibility _showVolume = System.Windows.Visibility.Collapsed;
        /// <summary>
        /// ShowVolume获取或设置ShowVolume
        /// </summary>
        public System.Windows.Visibility ShowVolume
        {
            get { return _showVolume; }
            set { _showVolume = value; RaisePropertyChanged("ShowVolume"); }
        }
        /// <summary>
        /// Code
        /// </summary>
        private System.Windows.Visibility _showCode = System.Windows.Visibility.Collapsed;
        /// <summary>
        /// ShowCode获取或设置ShowCode
        /// </summary>
        public System.Windows.Visibility ShowCode
        {
            get { return _showCode; }
            set { _showCode = value; RaisePropertyChanged("ShowCode"); }
        }
        /// <summary>
        /// Code
        /// </summary>
        private string _code;
        /// <summary>
        /// Code获取或设置Code
        /// </summary>
        public string Code
        {
            get { return _code; }
            set { _code = value; RaisePropertyChanged("Code"); }
        }

        /// <summary>
        /// Weight
        /// </summary>
        private string _weight;
        /// <summary>
        /// Weight获取或设置Weight
        /// </summary>
        public string Weight
        {
            get { return _weight; }
            set { _weight = value; RaisePropertyChanged("Weight"); }

        }
        /// <summary>
        /// Volume
        /// </summary>
        private string _volume;
        /// <summary>
        /// Volume获取或设置Volume
        /// </summary>
        public string Volume
        {
            get { return _volume; }
            set { _volume = value; RaisePropertyChanged("Volume"); }
        }

        /// <summary>
        /// Length
        /// </summary>
        private string _length;
        /// <summary>
        /// Length获取或设置Length
        /// </summary>
        public string Length
        {
            get { return _length; }
            set { _length = value; RaisePropertyChanged("Length"); }
        }

        /// <summary>
        /// Width
        /// </summary>
        private string _width;
        /// <summary>
        /// Width获取或设置Width
        /// </summary>
        public string Width
        {
            get { return _width; }
            set { _width = value; RaisePropertyChanged("Width"); }
        }
        /// <summary>
        /// Height
        /// </summary>
        private string _height;
        /// <summary>
        /// Height获取或设置Height
        /// </summary>
        public string Height
        {
            get { return _height; }
            set { _height = value; RaisePropertyChanged("Height"); }
        }
    }
}
