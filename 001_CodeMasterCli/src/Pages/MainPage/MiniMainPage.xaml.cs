/*
 * A WPF page that implements MainPageInterface to show per-package scan results: code count and
 * read rate, weight and volume, a package history list, and a text box for entering a missed code
 * by hand. JSON strings come in through the interface methods, are deserialized into FusionMessage
 * or FusionResult, and are handed to MainPageViewModel. The constructor registers UpdateCodeInfo
 * as the view model's UpdateCodeEvent, which is how new code lists reach the page. The latest list
 * is stored in _fusionCodeList under a static lock so that resizing can reformat it, and
 * _flagSupple stops that reformatting once the user starts typing. Work started from other threads
 * goes through Dispatcher.BeginInvoke, and preview handle refreshes are pushed to WindowsManger
 * from short-lived background threads.
 */
using CodeMasterCli.Model;
using CodeMasterCli.Model.ComponentMsg;
using CodeMasterCli.Model.JsonDataStruct;
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Model.WindowsModule;
using CodeMasterCli.Utils;
using CodeMasterCli.ViewModel;
using CodeMasterCli.Windows;

using log4net;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CodeMasterCli.Pages.MainPage
{
    /// <summary>
    /// MiniMainPage.xaml 的交互逻辑
    /// </summary>
    public partial class MiniMainPage : Page, MainPageInterface
    {
        #region 私有变量

        /// <summary>
        /// Handle of the gatewayStatus control, narrowed to int and captured once in the
        /// constructor; the same value is re-sent to WindowsManger on every refresh.
        /// </summary>
        private int _previewHandle;
        private MainPageViewModel _viewModel;
        public int m_nIndexId;                              //面单识别码读取ID
        public int m_nCodeSize = 0;                         //各码读取条数
        private Solution _solutionCur;
        public int m_nNoReadPackage = 0;                     //未获取到信息的操作数
        public int m_nAllPackage = 0;                        //操作总包裹数
        /// <summary>
        /// Latest code list received by UpdateCodeInfo. It is written and read only inside
        /// lock(_objectCode), and readers copy it out so that formatting runs outside the lock.
        /// </summary>
        private List<string> _fusionCodeList = new List<string>();
        private TextBoxUtils _textBoxUtils = new TextBoxUtils();
        /// <summary>
        /// True once the user has typed into the supplementary box and false again when a new code
        /// list arrives; while it is true, resizing leaves the typed text alone.
        /// </summary>
        private bool _flagSupple = false;                   //追码标记
        private const int _maxLen = 17;
        private const int _subLen = 7;
        /// <summary>
        /// Static, so one lock is shared by every instance of the page.
        /// </summary>
        private static readonly object _objectCode = new object();

        #endregion

        #region 构造方法

        /// <summary>
        /// The order matters: InitializeComponent must run before any control is touched, and
        /// _viewModel and _solutionCur must be set before UpdateMainPageDisplay reads them. Any
        /// exception is only logged, which can leave the page partly initialized.
        /// </summary>
        public MiniMainPage(MainPageViewModel viewModel, Solution solutionCur)
        {
            try
            {
                InitializeComponent();

                _solutionCur = solutionCur;

                _previewHandle = this.gatewayStatus.Handle.ToInt32();

                //viewModel默认值初始化
                if (viewModel == null)
                {
                    viewModel = new MainPageViewModel();
                }
                _viewModel = viewModel;

                this.DataContext = viewModel;

                //读取产品条数规则，刷新码条信息
                if (viewModel.MainModel.CodeSizeNum > 0) 
                {
                    textCodeSize.Text = viewModel.MainModel.CodeSize;
                    textCodeRate.Text = viewModel.MainModel.CodeRate + "%";
                }

                //界面部分内容按照配置显示
                UpdateMainPageDisplay();

                //通知窗体管理类，当前页面主界面
                SingleInstance<WindowsManger>.GetInstance().SetCurrentMainPage(this);

                //赋值更新方法
                viewModel.UpdateCodeEvent = new CommonDelegateUtils.UpdateInfoEventHandler(UpdateCodeInfo);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        #endregion

        #region 页面控件操作

        private void textBoxSuppleCode_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // 追码
                if (e.Key == Key.Enter || e.Key == Key.Return)
                {
                    TextBox tb = (TextBox)sender;
                    // An empty box is ignored, so pressing Enter alone does nothing.
                    if (tb.Text == "")
                    {
                        return;
                    }
                    // The text is read before ResetSupplyCode clears the box. AddCodeInfo then
                    // runs on its own thread with that string, so the UI thread is not blocked.
                    string barcode = tb.Text;
                    Thread t = new Thread(new ParameterizedThreadStart(_viewModel.AddCodeInfo));
                    t.Start(barcode);
                    ResetSupplyCode();
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        private void btnShowAllCode_Click(object sender, RoutedEventArgs e)
        {
            // Hidden rather than Collapsed, so the panels still take up their layout space.
            panelWeightAndVolume.Visibility = Visibility.Hidden;
            girdSpace.Visibility = Visibility.Hidden;
        }

        private void btnShowSingleCode_Click(object sender, RoutedEventArgs e)
        {
            panelWeightAndVolume.Visibility = Visibility.Visible;
            girdSpace.Visibility = Visibility.Visible;
        }

        private void ClearPackList_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The prompt text comes from the language resources. The list is cleared only when
                // the dialog returns true; Cancel or closing the dialog leaves it as it is.
                String strMessage = (String)SingleInstance<LanguageResources>.GetInstance().GetResource("EnsureClearPackList");
                MessageWindow promptWindow = new MessageWindow(strMessage, true);
                DialogHelper.ShowDialog(promptWindow);
                if (promptWindow.DialogResult == true)
                {
                    ClearPackList();
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        private void textBoxSuppleCode_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The first click selects the whole text and swallows the click, so the caret is
                // not placed and typing replaces the content. Once everything is selected, clicks
                // behave normally; an empty box also passes through, because "" equals "".
                if (!textBoxSuppleCode.SelectedText.Equals(textBoxSuppleCode.Text))
                {
                    textBoxSuppleCode.SelectAll();
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// UpdateCodeInfo also calls this directly with null arguments, which the handler never
        /// reads. It rebuilds the box text from the stored codes for the current size, but only
        /// while the user has not typed.
        /// </summary>
        private void textBoxSuppleCode_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_flagSupple == false)
            {
                List<string> list = new List<string>();
                lock (_objectCode)
                {
                    list.AddRange(_fusionCodeList);
                }
                _textBoxUtils.FormatTextTrimmed(list, this.textBoxSuppleCode);
            }
        }

        /// <summary>
        /// Any text input counts as manual entry and stops the automatic reformatting in the
        /// SizeChanged handler.
        /// </summary>
        private void textBoxSuppleCode_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            _flagSupple = true;
        }

        /// <summary>
        /// This handler is attached only while the gateway grid is visible (see
        /// UpdateGatewayVisible).
        /// </summary>
        private void GridGateway_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SingleInstance<WindowsManger>.GetInstance().SetPreviewHandle(_previewHandle);
        }

        #endregion

        #region 接口方法

        /// <summary>
        /// 开始跟踪
        /// </summary>
        /// <param name="strBody"></param>
        public void SetStartFusion(string strBody)
        {
            // When previewModel is "0", no reset happens at all.
            if (_solutionCur.previewModel == "0")
            {
                 return;      
            }
            // The reset is queued on the UI dispatcher because it sets bound model values and
            // clears a control.
            Application.Current.Dispatcher.BeginInvoke(new Action(delegate
            {
                try
                {
                    ResetSupplyCode();
                    _viewModel.MainModel.Length = "0";
                    _viewModel.MainModel.Width = "0";
                    _viewModel.MainModel.Height = "0";
                    _viewModel.MainModel.VolumeInfo = "0";
                    _viewModel.MainModel.RealtimeCodeSize = "0";
                }
                catch (Exception ex)
                {
                    SingleInstance<Logger>.GetInstance().log.ErrorFormat("SetStartFusion:{0}", ex.Message);
                }
            })); 
        }

        /// <summary>
        /// 停止追踪和融合
        /// </summary>
        /// <param name="strBody"></param>
        public void SetStopFusion(string strBody)
        {
        }

        /// <summary>
        /// 设置状态值
        /// </summary>
        /// <param name="strBody"></param>
        public void SetStatus(string strBody)
        {
            try
            {
                // Malformed JSON throws inside the try and is only logged; the display is left
                // unchanged.
                FusionMessage fusionMessage = JsonConvert.DeserializeObject<FusionMessage>(strBody);
                _viewModel.DisplayMessageInfo(fusionMessage);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        public void SetCodeInfo(string strBody)
        {
            try
            {
                // A result with no CodeInfo throws when GetAllCodeList is called, and that error
                // is caught and logged like a parse failure.
                FusionResult fusionResult = JsonConvert.DeserializeObject<FusionResult>(strBody);
                _viewModel.DisplayCodeInfo(fusionResult.CodeInfo.GetAllCodeList(), false);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        public void SetVolumeInfo(string strBody)
        {
            try
            {
                FusionResult fusionResult = JsonConvert.DeserializeObject<FusionResult>(strBody);
                _viewModel.DisplayVolumeInfo(fusionResult.VolumeInfo);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Unlike the string overloads, this takes an object that is already deserialized and
        /// passes it straight to the view model.
        /// </summary>
        public void SetResultInfo(FusionResult fusionResult)
        {
            try
            {
                _viewModel.SetResultInfo(fusionResult);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        public void UpdateMainPageDisplay()
        {
            // Style selection comes last because ChangeWeightAndVolumeStyle branches on the
            // model's WeightVisible and VolumeVisible values.
            _viewModel.SetGridViewColums((GridView)listBoxHistoryPackage.View, _solutionCur.showWeight, _solutionCur.showVolume);
            _viewModel.UpdateVisible(gridStatus, _solutionCur.showWeight, _solutionCur.showVolume, 2, _solutionCur.showCodeRate);
            ChangeWeightAndVolumeStyle();
        }

        public void UpdateHistoryImage(string strBody)
        {
        }

        /// <summary>
        /// This is also reachable through the interface with no confirmation. Both counters show
        /// "-" until the next code update writes real values.
        /// </summary>
        public void ClearPackList()
        {
            _viewModel.ClearPackList();
            this.textCodeSize.Text = "-";
            this.textCodeRate.Text = "-";
        }

        public void SetWndHandle()
        {
        }

        public int GetPreviewHandle()
        {
            return _previewHandle;
        }

        public void SupplyCode()
        {
            try
            {
                // The outer catch covers only the call to BeginInvoke. The delegate runs later on
                // the dispatcher, so it needs its own try.
                Application.Current.Dispatcher.BeginInvoke(new Action(delegate
                {
                    try
                    {
                        textBoxSuppleCode.Text = "";
                        // Focus sets logical focus and Keyboard.Focus sets keyboard focus, so a
                        // scanner acting as a keyboard types straight into the box.
                        this.textBoxSuppleCode.Focus();
                        Keyboard.Focus(textBoxSuppleCode);
                        // The highlight border stays until ResetSupplyCode restores the grey one.
                        this.borderSuppleCode.BorderBrush = (Brush)new BrushConverter().ConvertFrom("#FFE10000");
                    }
                    catch (Exception ex)
                    {
                        SingleInstance<Logger>.GetInstance().log.ErrorFormat("SupplyCode:{0}", ex.Message);
                    }
                }));
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        public void UpdateCameraOffsetList()
        {
        }

        public void UpdateCameraWidthHeight(string strCameraInfo)
        {
        }

        /// <summary>
        /// 设置识别镜头可视化
        /// </summary>
        /// <param name="flag"></param>
        public void UpdateGatewayVisible(Boolean flag)
        {
            // The handler is always removed first, so repeated calls with true attach it only
            // once, and with false it stays detached.
            this.gridGateway.SizeChanged -= GridGateway_SizeChanged;
            if (flag)
            {
                this.gridGateway.SizeChanged += GridGateway_SizeChanged;
                this.gridGateway.Visibility = Visibility.Visible;
            }
            else
            { 
                this.gridGateway.Visibility = Visibility.Hidden;
            }
            // The gateway grid is only Hidden and keeps its space, while gridNoGateway is
            // Collapsed when the gateway is shown.
            this.gridNoGateway.Visibility = flag ? Visibility.Collapsed : Visibility.Visible;

            // The preview handle is re-sent from a background thread after picRefrush's delay.
            Thread t = new Thread(new ThreadStart(picRefrush));
            t.Start();
        }

        public void SetImageHandle()
        {
        }

        public void SwitchLanguage()
        {
            // Only the column headers are refreshed here; other text is expected to follow the
            // language resources through XAML.
            _viewModel.RefreshColHeader((GridView)listBoxHistoryPackage.View, _solutionCur.showWeight, _solutionCur.showVolume);
        }

        #endregion

        #region 私有方法 

        /// <summary>
        /// There are four layouts. With both weight and volume shown, every value uses 28 normal,
        /// right-aligned, with zero margins. With weight only, it uses 40 bold, centered, with
        /// margins of 41 top and 30 bottom. With volume only, length, width and height use 28 bold,
        /// centered, with margins of 41 top and 25 bottom. With neither, the panel and separator
        /// are hidden and the method returns before UpdatePackValueByUnit.
        /// </summary>
        private void ChangeWeightAndVolumeStyle()
        {
            // Units are copied from the common config before branching, so they are current even
            // when the panel ends up hidden.
            _viewModel.MainModel.WeightUnit = SingleInstance<WindowsManger>.GetInstance().CommonConfig.WeightUnit;
            _viewModel.MainModel.VolUnit = SingleInstance<WindowsManger>.GetInstance().CommonConfig.VolUnit;
            if (_viewModel.MainModel.WeightVisible == Visibility.Visible && _viewModel.MainModel.VolumeVisible == Visibility.Visible)
            {
                this.panelVolumeInfo.Margin = new Thickness(0, 0, 0, 0);
                this.panelWeightInfo.Margin = new Thickness(0, 0, 0, 0);
                _viewModel.ResetTextStyle(this.textWeightInfo, 28, FontWeights.Normal);
                _viewModel.ResetTextStyle(this.textLengthInfo, 28, FontWeights.Normal);
                _viewModel.ResetTextStyle(this.textWidthInfo, 28, FontWeights.Normal);
                _viewModel.ResetTextStyle(this.textHeightInfo, 28, FontWeights.Normal);
                this.panelVolumeInfo.HorizontalAlignment = HorizontalAlignment.Right;
                this.panelWeightInfo.HorizontalAlignment = HorizontalAlignment.Right;
            }
            else if (_viewModel.MainModel.WeightVisible == Visibility.Visible)
            {
                this.panelWeightInfo.Margin = new Thickness(0, 41, 0, 30);
                _viewModel.ResetTextStyle(this.textWeightInfo, 40, FontWeights.Bold);
                this.panelWeightInfo.HorizontalAlignment = HorizontalAlignment.Center;
            }
            else if (_viewModel.MainModel.VolumeVisible == Visibility.Visible)
            {
                this.panelVolumeInfo.Margin = new Thickness(0, 41, 0, 25);
                _viewModel.ResetTextStyle(this.textLengthInfo, 28, FontWeights.Bold);
                _viewModel.ResetTextStyle(this.textWidthInfo, 28, FontWeights.Bold);
                _viewModel.ResetTextStyle(this.textHeightInfo, 28, FontWeights.Bold);
                this.panelVolumeInfo.HorizontalAlignment = HorizontalAlignment.Center;
            }
            else
            {
                this.separator.Visibility = Visibility.Hidden;
                this.panelWeightAndVolume.Visibility = Visibility.Hidden;
                return;
            } 
            this.separator.Visibility = Visibility.Visible;
            this.panelWeightAndVolume.Visibility = Visibility.Visible;
            _viewModel.UpdatePackValueByUnit();
        }

        /// <summary>
        /// This sets control properties directly, so under WPF it must run on the UI thread.
        /// </summary>
        private void UpdateCodeInfo(List<string> codeList, MainPageModel model)
        {
            try
            {
                this.textCodeSize.Text = model.CodeSize;
                this.textCodeRate.Text = model.CodeRate + "%";

                // 追码
                _flagSupple = false;
                lock (_objectCode)
                {
                    _fusionCodeList.Clear();
                    _fusionCodeList.AddRange(codeList);
                }
                // Example: an empty list shows "NoRead", and a list of two codes is formatted
                // through the SizeChanged handler.
                if (codeList.Count > 0)
                {
                    textBoxSuppleCode_SizeChanged(null, null);
                }
                else
                {
                    textBoxSuppleCode.Text = "NoRead";
                }
                // Selecting everything lets the next scan or keystroke replace the shown codes.
                this.textBoxSuppleCode.SelectAll();
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        private void ResetSupplyCode()
        {
            // This restores the idle state that SupplyCode changes: an empty box and the grey
            // border.
            textBoxSuppleCode.Text = "";
            this.borderSuppleCode.BorderBrush = (Brush)new BrushConverter().ConvertFrom("#FF8D8D8D");
        }

        private void tabData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tc = sender as TabControl;
            if (tc != null)
            {
                // Index 1 is the tab that holds the preview, and its handle is re-sent after the
                // switch.
                if (tc.SelectedIndex == 1)
                {
                    Thread t = new Thread(new ThreadStart(picRefrush));
                    t.Start();
                }
            }
        }

        /// <summary>
        /// 缩略图的刷新
        /// </summary>
        private void picRefrush()
        {
            try
            {
                // The delay runs on the worker thread, so the UI does not block.
                Thread.Sleep(200);
                // Application.Current can be null during shutdown, in which case there is nothing
                // to dispatch to.
                if (Application.Current == null)
                {
                    return;
                }
                Application.Current.Dispatcher.BeginInvoke(new Action(delegate
                {
                    SingleInstance<WindowsManger>.GetInstance().SetPreviewHandle(_previewHandle);
                }));
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        #endregion
    }
}
