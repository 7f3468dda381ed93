/*
 * Builds a settings window with one tab per enabled component, plus camera, roll weight and common
 * tabs. It asks the user to save or discard edits when a tab is left or the window is closed. The
 * constructor reads sizes from language resources, then ReInitTabItem parses the component list
 * JSON and rebuilds every tab; the component list change event runs the same method again later.
 * Most tabs hold a ConfigPageAndStatusBarControl wrapping a ScrollViewer with the page control,
 * and CheckChange and TabItemSelected both find that ScrollViewer as the third child of the
 * wrapper's Grid. CheckChange records the page in currentAutoLayoutPageControl, which
 * SaveConfigPage and BackConfigPage then act on through the save tip dialog.
 */
using System;
using System.Collections.Generic;
using CodeMasterCli.UserControls;
using System.Windows;
using System.Windows.Controls;
using CodeMasterCli.Utils;
using CodeMasterCli.Model.WindowsModule;
using System.Windows.Input;
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Factory;
using CodeMasterCli.Pages.ConfigPages;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Threading;
using CodeMasterCli.Model.CoreBusiness;

namespace CodeMasterCli.Windows
{
    /// <summary>
    /// ConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigWindow
    {
        #region properties
        /// <summary>
        /// Set before the final change check on closing and never cleared afterwards.
        /// </summary>
        public bool IsClosing
        {
            get { return _isClosing; }
        }

        /// <summary>
        /// Read from the sysSettingTabHeaderWidth resource in the constructor, or 100 when that
        /// resource is missing or not a number; the backing field is assigned nowhere else.
        /// </summary>
        public double TabItemHeaderWidth
        {
            get { return _tabItemHeaderWidth; }
        }
        #endregion properties

        /// <summary>
        /// Set by CheckChange to the page of the tab being left or closed;
        /// ConfigSaveTipWindowHandler, SaveConfigPage and BackConfigPage all read it, and it stays
        /// null until the first check.
        /// </summary>
        private UserControlBase currentAutoLayoutPageControl; // 当前的AutoLayout控件。

        /// <summary>
        /// Set by closeBtn_Click so Window_Closing does not prompt a second time; while it is true
        /// the save result tip is shown with no owner window.
        /// </summary>
        private bool _isClosing;
        private PackageTrackPageControl _packageTrackPageControl;
        private CommonUserControl _commonUserControl;
        private RollWeightUserControl _rollWeightUserControl;
        /// <summary>
        /// Parsed component list; CreateAllTabItem removes entries from it as it handles them, so
        /// after a rebuild it holds only components not taken by the camera or ordered passes.
        /// </summary>
        private List<ComponentModel> componentList;
        /// <summary>
        /// Last component list JSON seen; ReInitTabItem compares against it so an unchanged list
        /// does not rebuild the tabs.
        /// </summary>
        private string _strCurrentComponentList;
        /// <summary>
        /// Kept so the common settings page gets the same flag each time a rebuild recreates it.
        /// </summary>
        private bool _showCodeRate;

        /// <summary>
        /// 排序
        /// </summary>
        private List<int> _componentOrderList = new List<int>();

        private double _tabItemHeaderWidth = 100;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ConfigWindow(bool showCodeRate = false)
        {
            InitializeComponent();
            // Must run before Init, because Init builds the tabs through CreateAllTabItem, which
            // walks the order list.
            InitComponentOrder();
            // For example, a resource value of "120" gives 120, while a missing or non-numeric
            // value falls back to 100.
            _tabItemHeaderWidth = ConvertToLength("sysSettingTabHeaderWidth", 100);
            this.Width = ConvertToLength("sysSettingWindowWidth", 950);
            _showCodeRate = showCodeRate;
            Init(showCodeRate);
            // Subscribed after the first build, so the initial tabs come from Init and later list
            // changes trigger rebuilds.
            InitAllEvent();
        }

        /// <summary>
        /// 初始化所有指令事件
        /// </summary>
        private void InitAllEvent()
        {
            // Window_Closing removes this same handler; ReInitTabItem does its control work
            // through the Dispatcher.
            DelegateHelper.ReceiveComponentListChangeEvent += new Action(ReInitTabItem);
        }

        /// <summary>
        /// 重新初始化TabItem
        /// </summary>
        private void ReInitTabItem()
        {
            // Rebuilds every tab only when the component list JSON differs from the last one seen;
            // the elapsed time is logged in milliseconds in every case.
            var dateTimeNow = DateTime.Now;
            try
            {
                var sdkJson = ComponentSDKManager.GetComponentList();
                if (_strCurrentComponentList != sdkJson)
                {
                    // Stored before parsing, so JSON that parses to null is not retried on later
                    // events until the string changes.
                    _strCurrentComponentList = sdkJson;
                    var compList = SingleInstance<JsonDataAnalysis>.GetInstance().GetComponentList(_strCurrentComponentList);
                    if (compList != null)
                    {
                        // The old tabs are cleared synchronously first, so the camera tab becomes
                        // item 0, which CreateCameraAutoLayoutPage depends on.
                        this.Dispatcher.Invoke(() =>
                        {
                            if (tabControl.Items != null)
                            {
                                tabControl.Items.Clear();
                            }
                        });
                        componentList = compList;
                        // Module tabs are added through Dispatcher.Invoke, while the roll weight
                        // tab, the camera page content and the common tab are queued with
                        // BeginInvoke, so on the UI thread they run after these calls return.
                        CreateAllTabItem();
                        LoadCameraTabItemHandle();
                        CreatCommonTabitem();
                    }
                }
            }
            catch (Exception e)
            {
                // A failure leaves the tabs as they are and is only logged.
                SingleInstance<Logger>.GetInstance().log.Error(e.ToString());
            }

            var dateTimeEx = DateTime.Now;
            SingleInstance<Logger>.GetInstance().log.DebugFormat("tab init.[cost={0}]", (dateTimeEx - dateTimeNow).TotalMilliseconds);
        }

        /// <summary>
        /// 创建常规设置Tab标签并添加到TabControl控件中
        /// </summary>
        private void CreatCommonTabitem()
        {
            // Queued, so the common tab is appended after the module tabs; each rebuild replaces
            // _commonUserControl with a new instance.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                var menu = SingleInstance<LanguageResources>.GetInstance().GetResource("sysSettingPageCommonSeeting").ToString();
                _commonUserControl = new CommonUserControl();
                _commonUserControl.Init(SingleInstance<WindowsManger>.GetInstance().CommonConfig, this, _showCodeRate);
                Add2TabControl(_commonUserControl, menu);
            }));
        }

        /// <summary>
        /// 创建卷重设置Tab标签并添加到TabControl控件中
        /// </summary>
        private void CreatRollWeightTabitem()
        {
            // Called when component 30002 gets its tab; because it is queued, this tab lands after
            // the tabs CreateAllTabItem adds synchronously, not right after 30002.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                var menu = SingleInstance<LanguageResources>.GetInstance().GetResource("sysSettingPageRollWeightSetting").ToString();
                _rollWeightUserControl = new RollWeightUserControl();
                _rollWeightUserControl.Init(SingleInstance<WindowsManger>.GetInstance().RollWeightConfig, this);
                Add2TabControl(_rollWeightUserControl, menu);
            }));
        }

        private void LoadCameraTabItemHandle()
        {
            // The message is read before queuing; the wait window then runs
            // CreateCameraAutoLayoutPage to fill the camera tab made earlier by
            // CreateCameraTabItem.
            string strMsg = SingleInstance<LanguageResources>.GetInstance().GetResource("LoadingCameraPage").ToString();
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                SingleInstance<CommonHelper>.GetInstance().ShowWaitWindow(strMsg,
                    CreateCameraAutoLayoutPage);
                
            }));
        }

        /// <summary>
        /// 初始化组件排序
        /// </summary>
        private void InitComponentOrder()
        {
            //进箱
            _componentOrderList.Add(20003);

            //物流运送模块
            _componentOrderList.Add(45001);

            //合箱
            _componentOrderList.Add(30003);

            //核对
            _componentOrderList.Add(30001);

            //自动入库
            _componentOrderList.Add(30002);

            //激光打标
            _componentOrderList.Add(30004);

            //秤
            _componentOrderList.Add(20005);

            //码垛
            _componentOrderList.Add(43001);

            //入口缓存
            _componentOrderList.Add(42002);

            //通道
            _componentOrderList.Add(42001);

            //下一料箱缓存
            _componentOrderList.Add(45002);

            //机械手
            _componentOrderList.Add(20002);
        }

        /// <summary>
        /// 创建tab标签
        /// </summary>
        private void CreateAllTabItem()
        {
            // Tab order is the camera tab, then enabled components in _componentOrderList order,
            // then the other enabled components in list order. For example, enabled ids 99999,
            // 30001 and 20003 give camera, 20003, 30001, 99999.
            try
            {
                // Only enabled camera components are collected, but the camera tab is still
                // created when none are.
                List<int> cameraIdList = new List<int>();
                componentList.ForEach(e =>
                {
                    if (SingleInstance<ConfigHelper>.GetInstance().IsCameraComponentId(e.id) && e.enable)
                    {
                        cameraIdList.Add(e.id);
                    }
                });

                // 相机
                CreateCameraTabItem(cameraIdList, "CMCameraModule");
                // Every camera id is dropped, enabled or not, so none of them gets an ordinary tab
                // below.
                componentList.RemoveAll(n => SingleInstance<ConfigHelper>.GetInstance().IsCameraComponentId(n.id));

                //排序
                foreach (int componentId in _componentOrderList)
                {
                    // Find returns the first match only; a second entry with the same id stays in
                    // the list and is tried again in the last loop, where Add2TabControl drops a
                    // repeated header.
                    var component = componentList.Find(e => e.id == componentId);
                    if (component != null && component.enable)
                    {
                        CreateTabItem(component.id, component.name);
                        if (component.id == 30002)
                        {
                            CreatRollWeightTabitem();
                        }
                        // Removing handled entries stops the final loop from creating them twice;
                        // disabled ordered entries remain but are skipped there as well.
                        componentList.Remove(component);
                    }
                }

                // 生成其他模块
                foreach (var x in componentList)
                {
                    if (x.enable)
                        CreateTabItem(x.id, x.name);
                }
            }
            catch (Exception e)
            {
                // 记录错误
                SingleInstance<Logger>.GetInstance().log.Error(e.ToString());
            }
        }

        private void CreateCameraAutoLayoutPage()
        {
            // Expects the camera tab at item 0 and fills it only when that item's content is a
            // bare ScrollViewer, which tabs from Add2TabControl never have. The page is built from
            // the id list CreateCameraTabItem stored in ConfigHelper.
            this.Dispatcher.Invoke(new Action(() =>
            {
                ContentControl cameraAutoLayoutPageControl = new CameraConfigPageControl(SingleInstance<ConfigHelper>.GetInstance().CameraComponentIdList);
                if (tabControl != null && tabControl.Items != null && tabControl.Items.Count > 0)
                {
                    cameraAutoLayoutPageControl.Margin = new Thickness(100, 30, 100, 30);
                    
                    TabItem tabItem = (tabControl.Items[0]) as TabItem;
                    if (tabItem!=null && tabItem.Content is ScrollViewer)
                    {
                        (tabItem.Content as ScrollViewer).Content = cameraAutoLayoutPageControl;
                    }
                }
            }));
        }

        private void CreateCameraTabItem(List<int> cameraIdList, string cameraTabItemName)
        {
            // The tab is skipped when the language resource for its name is missing; only in that
            // branch is the camera id list stored in ConfigHelper for CreateCameraAutoLayoutPage
            // to read.
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (SingleInstance<LanguageResources>.GetInstance().GetResource(cameraTabItemName) != null)
                {
                    TabItem cameraTabItem = new TabItem();
                    cameraTabItem.Header = SingleInstance<LanguageResources>.GetInstance().GetResource(cameraTabItemName).ToString();
                    cameraTabItem.VerticalAlignment = VerticalAlignment.Bottom;
                    ScrollViewer scrollViewer = CreateScrollViewer();
                    SingleInstance<ConfigHelper>.GetInstance().CameraComponentIdList = cameraIdList;
                    // This content is not wrapped in ConfigPageAndStatusBarControl, so CheckChange
                    // and TabItemSelected ignore this tab, and it skips the duplicate header
                    // check.
                    cameraTabItem.Content = scrollViewer;

                    if (tabControl.Items != null)
                    {
                        tabControl.Items.Add(cameraTabItem);
                    }
                }
            }));
        }

        /// <summary>
        /// 创建TabItem普通模块
        /// </summary>
        /// <param name="componentId"></param>
        /// <param name="componentName"></param>
        private void CreateTabItem(int componentId, string componentName)
        {
            // Runs synchronously through the Dispatcher. A component with no factory or no
            // language resource for its name gets no tab, and errors are caught per component, so
            // one failing component does not stop the loop in CreateAllTabItem.
            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    SingleInstance<Logger>.GetInstance().log.InfoFormat("Creat tabitem. [id={0},name={1}]", componentId, componentName);
                    BaseFactory factory = SingleInstance<FactoryContext>.GetInstance().GetFactory(componentId);
                    if (factory != null && SingleInstance<LanguageResources>.GetInstance().GetResource(componentName) != null)
                    {
                        string menu = "";
                        // 根据模块分类以确定Tab标签的内容
                        if (componentId == 20005)
                        {
                            // For 20005 the header starts with FilterSetting instead of the
                            // component's own name; the SysSetting text follows in both cases.
                            menu = string.Format("{0}{1}", SingleInstance<LanguageResources>.GetInstance().GetResource("FilterSetting").ToString(), SingleInstance<LanguageResources>.GetInstance().GetResource("SysSetting").ToString());
                        }
                        else
                        {
                            menu = string.Format("{0}{1}", SingleInstance<LanguageResources>.GetInstance().GetResource(componentName).ToString(), SingleInstance<LanguageResources>.GetInstance().GetResource("SysSetting").ToString());
                        }
                        List<Func<string>> componentInfoList = new List<Func<string>>();
                        List<Func<string, string>> jsonToLocalModelFuncList = new List<Func<string, string>>();

                        // The factory fills both lists in place; the page controls below take them
                        // as their config sources.
                        factory.GetConfigList(componentInfoList, jsonToLocalModelFuncList);

                        ContentControl updateXamlContent;
                        
                        // 包识别模块
                        if (componentId == 20005)
                        {
                            updateXamlContent = new FilterConfigPageControl(componentInfoList, jsonToLocalModelFuncList);
                        }
                        // 物流运送模块
                        else if (componentId == 45001)
                        {
                            updateXamlContent = new PackageTrackPageControl(componentInfoList, jsonToLocalModelFuncList);
                        }
                        else
                        {
                            // Pallet settings are enabled only for 42001, 42002 and 43001, and
                            // only 20003, the image saving component, gets the save-image flag.
                            bool enablePalletConfig = (componentId == 42001 || componentId == 42002 || componentId == 43001);
                            bool isSaveImage = (componentId == 20003);
                            
                            updateXamlContent = new AutoLayoutPageControl(componentInfoList, jsonToLocalModelFuncList, enablePalletConfig, isSaveImage);
                            // Only the auto layout page gets this margin; the filter and package
                            // track pages keep their own.
                            updateXamlContent.Margin = new Thickness(128, 30, 0, 50);
                        }

                        Add2TabControl(updateXamlContent, menu);
                    }
                }
                catch (Exception e)
                {
                    SingleInstance<Logger>.GetInstance().log.Error(e.ToString());
                }
            }));
        }

        /// <summary>
        /// Compares header text, so two components whose headers resolve to the same text keep only
        /// the first tab.
        /// </summary>
        private bool CheckIsExist(string strHeader)
        {
            if (tabControl.Items == null) return false;
            foreach (TabItem tabItem in tabControl.Items)
            {
                if (tabItem.Header.ToString() == strHeader)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Puts the page in a ScrollViewer inside a ConfigPageAndStatusBarControl, which is the
        /// layout CheckChange and TabItemSelected search. When the header already exists, the tab
        /// is built but not added.
        /// </summary>
        private void Add2TabControl(ContentControl contentControl, string strHeader)
        {
            TabItem mTabItem = new TabItem();
            mTabItem.Header = strHeader;
            mTabItem.VerticalAlignment = VerticalAlignment.Bottom;

            ScrollViewer scrollViewer = CreateScrollViewer();
            scrollViewer.Content = contentControl;
            ConfigPageAndStatusBarControl configPageAndStatusBarControl = new ConfigPageAndStatusBarControl
                (scrollViewer, this);
            mTabItem.Content = configPageAndStatusBarControl;

            if (tabControl.Items != null && !CheckIsExist(strHeader))
            {
                tabControl.Items.Add(mTabItem);
            }
        }

        private ScrollViewer CreateScrollViewer()
        {
            ScrollViewer scrollViwer = new ScrollViewer();
            // The HikScrollViewLog dictionary is applied only when an application with resources
            // exists; the as cast gives null when that key holds no ResourceDictionary.
            if (Application.Current != null && Application.Current.Resources != null)
            {
                scrollViwer.Resources = Application.Current.Resources["HikScrollViewLog"] as ResourceDictionary;
            }

            // With CanContentScroll off, the viewer scrolls by pixels instead of by item.
            scrollViwer.CanContentScroll = false;
            scrollViwer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            scrollViwer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            scrollViwer.IsHitTestVisible = true;
            return scrollViwer;
        }

        #region Handler

        /// <summary>
        /// Chooses the save method by the type of the page CheckChange recorded; any page not
        /// matched earlier is treated as an AutoLayoutPageControl.
        /// </summary>
        private void SaveConfigPage()
        {
            bool isOk = false;

            if (currentAutoLayoutPageControl is FilterConfigPageControl)
            {
                FilterConfigPageControl filterConfigPage = (currentAutoLayoutPageControl as FilterConfigPageControl);
                isOk = filterConfigPage.SaveFilterRule();
            }
            else if (currentAutoLayoutPageControl is PackageTrackPageControl)
            {
                PackageTrackPageControl packageTrackPage = (currentAutoLayoutPageControl as PackageTrackPageControl);
                isOk = packageTrackPage.SavePackageTrackConfig();
            }
            else if (currentAutoLayoutPageControl is CommonUserControl)
            {
                isOk = (currentAutoLayoutPageControl as CommonUserControl).Save();
            }
            else if (currentAutoLayoutPageControl is RollWeightUserControl)
            {
                //卷重设置没有AutoLayout布局
                isOk = (currentAutoLayoutPageControl as RollWeightUserControl).DoSave();
            }
            else
            {
                isOk = (currentAutoLayoutPageControl as AutoLayoutPageControl).Save();
            }

            //提示是否保存成功
            SingleInstance<CommonHelper>.GetInstance().SaveResultTip(isOk, _isClosing ? null : this);
        }

        /// <summary>
        /// 放弃更改的配置页面
        /// </summary>
        private void BackConfigPage()
        {
            // Uses the same type order as SaveConfigPage, calling each page's discard method
            // instead.
            if (currentAutoLayoutPageControl is FilterConfigPageControl)
            {
                FilterConfigPageControl filterConfigPage = (currentAutoLayoutPageControl as FilterConfigPageControl);
                filterConfigPage.BackFilterRule();
            }
            else if (currentAutoLayoutPageControl is PackageTrackPageControl)
            {
                PackageTrackPageControl packageTrackPage = (currentAutoLayoutPageControl as PackageTrackPageControl);
                packageTrackPage.BackPackageTrackConfig();
            }
            else if (currentAutoLayoutPageControl is CommonUserControl)
            {
                (currentAutoLayoutPageControl as CommonUserControl).RollBack();
            }
            else if (currentAutoLayoutPageControl is RollWeightUserControl)
            {
                (currentAutoLayoutPageControl as RollWeightUserControl).RollBack();
            }
            else
            {
                (currentAutoLayoutPageControl as AutoLayoutPageControl).Back();
            }
        }

        /// <summary>
        /// Only AutoLayoutPageControl and FilterConfigPageControl pages are handled: their original
        /// values are captured on first selection, then the page is reloaded.
        /// </summary>
        private void TabItemSelected(TabItem newTabItem)
        {
            if (newTabItem != null)
            {
                ConfigPageAndStatusBarControl config = newTabItem.Content as ConfigPageAndStatusBarControl;
                if (config != null)
                {
                    Grid configComponents = config.Content as Grid;
                    if (configComponents != null && configComponents.Children != null && configComponents.Children.Count > 2)
                    {
                        ScrollViewer scrollViewer = configComponents.Children[2] as ScrollViewer;
                        if (scrollViewer != null)
                        {
                            AutoLayoutPageControl pageControl = scrollViewer.Content as AutoLayoutPageControl;
                            if (pageControl != null)
                            {
                                // The snapshot is taken once, on the first visit, and later
                                // selections do not overwrite it.
                                if (pageControl.IsOriginalJTokensInit == false)
                                {
                                    pageControl.InitOriginalJTokens();
                                    pageControl.IsOriginalJTokensInit = true;
                                }
                                pageControl.Reload();
                            }
                            else
                            {
                                FilterConfigPageControl filterPageControl = scrollViewer.Content as FilterConfigPageControl;
                                if (filterPageControl != null)
                                {
                                    if (filterPageControl.isOriginalJTokensInit == false)
                                    {
                                        filterPageControl.InitOriginalJTokens();
                                        filterPageControl.isOriginalJTokensInit = true;
                                    }
                                    filterPageControl.ReloadRepeatConfig();
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion Handler

        #region EventHandler
        /// <summary>
        /// SelectionChanged also bubbles up from selectors inside the pages, so only events whose
        /// removed item is a TabItem count as a tab switch. The first selection made in Init has no
        /// removed item, which is why Init calls TabItemSelected itself.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (e.RemovedItems.Count > 0 && e.RemovedItems[0] is TabItem)
                {
                    // Moves focus off the old page before its changes are checked.
                    GetFocusBox.Focus();

                    TabItem tabItem = (TabItem)e.RemovedItems[0];
                    if (tabItem != null)
                    {
                        // The old tab is checked before the new one is reloaded, so its save
                        // prompt comes first.
                        CheckChange(tabItem, this);
                    }

                    // 选择模块后对当前控件进行相应操作
                    var tabControl = sender as TabControl;
                    if (tabControl != null)
                    {
                        var newTabItem = tabControl.SelectedItem as TabItem;
                        if (newTabItem != null)
                        {
                            TabItemSelected(newTabItem);
                        }
                    }                    
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Set before the check so Window_Closing skips its own prompt; the window closes
                // even when the check throws.
                _isClosing = true;
                TabItem tabItem = tabControl.SelectedItem as TabItem;
                CheckChange(tabItem, null);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            this.Close();
        }

        #endregion EventHandler

        private void Title_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove works only while the left button is down, hence the check above.
                tmpFocus.Focus();
                this.DragMove();
            }
        }

        private void Window_Closing(object sender, EventArgs e)
        {
            try
            {
                // Closing by any other way than the close button prompts for the open tab too.
                if (!_isClosing)
                {
                    _isClosing = true;
                    CheckChange(tabControl.SelectedItem as TabItem, null);
                }

                // A new Action for the same method and target matches the one added in
                // InitAllEvent, so this removes it and stops rebuilds on a closed window.
                DelegateHelper.ReceiveComponentListChangeEvent -= new Action(ReInitTabItem);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        #region others

        /// <summary>
        /// 转换大小
        /// </summary>
        /// <param name="resourceName"></param>
        /// <param name="defaultWidth"></param>
        /// <returns></returns>
        private double ConvertToLength(string resourceName, double defaultWidth)
        {
            // Returns the default on any failure, such as a missing resource or non-numeric text.
            // For example, "1200" gives 1200 and "abc" gives defaultWidth. Parsing uses the
            // current culture.
            try
            {
                var str = SingleInstance<LanguageResources>.GetInstance().GetResourceStr(resourceName);
                return Double.Parse(str);
            }
            catch
            {
                return defaultWidth;
            }
        }

        /// <summary>
        /// 配置保存提示窗口处理
        /// </summary>
        private void ConfigSaveTipWindowHandler()
        {
            // Prompts only when the recorded page reports changes through Chanaged; the dialog's
            // two outcomes are SaveConfigPage and BackConfigPage.
            if (currentAutoLayoutPageControl != null && currentAutoLayoutPageControl.Chanaged())
            {
                var window = new ConfigSaveTipWindow(SaveConfigPage, BackConfigPage);
                DialogHelper.ShowDialog(window, this);
            }                
        }

        private void Init(bool showCodeRate)
        {
            try
            {
                ReInitTabItem();
                // When the camera tab exists it is item 0, and its bare ScrollViewer content makes
                // TabItemSelected do nothing for it.
                tabControl.SelectedIndex = 0;
                TabItemSelected(tabControl.SelectedItem as TabItem);
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.ErrorFormat("Init ConfigWindow:{0}", e);
            }
        }

        /// <summary>
        /// Only tabs built by Add2TabControl are checked. The page inside becomes
        /// currentAutoLayoutPageControl, and it is null when the page is no UserControlBase, which
        /// makes ConfigSaveTipWindowHandler skip the prompt.
        /// </summary>
        private void CheckChange(TabItem tabItem, Window pWin)
        {
            if (tabItem.Content is ConfigPageAndStatusBarControl)
            {
                ConfigPageAndStatusBarControl config = tabItem.Content as ConfigPageAndStatusBarControl;
                Grid configComponents = config.Content as Grid;
                if (configComponents != null && configComponents.Children != null && configComponents.Children.Count > 2)
                {
                    ScrollViewer scrollViewer = configComponents.Children[2] as ScrollViewer;
                    if (scrollViewer != null)
                    {
                        currentAutoLayoutPageControl = scrollViewer.Content as UserControlBase;

                        ConfigSaveTipWindowHandler();
                    }
                }
            }
        }

        #endregion others
    }
}
