/*
 * Drives a WPF page that shows package fusion results (codes, weight, volume, status) and manages
 * the preview slots that external rendering draws into. Results arrive through the interface
 * methods, either as JSON strings that are deserialized and passed to the view model, or as a
 * ready FusionResult. The view model reports code changes back through UpdateCodeInfo, which
 * stores the codes under _objectCode and reformats the supplement text box. SetWndHandle lays out
 * the preview slots, stores the raw and cut slot handles in _handleSrc and _handleCut, and starts
 * SetImageHandle, which posts them after a delay. Most UI changes are queued with
 * Dispatcher.BeginInvoke so callers can run on any thread.
 */
using CodeMasterCli.ComponentUtils;
using CodeMasterCli.Model.ComponentMsg;
using CodeMasterCli.Model.ImageDisplay;
using CodeMasterCli.Model.JsonDataStruct;
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Model.WindowsModule;
using CodeMasterCli.Pages.MainPage;
using CodeMasterCli.UserControls;
using CodeMasterCli.Utils;
using CodeMasterCli.ViewModel;
using CodeMasterCli.Windows;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CodeMasterCli.Pages
{
    /// <summary>
    /// DWSMainPage.xaml 的交互逻辑
    /// </summary>
    public partial class DWSMainPage : Page, MainPageInterface
    {
        /// <summary>
        /// Latest code list from the view model. It is replaced whole in UpdateCodeInfo and copied
        /// in textBoxSuppleCode_SizeChanged, both under _objectCode.
        /// </summary>
        private List<string> _fusionCodeList = new List<String>();

        /// <summary>
        /// Static, so every instance of this page shares the same lock.
        /// </summary>
        private static Object _objectCode = new object();

        /// <summary>
        /// 最大字符长度
        /// </summary>
        private const int _maxLen = 170;

        /// <summary>
        /// 补码替换字符长度
        /// </summary>
        private const int _subLen = 7;

        /// <summary>
        /// 文本处理工具类
        /// </summary>
        private TextBoxUtils _textBoxUtils = new TextBoxUtils();

        /// <summary>
        /// Assigned in the constructor, which creates a view model when none is passed. It stays
        /// null only if the constructor throws before that assignment.
        /// </summary>
        MainPageViewModel _viewModel = null;
        private int _previewHandle = 0;
        /// <summary>
        /// When true, the preview has an extra cut-image slot at index 1, which moves the camera
        /// slot from index 1 to index 2.
        /// </summary>
        private bool _bShowCutImage = false;
        private bool _showWeight = false;
        private bool _showVolume = false;
        private bool _showCodeRate = false;
        private System.Drawing.Image _imgDefault = null;
        
        /// <summary>
        /// Raw and cut preview slot handles. SetWndHandle writes them on the dispatcher, and the
        /// background task in SetImageHandle reads them.
        /// </summary>
        private int _handleSrc = 0;
        private int _handleCut = 0;
        /// <summary>
        /// Steps run in order: controls are created before gatewayStatus.Handle is read, and the
        /// three display flags are set before UpdateMainPageDisplay reads them. Any exception is
        /// logged, and the page is left set up only as far as it got.
        /// </summary>
        public DWSMainPage(MainPageViewModel viewModel, bool showWeight, bool showVolume, bool showCodeRate)
        {
            try
            {
                InitializeComponent();
                _showWeight = showWeight;
                _showVolume = showVolume;
                _showCodeRate = showCodeRate;
                _previewHandle = gatewayStatus.Handle.ToInt32();
                if (viewModel == null)
                {
                    viewModel = new MainPageViewModel();
                }
                // Assigned, not added, so this page replaces any earlier code-update callback on a
                // reused view model.
                viewModel.UpdateCodeEvent = new CommonDelegateUtils.UpdateInfoEventHandler(UpdateCodeInfo);
                _viewModel = viewModel;
                this.DataContext = viewModel;

                // Sets the chart's x-axis size, starts efficiency calculation with
                // UpdateEfficiency as the callback, and replays stored points.
                InitEfficiency();

                // With no codes counted, textCodeSize keeps the text it was given at load time.
                if (viewModel.MainModel.CodeSizeNum > 0)
                {
                    textCodeSize.Text = viewModel.MainModel.CodeSize;
                }
                UpdateMainPageDisplay();

                //给窗口管理类添加本页面类的对象
                SingleInstance<WindowsManger>.GetInstance().SetCurrentMainPage(this);

                //预览视图无数据时的图像初始化
                string strFileName = SingleInstance<LanguageResources>.GetInstance().GetResourceStr("mainPageNoVideo");
                // The file name comes from the language resources, so the placeholder image can
                // differ per language.
                string strFilePath = AppDomain.CurrentDomain.BaseDirectory + "Resources/Img/" + strFileName;
                _imgDefault = DisplayImage.GetImageFromFile(strFilePath);

                // Whenever the preview control changes, the slot handles are read again.
                cameraPreviewControl.PreviewUpdateEvent += PreviewUpdate;

                this.SizeChanged += DWSMainPage_SizeChanged;
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
            }
        }

        /// <summary>
        /// 预览改变更新
        /// </summary>
        /// <param name="lstHandles"></param>
        private void PreviewUpdate(List<int> lstHandles)
        {
            // The handle list passed in is not used; SetWndHandle reads the handles from the
            // control again.
            SetWndHandle();
        }

        private void DWSMainPage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// 提交手动补录的条码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBoxSuppleCode_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Only the Return key submits. Empty text is ignored, so an empty code is never
                // queued.
                if (e.Key == Key.Return)
                {
                    if (textBoxSuppleCode.Text == "")
                    {
                        return;
                    }
                    string strCode = textBoxSuppleCode.Text;
                    // AddCodeInfo runs on a new thread with the code string as its object
                    // argument, so the UI thread is not blocked. The text was read before
                    // ResetSupplyCode clears the box, so clearing it does not affect the queued
                    // value.
                    Thread thread = new Thread(new ParameterizedThreadStart(_viewModel.AddCodeInfo));
                    thread.Start(strCode);

                    ResetSupplyCode();
                }
            }
            catch (Exception exp)
            {
                SingleInstance<Logger>.GetInstance().log.Error(exp);
            }
        }

        private void OriginalImgHandle_MouseButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        private void ClearPackList_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Asks for confirmation. DialogResult is nullable; the list is cleared only when
                // it is true, so closing the dialog without a choice keeps the list.
                string strMessage = (string)SingleInstance<LanguageResources>.GetInstance().GetResource("EnsureClearPackList");
                MessageWindow win = new MessageWindow(strMessage, true);
                DialogHelper.ShowDialog(win);
                var dialogResult = win.DialogResult;
                if (dialogResult != null && (bool)dialogResult)
                {
                    ClearPackList();
                }
            }
            catch (Exception exp)
            {
                SingleInstance<Logger>.GetInstance().log.Error(exp);
            }
        }

        /// <summary>
        /// 单击全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBoxSuppleCode_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The first click selects all the text and marks the event handled, which stops
                // the caret from being placed. Once everything is selected, clicks pass through as
                // normal. With empty text, the empty selection equals the text, so clicks always
                // pass through.
                if (!textBoxSuppleCode.SelectedText.Equals(textBoxSuppleCode.Text))
                {
                    textBoxSuppleCode.SelectAll();
                    e.Handled = true;
                }
            }
            catch (Exception exp)
            {
                SingleInstance<Logger>.GetInstance().log.Error(exp);
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The preview slots are laid out again once the page is loaded, and only then does
                // resizing the gateway grid start re-registering the preview handle.
                SetWndHandle();
                gridGateway.SizeChanged += GridGateway_SizeChanged;
            }
            catch (Exception exp)
            {
                SingleInstance<Logger>.GetInstance().log.Error(exp);
            }
        }

        private void Enlarge_Click(object sender, System.EventArgs e)
        {
        }

        private void imgSrc_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// 处理第一个文本框条码变化更新第二个文本框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        bool _flagSupple = false;
        /// <summary>
        /// Rebuilds the box text from the codes unless the user has typed (_flagSupple), so a
        /// resize never overwrites manual input. The list is copied under the lock and formatted
        /// outside it, so the lock is held only briefly. UpdateCodeInfo also calls this directly
        /// with null arguments, which are not read.
        /// </summary>
        private void textBoxSuppleCode_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!_flagSupple)
            {
                List<string> listTmp = new List<string>();
                lock (_objectCode)
                {
                    listTmp.AddRange(_fusionCodeList);
                }
                //去除括号内的值
                _textBoxUtils.FormatTextTrimmed(listTmp, textBoxSuppleCode);
            }
        }

        private void textBoxSuppleCode_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any typed input marks the box as edited by the user. UpdateCodeInfo clears the mark
            // when new codes arrive.
            _flagSupple = true;
        }

        private void GridGateway_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Registers the gateway preview handle with the window manager again after every
            // resize of the gateway grid.
            SingleInstance<WindowsManger>.GetInstance().SetPreviewHandle(_previewHandle);
        }

        #region MainPageInterface Event

        /// <summary>
        /// Starts a new package: clears the supplement box, sets every measured value to "0" and
        /// the weight and volume colors to white, all on the dispatcher.
        /// </summary>
        public void SetStartFusion(string strBody)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    ResetSupplyCode();
                    _viewModel.MainModel.WeightInfo = "0";
                    _viewModel.MainModel.Length = "0";
                    _viewModel.MainModel.Width = "0";
                    _viewModel.MainModel.Height = "0";
                    _viewModel.MainModel.VolumeInfo = "0";
                    _viewModel.MainModel.RealtimeCodeSize = "0";
                    _viewModel.MainModel.WeightColor = Brushes.White;
                    _viewModel.MainModel.VolumeColor = Brushes.White;
                }
                catch (Exception exp)
                {
                    SingleInstance<Logger>.GetInstance().log.Error(exp);
                }
            }));
        }
        public void SetStopFusion(string strBody)
        {

        }
        public void SetStatus(string strBody)
        {
            try
            {
                // Runs on the caller's thread. Malformed JSON throws inside the try and is only
                // logged, so the view model is not called.
                FusionMessage messageModel = JsonConvert.DeserializeObject<FusionMessage>(strBody);
                _viewModel.DisplayMessageInfo(messageModel);
            }
            catch (Exception exp)
            {
                SingleInstance<Logger>.GetInstance().log.Error(exp);
            }
        }
        public void SetCodeInfo(string strBody)
        {
            try
            {
                // If the JSON has no CodeInfo, the call on it throws a NullReferenceException,
                // which is caught and logged.
                FusionResult result = JsonConvert.DeserializeObject<FusionResult>(strBody);
                _viewModel.DisplayCodeInfo(result.CodeInfo.GetAllCodeList(), false);
            }
            catch (Exception exp)
            {
                SingleInstance<Logger>.GetInstance().log.Error(exp);
            }
        }
        public void SetVolumeInfo(string strBody)
        {
            try
            {
                FusionResult result = JsonConvert.DeserializeObject<FusionResult>(strBody);
                _viewModel.DisplayVolumeInfo(result.VolumeInfo);
            }
            catch (Exception exp)
            {
                SingleInstance<Logger>.GetInstance().log.Error(exp);
            }
        }
        public void SetResultInfo(FusionResult fusionResult)
        {
            try
            {
                // Builds a caption from the camera name and serial. For example, name "CamA" with
                // serial "123" gives "CamA(123)", a serial alone gives "(123)", and neither gives
                // an empty caption.
                _viewModel.SetResultInfo(fusionResult);
                string cameraInfo = "";
                if (!string.IsNullOrEmpty(fusionResult.FusionResultImage.CameraName))
                {
                    cameraInfo = fusionResult.FusionResultImage.CameraName;
                }
                if (!string.IsNullOrEmpty(fusionResult.FusionResultImage.SerialNumber))
                {
                    cameraInfo = cameraInfo + string.Format("({0})", fusionResult.FusionResultImage.SerialNumber);
                }
                SetCameraName(cameraInfo);

                // Shows the chart and picks the status icon on the dispatcher. DataState 1 gives
                // the normal package image; any other value gives the warning image.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        gridChart.Visibility = Visibility.Visible;
                    }
                    catch (Exception exp)
                    {
                        SingleInstance<Logger>.GetInstance().log.ErrorFormat("Show Chart:{0}", exp.Message);
                    }
                    //处理状态图标
                    picStatus.Source =fusionResult.DataState == 1 ? new BitmapImage(new Uri(strNormalPackageImage)) : new BitmapImage(new Uri(strWarnPackageImage)); ;
                }));
            }
            catch (Exception exp)
            {
                SingleInstance<Logger>.GetInstance().log.Error(exp);
            }
        }

        /// <summary>
        /// Pack URIs to icons in the application's Resources/Img folder. Some file names contain a
        /// space, which is kept as written.
        /// </summary>
        private string haveCode = "pack://application:,,,../Resources/Img/" + "icon_barcode_normal.png";
        private string haveNoCode = "pack://application:,,,../Resources/Img/" + "icon_barcode_disable.png";
        private string havePackage = "pack://application:,,,../Resources/Img/" + "icon_package_normal.png";
        private string haveNoPackage = "pack://application:,,,../Resources/Img/" + "icon_package_disable.png";
        private string strNormalPackageImage = "pack://application:,,,../Resources/Img/" + "pic_normal package.png";
        private string strWarnPackageImage = "pack://application:,,,../Resources/Img/" + "pic_warn package.png";
        private string strbgcodeImage = "pack://application:,,,../Resources/Img/" + "bg_code.png";

        /// <summary>
        /// Applies the display flags: list columns, chart and panel visibility, the cut-image slot
        /// (which lays out the preview slots again), and the weight and volume panel sizes.
        /// </summary>
        public void UpdateMainPageDisplay()
        {
            _viewModel.SetGridViewColums(listBoxHistoryPackage.View as GridView, _showWeight, _showVolume);
            _viewModel.UpdateVisible(gridChart, _showWeight, _showVolume, 0, _showCodeRate);

            SetCutImageDisplay(_viewModel.CommonConfig.ShowCutImage);
            ChangeWeightAndVolumeStyle();
        }
        public void UpdateHistoryImage(string strBody)
        {
        }
        /// <summary>
        /// Clears the package history and the efficiency chart, hides the chart, and shows "-" as
        /// the code count.
        /// </summary>
        public void ClearPackList()
        {
            _viewModel.ClearPackList();
            lineChart.Clear();
            gridChart.Visibility = Visibility.Collapsed;
            textCodeSize.Text = "-";
        }
        /// <summary>
        /// Lays out the preview slots and passes their handles on. The camera list is read on the
        /// calling thread; the layout runs on the dispatcher.
        /// </summary>
        public void SetWndHandle()
        {
            try
            {
                Dictionary<int, bool> captureStatus = new Dictionary<int, bool>(_viewModel.CameraCaptureStatus);
                var cameraList = SingleInstance<WindowsManger>.GetInstance().GetCameraList(1);
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Slot count is the cameras plus one raw-image slot, plus one more for the cut
                    // image. For example, one camera with the cut image shown gives 3 slots: 0
                    // raw, 1 cut, 2 camera. Without the cut image it gives 2 slots: 0 raw, 1
                    // camera.
                    int nCount = cameraList.Count + 1;
                    nCount += _bShowCutImage ? 1 : 0;
                    cameraPreviewControl.ResetCameraNumber(nCount);

                    List<int> lstHandles = cameraPreviewControl.GetHandles();
                    int cameraHandle = 0;
                    // Handles are read only when the preview control returns every slot used below.
                    // Otherwise _handleSrc and _handleCut keep their previous values and cameraHandle
                    // stays 0.
                    if (lstHandles != null && lstHandles.Count > (_bShowCutImage ? 2 : 1))
                    {
                        _handleSrc = lstHandles[0];
                        _handleCut = _bShowCutImage ? lstHandles[1] : 0;
                        // cameraHandle is the camera view slot: index 2 when the cut image takes
                        // index 1, otherwise index 1.
                        cameraHandle = _bShowCutImage ? lstHandles[2] : lstHandles[1];

                        // startIndex is positive only when the cut slot exists. The cut slot's
                        // name is cleared only when that holds and the slot count has just
                        // changed.
                        var startIndex = _bShowCutImage ? 1 : -1;
                        if (cameraPreviewControl.CameraCountChanged && startIndex > 0)
                        {
                            cameraPreviewControl.SetCameraName(startIndex, "");
                        }
                    }
                    //为图像显示设置句柄
                    SetImageHandle();
                    CameraHandleList cameraHandleList = new CameraHandleList();
                    cameraHandleList.cameraType = 1;
                    int index = 0;
                    // The loop ends with break, so at most the first camera is registered. It is
                    // bound to the single camera slot and named "name(serial)" there with its
                    // size. With no cameras, an empty handle list is still sent.
                    for (; index < cameraList.Count; index++)
                    {
                        var item = new Model.CameraConfig.CameraHandle(cameraList[index].cameraSerial, cameraHandle, 1);
                        cameraHandleList.CameraList.Add(item);
                        int listBoxIndex = _bShowCutImage ? 2 : 1;
                        string strName = string.Format("{0}({1})", cameraList[index].cameraName, cameraList[index].cameraSerial);
                        cameraPreviewControl.SetCameraName(listBoxIndex, strName);
                        cameraPreviewControl.SetCameraSize(listBoxIndex, cameraList[index].cameraWidth, cameraList[index].cameraHeight);
                        break;
                    }

                    ComponentCoreUtils cu = new ComponentCoreUtils();
                    // Sends the camera handle list with the code 20005, passed as given.
                    cu.SetRenderHandle(cameraHandleList, 20005);
                }));
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
            }
        }

        /// <summary>
        /// 重置视图名称
        /// </summary>
        private void ResetAllCameraDefault(int index)
        {
            // Clears the names of every slot at or after index. For example, index 1 with 3 slots
            // clears slots 1 and 2; an index past the last slot clears nothing.
            try
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        for (int i = 0; i < cameraPreviewControl.GetHandles().Count; i++)
                        {
                            if (index <= i)
                            {
                                ResetCameraName(i, "");
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        SingleInstance<Logger>.GetInstance().log.ErrorFormat("ResetAllCameraDefault:{0}", exp.Message);
                    }
                }));
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
            }
        }

        /// <summary>
        /// 重置相机名称
        /// </summary>
        /// <param name="index"></param>
        /// <param name="cameraName"></param>
        private void ResetCameraName(int index, string cameraName)
        {
            cameraPreviewControl.SetCameraName(index, cameraName);
        }

        /// <summary>
        /// Handle of gatewayStatus, captured in the constructor.
        /// </summary>
        public int GetPreviewHandle()
        {
            return _previewHandle;
        }
        public void SupplyCode()
        {
            try
            {
                // Prepares for a manual code on the dispatcher: empties the box, gives it both
                // logical and keyboard focus, and draws a red border. ResetSupplyCode later
                // restores the grey border.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        textBoxSuppleCode.Text = "";
                        textBoxSuppleCode.Focus();
                        Keyboard.Focus(textBoxSuppleCode);
                        borderSuppleCode.BorderBrush = (SolidColorBrush)(new BrushConverter().ConvertFrom("#FFE10000"));
                    }
                    catch (Exception exp)
                    {
                        SingleInstance<Logger>.GetInstance().log.ErrorFormat("SupplyCode:{0}", exp.Message);
                    }
                }));
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
            }
        }

        /// <summary>
        /// 更新摄像头偏移量
        /// </summary>
        public void UpdateCameraOffsetList()
        {
        }

        /// <summary>
        /// 更新相机的宽和高
        /// </summary>
        /// <param name="strCameraInfo"></param>
        public void UpdateCameraWidthHeight(string strCameraInfo)
        {
        }

        public void UpdateGatewayVisible(bool flag)
        {
            // Starts picRefrush, which re-registers the preview handle after 200 ms. The
            // visibility changes below run on the calling thread, so this method must be called on
            // the UI thread.
            System.Threading.Thread t = new Thread(picRefrush);
            t.Start();
            gridGateway.Visibility = flag ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            gridNoGateway.Visibility = flag ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
        }
        #endregion
        /// <summary>
        /// 为图像显示设置句柄
        /// </summary>
        public void SetImageHandle()
        {
            // The background task reads the two handle fields when it runs, not when it is queued,
            // so it uses whatever SetWndHandle last stored.
            Task.Run(() =>
            {
                SetImageRender(_handleSrc, _handleCut);
            });
        }

        /// <summary>
        /// 切换语言
        /// </summary>
        public void SwitchLanguage()
        {
            // Rebuilds the column headers in the new language and reloads the preview control's
            // default images.
            _viewModel.RefreshColHeader(listBoxHistoryPackage.View as GridView, _showWeight, _showVolume);
            cameraPreviewControl.UpdateDefImg();
        }

        #region 私有方法
        /// <summary>
        /// 设置切边图像界面显示
        /// </summary>
        private void SetCutImageDisplay(bool bDisplay)
        {
            try
            {
                // The flag is set before SetWndHandle so the new slot layout uses it.
                _bShowCutImage = bDisplay;

                SetWndHandle();
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// 切换重量和体积界面的样式
        /// </summary>
        private void ChangeWeightAndVolumeStyle()
        {
            try
            {
                // Units are copied from the shared configuration first. When both panels are
                // visible, sizes stay unchanged; when only weight or only volume is visible, that
                // panel's height is set to 180.
                _viewModel.MainModel.WeightUnit = SingleInstance<WindowsManger>.GetInstance().CommonConfig.WeightUnit;
                _viewModel.MainModel.VolUnit = SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolUnit;
                if (_viewModel.MainModel.WeightVisible != Visibility.Visible || _viewModel.MainModel.VolumeVisible != Visibility.Visible)
                {
                    if (_viewModel.MainModel.WeightVisible == Visibility.Visible)
                    {
                        gridWeight.Height = 180;
                    }
                    else if (_viewModel.MainModel.VolumeVisible == Visibility.Visible)
                    {
                        gridVolume.Height = 180;
                    }
                    else
                    {
                        // When neither value is shown, the whole panel is hidden, and the return
                        // skips the unit conversion below.
                        gridWeightAndVolume.Visibility = Visibility.Collapsed;
                        return;
                    }
                }
                _viewModel.UpdatePackValueByUnit();
            }
            catch (Exception exp)
            {
                SingleInstance<Logger>.GetInstance().log.Error(exp);
            }
        }

        /// <summary>
        /// Callback from the view model through UpdateCodeEvent. It touches controls directly, so
        /// it must run on the UI thread. It clears the typed-input mark and replaces the stored
        /// code list under the lock.
        /// </summary>
        void UpdateCodeInfo(List<string> codeList, MainPageModel model)
        {
            try
            {
                textCodeSize.Text = model.CodeSize;
                _flagSupple = false;
                lock (_objectCode)
                {
                    _fusionCodeList.Clear();
                    _fusionCodeList.AddRange(codeList);
                }
                //去除括号内的值
                if (codeList.Count > 0)
                {
                    // _flagSupple was just cleared, so the reformat always runs here. An empty
                    // list shows "NoRead" instead.
                    textBoxSuppleCode_SizeChanged(null, null);
                }
                else
                {
                    textBoxSuppleCode.Text = "NoRead";
                }
                // Selecting all lets the next typed or scanned code replace the shown text.
                textBoxSuppleCode.SelectAll();
            }
            catch (Exception exp)
            {
                SingleInstance<Logger>.GetInstance().log.Error(exp);
            }
        }

        private void SetImageRender(int rawHandle, int cutHandle)
        {
            try
            {
                // Runs on a pool thread from SetImageHandle and waits 200 ms before sending the
                // two handles.
                Thread.Sleep(200);
                SingleInstance<Logger>.GetInstance().log.Debug("SetImageRender Begin.");
                ImageRenderConfig imageRenderConfig = new ImageRenderConfig();
                imageRenderConfig.RenderConfig.rawHandle = rawHandle;
                imageRenderConfig.RenderConfig.cutHandle = cutHandle;
                string strParam = JsonConvert.SerializeObject(imageRenderConfig);
                SingleInstance<Logger>.GetInstance().log.DebugFormat(strParam);
                if (string.IsNullOrEmpty(strParam))
                {
                    return;
                }
                // Posts the serialized config with the code 10003, passed as given, and the
                // string's character count as its length. A nonzero return is only logged.
                int ret = CMComponentSDKUtils.CMPostMessageToServer(10003, strParam, strParam.Length);
                if (ret != 0)
                {
                    SingleInstance<Logger>.GetInstance().log.ErrorFormat("[json={0}] setImageRender failed.", strParam);
                }

                SingleInstance<Logger>.GetInstance().log.Debug("SetImageRender End.");
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
            }
        }

        private void SetCameraName(string cameraName)
        {
            // Sets the caption on slot 0 (raw image) and, when it is shown, on slot 1 (cut image).
            // The camera slot keeps its own name.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    ResetCameraName(0, cameraName);
                    if (_bShowCutImage)
                    {
                        ResetCameraName(1, cameraName);
                    }
                }
                catch (Exception exp)
                {
                    SingleInstance<Logger>.GetInstance().log.ErrorFormat("SetCameraName:{0}", exp.Message);
                }
            }));
        }

        /// <summary>
        /// 重置补码文本框及颜色
        /// </summary>
        private void ResetSupplyCode()
        {
            // Empties the box and restores the grey border that SupplyCode turned red.
            textBoxSuppleCode.Text = "";
            borderSuppleCode.BorderBrush = (SolidColorBrush)(new BrushConverter().ConvertFrom("#FF8D8D8D"));
        }

        private void UpdateEfficiency(PointEntity entity)
        {
            try
            {
                // Callback given to StartCalcEfficiency; each point it receives is added to the
                // chart.
                lineChart.AddPoint(entity);
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
            }
        }

        /// <summary>
        /// // 效率计算
        /// </summary>
        private void InitEfficiency()
        {
            try
            {
                lineChart.SetXAxisPointCount(_viewModel.EfficiencyCount);
                _viewModel.StartCalcEfficiency(UpdateEfficiency);
                // Stored points are replayed after the callback is registered. The chart is shown
                // here only when such points exist.
                var lstData = _viewModel.GetEfficiencyList();
                if (lstData.Count > 0)
                {
                    gridChart.Visibility = Visibility.Visible;
                    foreach (var item in lstData)
                    {
                        lineChart.AddPoint(item);
                    }
                }
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
            }
        }

        #endregion

        private void tabData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            // Selecting the second tab (index 1) re-registers the preview handle after a short
            // delay on a new thread.
            if (tc != null && tc.SelectedIndex == 1)
            {
                System.Threading.Thread t = new Thread(picRefrush);
                t.Start();
            }
        }
        private void picRefrush()
        {
            try
            {
                // Waits 200 ms off the UI thread, then re-registers the handle on the dispatcher.
                // It returns without doing so when there is no running Application.
                Thread.Sleep(200);
                if (System.Windows.Application.Current == null)
                {
                    return;
                }
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    SingleInstance<WindowsManger>.GetInstance().SetPreviewHandle(_previewHandle);
                }));
            }
            catch (Exception exp)
            {
                SingleInstance<Logger>.GetInstance().log.Error(exp);
            }
        }
    }
}
