/*
 * Hosts the title-bar and menu strip of the main window. It handles window moves, maximising and a
 * compact layout, pinning the window on top, several popups and the dialogs they open, and the
 * language, password and solution menus. Events from the window manager and a five-second timer
 * both work on background threads, so every UI update they cause is posted through the dispatcher.
 * The timer runs from construction until DeInit is called, and it feeds memory and CPU figures
 * into the MenuPageModel that is bound as the page's DataContext.
 */
using CodeMasterCli.ComponentUtils;
using CodeMasterCli.Model.ComponentMsg;
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Model.WindowsModule;
using CodeMasterCli.Utils;
using CodeMasterCli.Windows;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CodeMasterCli.Pages.MenuPage
{
    /// <summary>
    /// CodeMasterMenuPage.xaml 的交互逻辑
    /// </summary>
    public partial class CodeMasterMenuPage : Page
    {
        /// <summary>
        /// Message id and parameters posted to the CMDebugInfoClient process when the on-top state
        /// changes; lParam1 is sent when the window becomes topmost and lParam2 when it stops being
        /// topmost.
        /// </summary>
        const uint WM_TOPMOST = 0x0301;
        const int wParam = 30000;
        const int lParam1 = 30001;
        const int lParam2 = 30002;

        /// <summary>
        /// Highlight brush for the system-state button; the other highlighted buttons build a new
        /// brush from the same colour string each time.
        /// </summary>
        private Brush _brush = (Brush)new BrushConverter().ConvertFrom("#99454546");
        /// <summary>
        /// Icons for the line-cleaning button: the normal one goes with status 1 and the abnormal
        /// one with status 2.
        /// </summary>
        private string _lineCleaningNormal = "pack://application:,,,../../Resources/Img/ic_clean normal.png";
        private string _lineCleaningWarn = "pack://application:,,,../../Resources/Img/ic_clean abnormal.png";

        #region 引用
        private MainWindow m_mainWindow = null;
        /// <summary>
        /// True while the compact main page is shown. While set, a double-click on the title does
        /// not maximise, and the size button is hidden.
        /// </summary>
        private bool m_bMiniSizeType = false;
        WindowsManger _windowsManager = null;
        private LoadDialog _loadDialog = null;
        public ViewModel.MenuPageModel MenuModel
        {
            get { return _menuModel; }
            set { _menuModel = value; }
        }
        private ViewModel.MenuPageModel _menuModel;
        private System.Timers.Timer _timerGetSysInfo = null;
        #endregion

        public CodeMasterMenuPage(MainWindow mainWindow, WindowsManger windowsManager)
        {
            this.InitializeComponent();
            // The view model is built with the current language; the constructor later makes it
            // the DataContext, which is what the memory, CPU and language bindings read.
            _menuModel = new ViewModel.MenuPageModel(SingleInstance<LanguageResources>.GetInstance().CurrentLanguage);
            this.m_mainWindow = mainWindow;
            _windowsManager = windowsManager;
            // Status changes are delivered through this event; the handler itself marshals to the
            // UI thread.
            _windowsManager.LineScanCleaningStatusChangedEvent += LineScanCleaningStatusChanged;

            // This runs before the update-tool check below, so a missing tool still hides the
            // update item even after English has made it visible.
            SetMenuVisibility();
             
            string workDir = AppDomain.CurrentDomain.BaseDirectory;
            // With BaseDirectory ending in a separator, GetParent returns that same folder, so
            // this climbs four levels: "D:\App\bin\x64\Release\net\" gives "D:\App", and the tool
            // is looked for at "D:\App\UpdateTool\UpdateTool.exe". The base folder must be at
            // least that deep.
            string homeDir = System.IO.Directory.GetParent(workDir).Parent.Parent.Parent.Parent.FullName;
            string toolPath = homeDir + "\\UpdateTool" + "\\UpdateTool.exe";

            if (!System.IO.File.Exists(toolPath))
            {
                menuUpdateOnLine.Visibility = Visibility.Collapsed;
            }

            this.DataContext = MenuModel;
            SetPopupEvent();
            // The timer starts here and keeps running until DeInit stops it.
            InitGetSysInfoTimer();
            InitCurLanguage((int)SingleInstance<LanguageResources>.GetInstance().CurrentLanguage);
        }
        /// <summary>
        /// Takes the language enum as an int and checks the first language item whose Tag matches
        /// it; the other items keep whatever checked state they already had.
        /// </summary>
        private void InitCurLanguage(int language)
        {
            if (menuLanguage.Items == null)
            {
                return;
            }
            foreach(var item in menuLanguage.Items)
            {
                MenuItem menu = item as MenuItem;
                // The Tag strings ("0" to "4") are compared with the enum's integer value. If none
                // matches, no language is checked.
                if(menu!=null && menu.Tag!=null && menu.Tag.ToString().Equals(language.ToString()))
                {
                    menu.IsChecked = true;
                    break;
                }
            }
            
        }
        private void SetPopupEvent()
        {
            try
            {
                // The system-state popup shares CloseEventHandler with the config and help popups,
                // so closing any of them clears all three highlights.
                popSystemState.Closed += new EventHandler(CloseEventHandler);
            }
            catch (Exception ex)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Status 0 hides the cleaning button, 1 shows the normal icon and enables manual cleaning,
        /// and 2 shows the warning icon and disables manual cleaning. Any other value changes
        /// nothing. Manual heating is not touched by any status.
        /// </summary>
        private void LineScanCleaningStatusChanged(int nStatus)
        {
            // The event can arrive off the UI thread, so the controls are changed inside a
            // dispatcher callback.
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                switch (nStatus)
                {
                    case 0://未启用
                        LineCleaningBorder.Visibility = Visibility.Collapsed;
                        break;
                    case 1://正常
                        LineCleaningBorder.Visibility = Visibility.Visible;
                        mirrorClearBtn.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(_lineCleaningNormal));
                        manualClear.IsEnabled = true;
                        break;
                    case 2://异常
                        LineCleaningBorder.Visibility = Visibility.Visible;
                        mirrorClearBtn.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(_lineCleaningWarn));
                        manualClear.IsEnabled = false;
                        break;
                }
            }));
        }

        /// <summary>
        /// 根据当前登录状态改变菜单显示
        /// </summary>
        private void SetMenuVisibility()
        {
            try
            {
                popDisplayConfig.Closed += new EventHandler(CloseEventHandler);
                popDisplayHelp.Closed += new EventHandler(CloseEventHandler);

                // Only one of the two password items stays visible: "cancel" when a password
                // exists, "set" when it does not.
                if (_windowsManager.CoreUtils.HaveSetPassword)
                {
                    menuSetPasswd.Visibility = Visibility.Collapsed;
                }
                else
                {
                    menuCancelPasswd.Visibility = Visibility.Collapsed;
                }


                // English shows the online update and software info items; every other language
                // shows the encryption window item instead.
                if (SingleInstance<Model.ResourcesManger.LanguageResources>.GetInstance().CurrentLanguage == LanguageResources.LanguageTypeEnum.en_Us)
                {
                    menuUpdateOnLine.Visibility = Visibility.Visible;
                    menuSoftwareInfo.Visibility = Visibility.Visible;
                }
                else
                {
                    menuShowEncWindow.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void closeBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            m_mainWindow.Close();
        }

        /// <summary>
        /// 界面标题鼠标左击事件：拖动或者双击最大化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ClickCount == 1)
                {
                    // DragMove only works while the left button is held; if it throws, the
                    // exception goes to the catch below and is logged.
                    m_mainWindow.DragMove();
                }

                if (e.ClickCount == 2)
                {
                    // In compact mode a double-click does nothing, which keeps the compact page at
                    // normal size.
                    if (!m_bMiniSizeType)
                    {
                        if (System.Windows.WindowState.Maximized == m_mainWindow.WindowState)
                        {
                            m_mainWindow.WindowState = System.Windows.WindowState.Normal;
                            // The window manager is told about the new state as well as the window
                            // itself.
                            SingleInstance<Model.WindowsModule.WindowsManger>.GetInstance().ChangeWindowState(System.Windows.WindowState.Normal);
                        }
                        else
                        {
                            m_mainWindow.WindowState = System.Windows.WindowState.Maximized;
                            SingleInstance<Model.WindowsModule.WindowsManger>.GetInstance().ChangeWindowState(System.Windows.WindowState.Maximized);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// 界面大小改变时，重新设置最小高度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // Maximised clears the minimum height, adds an 8-pixel border and shows the
                // restore icon; normal sets a 768 minimum height, removes the border and shows the
                // maximise icon.
                if (m_mainWindow.WindowState == System.Windows.WindowState.Maximized)
                {
                    m_mainWindow.MinHeight = 0;
                    m_mainWindow.BorderThickness = new Thickness(8);
                    changeSizeBtn.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,../../Resources/Img/ic_nav_reduce_normal.png"));
                }
                else
                {
                    m_mainWindow.MinHeight = 768;
                    changeSizeBtn.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,../../Resources/Img/ic_maximize_normal.png"));
                    m_mainWindow.BorderThickness = new Thickness(0);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Does the same maximise/restore toggle as a title double-click, but does not check
        /// compact mode; the button is hidden in compact mode instead.
        /// </summary>
        private void changeSizeBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (System.Windows.WindowState.Maximized == m_mainWindow.WindowState)
            {
                m_mainWindow.WindowState = System.Windows.WindowState.Normal;
                SingleInstance<Model.WindowsModule.WindowsManger>.GetInstance().ChangeWindowState(System.Windows.WindowState.Normal);
            }
            else
            {
                m_mainWindow.WindowState = System.Windows.WindowState.Maximized;
                SingleInstance<Model.WindowsModule.WindowsManger>.GetInstance().ChangeWindowState(System.Windows.WindowState.Maximized);
            }
        }

        private void minisizeBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            m_mainWindow.WindowState = WindowState.Minimized;
        }

        private void TextBlock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The history window takes the current solution's weight and volume display flags.
                Solution sol = _windowsManager.GetSolution();
                HistoryWindow his = new HistoryWindow(_windowsManager.CommonConfig, _windowsManager.OutputConfig.StrSplitSign, _windowsManager.ImageConfig, sol.showWeight, sol.showVolume);
                DialogHelper.ShowDialog(his);
            }
            catch (Exception ex)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(ex);
            }
        }

        //界面全屏、微型切换
        private void miniStyleBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Entering compact mode locks resizing and forces normal state. Leaving it
                // restores resizing but not the earlier maximised state.
                if (!m_bMiniSizeType)
                {
                    m_bMiniSizeType = true;
                    miniStyleBtn.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,../../Resources/Img/ic_nav_reduce2_normal.png"));
                    changeSizeBtn.Visibility = System.Windows.Visibility.Collapsed;
                    m_mainWindow.ResizeMode = System.Windows.ResizeMode.NoResize;
                    m_mainWindow.WindowState = WindowState.Normal;
                    // The calibration flag is copied from the package-tracking page before
                    // SetMiniMainPage is called, so it is read from the page that is being
                    // replaced.
                    if (SingleInstance<WindowsManger>.GetInstance().GetCurrentMainPage() is PackageTrackMainPage)
                    {
                        WindowsManger.IsCalibrationMode = (SingleInstance<WindowsManger>.GetInstance().GetCurrentMainPage() as PackageTrackMainPage).IsCalibrationMode;
                    }
                    SingleInstance<WindowsManger>.GetInstance().SetMiniMainPage();
                    // In compact mode the tooltip offers the full view, and in full mode it offers
                    // the compact view.
                    this.miniStyleBtn.ToolTip = SingleInstance<LanguageResources>.GetInstance().GetResource("menuFullPreview");
                }
                else
                {
                    m_bMiniSizeType = false;
                    miniStyleBtn.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,../../Resources/Img/ic_nav_reduce_normal.png"));
                    changeSizeBtn.Visibility = System.Windows.Visibility.Visible;
                    m_mainWindow.ResizeMode = System.Windows.ResizeMode.CanResize;
                    SingleInstance<WindowsManger>.GetInstance().SetNormalMainPage();
                    this.miniStyleBtn.ToolTip = SingleInstance<LanguageResources>.GetInstance().GetResource("menuConcisePreview");
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// 关闭子菜单处理事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseEventHandler(object sender, EventArgs e)
        {
            // Resets every popup highlight no matter which popup closed.
            enterConfigBtn.Background = Brushes.Transparent;
            borderHelp.Background = Brushes.Transparent;
            btnSystemState.Background = Brushes.Transparent;
        }

        /// <summary>
        /// 参数设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void enterConfigBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // When a password is set and nobody is logged in, the admin login dialog must succeed
            // first; the login flag is checked again after the dialog, and the config popup stays
            // closed if the flag is still false.
            if (_windowsManager.CoreUtils.HaveSetPassword && !_windowsManager.CoreUtils.IsLogin)
            {
                LoginWindow w = new LoginWindow(LoginWindow.LoginType.LOGIN_ADMIN, this, _windowsManager.CoreUtils);
                DialogHelper.ShowDialog(w);
                if (!_windowsManager.CoreUtils.IsLogin)
                {
                    return;
                }
            }

            // Setting IsOpen to false and back to true reopens a popup that is already open.
            // Closing it fires CloseEventHandler, which clears the highlight, so the background is
            // set again afterwards.
            if (popDisplayConfig.IsOpen)
            {
                popDisplayConfig.IsOpen = false;
                popDisplayConfig.IsOpen = true;
            }
            else
            {
                popDisplayConfig.IsOpen = true;
            }
            enterConfigBtn.Background = (Brush)new BrushConverter().ConvertFrom("#99454546");
        }

        /// <summary>
        /// 鼠标移入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            // The sender must be a Border; these handlers are only useful on Border elements.
            Border bd = (Border)sender;
            bd.Background = (Brush)new BrushConverter().ConvertFrom("#99454546"); ;
        }

        /// <summary>
        /// 鼠标移出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            Border bd = (Border)sender;
            bd.Background = Brushes.Transparent;
        }

        /// <summary>
        /// Uses the same reopen pattern as the config button, so the help highlight is restored
        /// after the Closed event clears it.
        /// </summary>
        private void borderHelp_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (popDisplayHelp.IsOpen)
            {
                popDisplayHelp.IsOpen = false;
                popDisplayHelp.IsOpen = true;
            }
            else
            {
                popDisplayHelp.IsOpen = true;
            }
            borderHelp.Background = (Brush)new BrushConverter().ConvertFrom("#99454546");
        }

        private void fixTopBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The icon and tooltip show the action that a click will perform next: once
                // pinned, the "not top" icon and the "unfix" text appear.
                if (m_mainWindow.Topmost)
                {
                    fixTopBtn.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,../../Resources/Img/ic_nav_top_normal.png"));
                    m_mainWindow.Topmost = false;
                    fixTopBtn.ToolTip = SingleInstance<Model.ResourcesManger.LanguageResources>.GetInstance().GetResource("menuFixed");
                }
                else
                {
                    fixTopBtn.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,../../Resources/Img/ic_nav_not_top_normal.png"));
                    m_mainWindow.Topmost = true;
                    fixTopBtn.ToolTip = SingleInstance<Model.ResourcesManger.LanguageResources>.GetInstance().GetResource("menuUnFixed");
                }

                JObject jsonObj = new JObject();
                jsonObj["IsTopMost"] = m_mainWindow.Topmost;
                // Compact serialisation gives {"IsTopMost":true}, 18 characters, or 19 for false;
                // the character count is passed as the length.
                string strOutput = JsonConvert.SerializeObject(jsonObj);
                CMComponentSDKUtils.CMPostMessageToServer(ComponentMsgTypeEnum.SoftTopMostStatus, strOutput, strOutput.Length);

                // The local debug client gets the new state as a window message after the server
                // has been notified.
                SendMsgToDebugClient(m_mainWindow.Topmost);
            }
            catch (Exception ex)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(ex);
            }
        }
        private void SendMsgToDebugClient(bool flag)
        {
            // Only the first process found with this name gets the message, and nothing is sent
            // when none is running.
            Process[] processes = Process.GetProcessesByName("CMDebugInfoClient");

            if (processes.Length > 0)
            {
                User32Utils.PostMessage(processes[0].MainWindowHandle, WM_TOPMOST, new IntPtr(wParam), new IntPtr(flag ? lParam1 : lParam2));
            }
        }

        private void menuHelp_Click(object sender, RoutedEventArgs e)
        {
            // The version window shows the three SDK versions held by the window manager.
            VerionInfoWindow w = new VerionInfoWindow(_windowsManager.SDKVersionIndustrial, _windowsManager.SDKVersionSmart, _windowsManager.SDKVersionVolume);
            DialogHelper.ShowDialog(w);
        }

        private void menuUserBook_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The help file name comes from the language resources, so each language can open
                // its own manual.
                string filename = SingleInstance<LanguageResources>.GetInstance().GetResource("helpFileName").ToString();
                string userDir = Process.GetCurrentProcess().MainModule.FileName.Remove(Process.GetCurrentProcess().MainModule.FileName.LastIndexOf("\\"));

                string path = string.Format("{0}\\{1}", userDir, filename);
                SingleInstance<Logger>.GetInstance().log.Debug(path);
                Process.Start(path);
            }
            catch (Exception ex)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// 切换爆点状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuChangeSol_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty name is passed when no solution is current.
                string curName = _windowsManager.CoreUtils.SolutionCur == null ? "" : _windowsManager.CoreUtils.SolutionCur.name;
                StartupWindow startUp = new StartupWindow(curName, _windowsManager.CoreUtils.SolutionList, true);
                DialogHelper.ShowDialog(startUp);
                //修改爆点
                string newSolName = startUp.GetSelectSol();
                // Nothing changes when the selection dialog returns no name or the name of the
                // current solution.
                if (string.IsNullOrEmpty(newSolName) || startUp.IsSelectSolNameEqual())
                {
                    return;
                }
                // SetSolution reports success; only then are the title, system config and main
                // page view refreshed and calibration mode cleared.
                if (SingleInstance<Model.WindowsModule.WindowsManger>.GetInstance().SetSolution(newSolName))
                {
                    if (m_mainWindow != null)
                    {
                        m_mainWindow.UpdateCurSol(newSolName);
                    }
                    SingleInstance<WindowsManger>.GetInstance().InitSysConfig();
                    SingleInstance<Model.WindowsModule.WindowsManger>.GetInstance().UpdateMainPageView();
                    WindowsManger.IsCalibrationMode = false;
                    
                    _loadDialog = new LoadDialog();
                    // The closing thread starts before the loading dialog is shown, so its close
                    // request reaches the dialog about two seconds later through the dispatcher.
                    Thread threadLoad = new Thread(CloseLoadDialog);
                    threadLoad.Start();
                    DialogHelper.ShowDialog(_loadDialog);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(ex);
            }
        }
        /// <summary>
        /// usesleep 关闭弹窗
        /// </summary>
        private void CloseLoadDialog()
        {
            try
            {
                // Runs on the worker thread started by menuChangeSol_Click. After the fixed wait,
                // the close is posted to the page's dispatcher because a WPF window must be closed
                // on the thread that owns it.
                Thread.Sleep(2000);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        // Closes whichever dialog is stored in _loadDialog at that moment; a newer
                        // solution switch replaces that field.
                        _loadDialog.Close();
                    }
                    catch (Exception ex)
                    {
                        SingleInstance<Utils.Logger>.GetInstance().log.ErrorFormat("CloseLoadDialog:{0}", ex.Message);
                    }
                    
                }));
            }
            catch (Exception ex)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(ex);
            }
            
        }

        /// <summary>
        /// 系统参数配置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuSystemConfig_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The config popup is closed before the external system configuration starts.
                popDisplayConfig.IsOpen = false;

                ComponentCoreUtils utils = new ComponentCoreUtils();
                utils.StartDwsSysConfig();
            }
            catch (Exception ex)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// UI配置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuUIConfig_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Solution sol = _windowsManager.GetSolution();
                // The UI config dialog takes the solution's code-rate display flag. Afterwards the
                // main window is reactivated and the window manager reloads its config so any
                // changes take effect.
                ConfigWindow configWindow = new ConfigWindow(sol.showCodeRate);
                DialogHelper.ShowDialog(configWindow);
                if (m_mainWindow != null)
                {
                    m_mainWindow.Activate();
                    m_mainWindow.Focus();
                }
                SingleInstance<WindowsManger>.GetInstance().UpdateConfig();
            }
            catch (Exception ex)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(ex);
            }
        }

        private void menuGatewayConfig_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // As with system config, the popup is closed before the gateway configuration is
                // started.
                popDisplayConfig.IsOpen = false;

                ComponentGatewayUtils utils = new ComponentGatewayUtils();
                utils.StartGatewayConfig();
            }
            catch (Exception ex)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(ex);
            }
        }

        private void alarmInfoBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Sends plain-text commands over UDP to the loopback debug port: "ShowWindow"
                // always, then "TopMost" only when the main window is pinned.
                IPEndPoint iep = new IPEndPoint(IPAddress.Parse("127.0.0.1"), WindowsManger.DebugCmdUdpPort);
                byte[] bytesData = Encoding.Default.GetBytes("ShowWindow");
                // Port 0 lets the system choose a free local port for this one-off sender.
                UdpClient client = new UdpClient(0);
                client.Send(bytesData, bytesData.Length, iep);

                bool isTopMost = m_mainWindow.Topmost;
                if (isTopMost)
                {
                    bytesData = Encoding.Default.GetBytes("TopMost");
                    client.Send(bytesData, bytesData.Length, iep);
                }

                client.Close();
            }
            catch (Exception ex)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(ex);
            }
        }

        private void menuSetPasswd_Click(object sender, RoutedEventArgs e)
        {
            LoginWindow w = new LoginWindow(LoginWindow.LoginType.SET_PASSWD, this, _windowsManager.CoreUtils);
            DialogHelper.ShowDialog(w);
        }

        private void menuCancelPasswd_Click(object sender, RoutedEventArgs e)
        {
            LoginWindow w = new LoginWindow(LoginWindow.LoginType.CANCEL_PASSWD, this, _windowsManager.CoreUtils);
            DialogHelper.ShowDialog(w);
        }

        /// <summary>
        /// The page is handed to each LoginWindow. These public methods switch which of the two
        /// password items is visible; SetPasswdDisplay and SetLoginPasswdDisplay produce the same
        /// result.
        /// </summary>
        public void SetPasswdDisplay()
        {
            menuCancelPasswd.Visibility = Visibility.Visible;
            menuSetPasswd.Visibility = Visibility.Collapsed;
        }
        public void SetCancelPasswdHide()
        {
            menuCancelPasswd.Visibility = Visibility.Collapsed;
            menuSetPasswd.Visibility = Visibility.Visible;
        }
        public void SetLoginPasswdDisplay()
        {
            menuCancelPasswd.Visibility = Visibility.Visible;
            menuSetPasswd.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Returns true while the compact main page is shown.
        /// </summary>
        public bool GetWindowSizeType()
        {
            return m_bMiniSizeType;
        }

        private void menuUpdateOnLine_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Starts the update tool with the "Manual" argument.
                SingleInstance<ProcessHelper>.GetInstance().StartUpdateToolProcess("Manual");
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        private void menuShowEncWindow_Click(object sender, RoutedEventArgs e)
        {
            SingleInstance<SoftEncryptUtils>.GetInstance().ShowAuthActivationExe();
        }
        private void menuSoftwareInfo_Click(object sender, RoutedEventArgs e)
        {
            SoftInfoWindow w = new SoftInfoWindow();
            DialogHelper.ShowDialog(w);
        }

        /// <summary>
        /// Uses the same reopen pattern as the other popups, but this one has no highlight to
        /// restore.
        /// </summary>
        private void mirrorClearBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (popMirrorClear.IsOpen)
            {
                popMirrorClear.IsOpen = false;
                popMirrorClear.IsOpen = true;
            }
            else
            {
                popMirrorClear.IsOpen = true;
            }
        }

        private void manualClear_Click(object sender, RoutedEventArgs e)
        {
            // A fresh ComponentCoreUtils sends the cleaning request. The popup closes before the
            // result tip appears, and the tip text is chosen from the success or failure resource
            // key.
            ComponentCoreUtils utils = new ComponentCoreUtils();
            bool flag = utils.SetManualCleaning();
            popMirrorClear.IsOpen = false;
            string msg = flag ? SingleInstance<LanguageResources>.GetInstance().GetResource("lineManualCleanSuccess").ToString() : SingleInstance<LanguageResources>.GetInstance().GetResource("lineManualCleanFailed").ToString();
            SingleInstance<CommonHelper>.GetInstance().SaveResultTip(flag, msg, m_mainWindow);
        }
        private void manualHeat_Click(object sender, RoutedEventArgs e)
        {
            ComponentCoreUtils utils = new ComponentCoreUtils();
            // Works like manual cleaning, but with the heating request and the heating messages.
            bool flag = utils.SetManualHeating();
            popMirrorClear.IsOpen = false;
            string msg = flag ? SingleInstance<LanguageResources>.GetInstance().GetResource("lineManualHeatSuccess").ToString() : SingleInstance<LanguageResources>.GetInstance().GetResource("lineManualHeatFailed").ToString();
            SingleInstance<CommonHelper>.GetInstance().SaveResultTip(flag, msg, m_mainWindow);
        }

        private void setTimer_Click(object sender, RoutedEventArgs e)
        {
            MirrorClearTimerWindow w = new MirrorClearTimerWindow();
            DialogHelper.ShowDialog(w);
            // The popup closes only after the timer dialog returns.
            popMirrorClear.IsOpen = false;
        }

        /// <summary>
        /// 系统状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSystemState_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (popSystemState.IsOpen)
            {
                popSystemState.IsOpen = false;
                popSystemState.IsOpen = true;
            }
            else
            {
                popSystemState.IsOpen = true;
            }
            // Reuses the shared _brush field rather than building a new brush.
            btnSystemState.Background = _brush;
        }

        /// <summary>
        /// 获取内存使用率
        /// </summary>
        private void GetMemoryUsage()
        {
            try
            {
                // Runs on the timer thread, so the values are computed here and only written to
                // the model on the dispatcher.
                var memoryTotal = SystemInfo.GetTotalMemory();
                var memoryAvail = SystemInfo.GetAvailMemory();
                // Used percentage, truncated: with 8 total and 3 available, 5 * 100 / 8 = 62.5,
                // which becomes 62.
                int memoryUsage = (int)((((memoryTotal - memoryAvail) * 100) / memoryTotal));

                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    _menuModel.MemoryUsageInt = memoryUsage;
                    // The model receives the percentage followed by "used/total GB" on a second
                    // line, with each figure formatted by SystemInfo.FormatSize.
                    _menuModel.MemoryUsage = String.Format("{0}%\r\n{1}/{2} GB", SystemInfo.FormatSize(memoryUsage, 3), SystemInfo.FormatSize(memoryTotal - memoryAvail, 3), SystemInfo.FormatSize(memoryTotal, 3));
                }));
            }
            catch (Exception ex)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// 获取CPU使用率
        /// </summary>
        private void GetCpuUsage()
        {
            try
            {
                var cpuUsage = SystemInfo.DoGetCpuUsage();

                // No UI update is posted when there is no current Application.
                if (Application.Current == null)
                {
                    return;
                }
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    _menuModel.CpuUsageInt = cpuUsage;
                }));
            }
            catch (Exception ex)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// 初始化获取系统信息定时器
        /// </summary>
        private void InitGetSysInfoTimer()
        {
            _timerGetSysInfo = new System.Timers.Timer();
            _timerGetSysInfo.Elapsed += new ElapsedEventHandler(timerGetSysInfo_Tick);
            // Fires every 5 seconds and repeats because AutoReset is true. Elapsed runs on a
            // thread-pool thread, so a slow tick can overlap the next one.
            _timerGetSysInfo.Interval = 5000;
            _timerGetSysInfo.AutoReset = true;
            _timerGetSysInfo.Start();
        }

        /// <summary>
        /// 定时获取系统信息
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void timerGetSysInfo_Tick(object source, ElapsedEventArgs e)
        {
            // Memory is sampled before CPU on each tick, and each sample posts its own dispatcher
            // update.
            GetMemoryUsage();
            GetCpuUsage();
        }

        /// <summary>
        /// 停止定时器
        /// </summary>
        public void DeInit()
        {
            // Can be called more than once; after the first call the field is null and further
            // calls do nothing.
            if (_timerGetSysInfo != null)
            {
                _timerGetSysInfo.Stop();
                _timerGetSysInfo.Dispose(); ;
                _timerGetSysInfo = null;
            }
        }
        private void MenuItemSubLang_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem menuItem = sender as MenuItem;
                // Does nothing if the item is already checked or has no Tag.
                if (menuItem == null || menuItem.IsChecked || menuItem.Tag ==null)
                {
                    return;
                }
                // Language items behave like radio buttons: every other item is unchecked before
                // the clicked one is checked.
                foreach (var item in menuLanguage.Items)
                {
                    MenuItem menu = item as MenuItem;
                    if (menu != null && menu != menuItem)
                    {
                        menu.IsChecked = false;
                    }
                }
                menuItem.IsChecked = true;
                popDisplayHelp.IsOpen = false;
                int language = 0;
                // The Tag must parse as an int; if it does not, LanguageId keeps its old value
                // even though the item is now checked.
                if (int.TryParse(menuItem.Tag.ToString(), out language))
                {
                    _menuModel.LanguageId = language;
                }

                {
                    Solution sol;
                    if (m_mainWindow != null)
                    {
                        // The current solution's name, or an empty string, is passed to the main
                        // window again so that it redraws its title after the language changes.
                        sol = SingleInstance<WindowsManger>.GetInstance().GetSolution();
                        m_mainWindow.UpdateCurSol(sol == null ? string.Empty : sol.name);
                    }
                }

            }
            catch (Exception ex)
            {
                SingleInstance<Utils.Logger>.GetInstance().log.Error(ex);
            }
        }
    }
}
