/*
 * Code-behind for the main window. It hooks the window up to the WindowsManger singleton, shows
 * how long the program has been running and polls free space on the system drive. After the
 * content renders, it runs a background thread that starts helper processes, output modules,
 * licence checks and the debug SDK. Work done on timer threads and the init thread reaches the UI
 * only through Dispatcher.BeginInvoke. A window-message hook lets two specific messages close the
 * window. When encryption is on and a dongle is present, a 5-second timer watches the dongle.
 * DeInit stops the timers, the init thread and the SDK.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Shapes;
using System.Windows.Threading;
using CodeMasterCli.Model;
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Model.WindowsModule;
using CodeMasterCli.UserControls;
using CodeMasterCli.Utils;
using log4net;
using System.CodeDom.Compiler;
using System.Timers;
using System.Windows.Shell;
using System.Runtime.Serialization.Json;
using System.Runtime.InteropServices;
using CodeMasterCli.Windows;
using CodeMasterCli.ComponentUtils;
using Newtonsoft.Json;

namespace CodeMasterCli
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 磁盘告警检测时间间隔
        /// </summary>
        private const int _diskTimerStep = 3 * 60 * 1000;

        /// <summary>
        /// Exact message, wParam and lParam values that WndProc treats as a close request. All
        /// three must match.
        /// </summary>
        private const int _msg = 0x0401;
        private const int _iWParam = 0x2711;
        private const int _iLParam = 0x4E21;

        /// <summary>
        /// Second close message. Only the message and wParam are compared, and a match also clears
        /// NeedCloseWatchDog.
        /// </summary>
        private const int Msg = 0x0301;
        private const int WParam = 0x9c40;

        /// <summary>
        /// Set when the content first renders. TimerProcess_Tick measures the displayed run time
        /// from this moment.
        /// </summary>
        private DateTime _dateTimeStart;
        /// <summary>
        /// Created on the UI thread in Window_ContentRendered before the init thread starts, so it
        /// is already set by the time CloseLoadWindow runs.
        /// </summary>
        private LoadDialog _loadDialog;
        /// <summary>
        /// Runs CheckSysDiskSpace on a thread-pool thread. It is paused while a low-space warning
        /// is pending and re-armed by the UI callback that shows the warning.
        /// </summary>
        private System.Threading.Timer _diskTimer;
        /// <summary>
        /// 系统盘路径
        /// </summary>
        private string _sysDiskPath = "";

        /// <summary>
        /// 初始化配置线程
        /// </summary>
        private Thread _threadInit;

        /// <summary>
        /// 检测加密狗状态定时器
        /// </summary>
        private System.Timers.Timer _timerCheckDongleState;

        /// <summary>
        /// The dongle warning currently on screen, or null. While it is non-null, repeated failing
        /// checks don't open another copy, and a recovery knows there is a window to close.
        /// </summary>
        private MessageWindow _windowDongleError;

        /// <summary>
        /// Latest dongle result, written by the timer thread. It is read again after the warning
        /// dialog returns, to decide whether the main window closes.
        /// </summary>
        private bool _isDongleNormal = true;

        /// <summary>
        /// UI-thread timer that refreshes the run-time clock once a second.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _timeTimer = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// All steps share one try block. An exception is only logged, and every step after it
        /// (such as the disk timer or the version text) is skipped.
        /// </summary>
        public MainWindow()
        {
            try
            {
                InitializeComponent();
                WindowState = WindowState.Maximized;
                // The status panel binds to the manager's shared entity. The window registers
                // itself with the manager before the main page is reloaded for the current
                // solution.
                ModuleStatusPanel.DataContext = SingleInstance<WindowsManger>.GetInstance().ModuleStatusEntity;
                SingleInstance<WindowsManger>.GetInstance().SetMainWindow(this);
                Model.ComponentMsg.Solution newSol = SingleInstance<WindowsManger>.GetInstance().GetSolution();
                SingleInstance<WindowsManger>.GetInstance().ReloadMainPage(newSol, true);

                _sysDiskPath = System.Environment.GetEnvironmentVariable("systemdrive") + "\\";
                // Created stopped (due time Infinite), then started with the first check after 5
                // seconds and one every 3 minutes after that (3*60*1000 = 180000 ms).
                _diskTimer = new System.Threading.Timer(CheckSysDiskSpace, null, Timeout.Infinite, _diskTimerStep);
                _diskTimer.Change(5000, _diskTimerStep);

                DialogHelper.SetMainWindow(this);

                txtVersion.Text = WindowsManger.SoftVertion;
                UpdateCurSol(newSol.name);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Shutdown counterpart to the constructor and ContentRendered. The dongle timer is stopped
        /// first so no new warning gets posted, then the init thread, the clock, the disk timer,
        /// the disk status control and the debug SDK. A failure in one step is logged and skips the
        /// steps after it.
        /// </summary>
        public void DeInit()
        {
            try
            {
                DeInitCheckDongleStateTimer();
                SingleInstance<Logger>.GetInstance().log.Debug("Stop thread begin.");
                EndInitThread();
                SingleInstance<Logger>.GetInstance().log.Debug("Stop thread end.");
                _timeTimer.Stop();
                _diskTimer.Change(Timeout.Infinite, Timeout.Infinite);
                _diskTimer.Dispose();
                diskStatusAll.DeInit();
                DeinitDebugSDK();
            }
            catch (Exception ex)
            {

                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }

        }

        public void UpdateCurSol(string solName)
        {
            // Looks up the resource text for the solution name. Each literal
            // backslash-r-backslash-n sequence (four characters, not a real line break) is
            // replaced by a space.
            txtCurSol.Text = SingleInstance<LanguageResources>.GetInstance().GetResourceStr(solName).Replace("\\r\\n", " ");
        }

        #region 事件

        /// <summary>
        /// Runs after the first render, when the window handle exists and the message hook can be
        /// attached. It also starts the clock and launches InitConfig on a background thread, which
        /// does not keep the process alive at exit.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            try
            {
                _dateTimeStart = DateTime.Now;
                _timeTimer.Tick += TimerProcess_Tick;
                _timeTimer.Interval = new TimeSpan(0, 0, 0, 1, 0);
                _timeTimer.Start();

                diskStatusAll.Init();

                IntPtr handle = new WindowInteropHelper(this).Handle;
                HwndSource.FromHwnd(handle).AddHook(WndProc);
                _loadDialog = new LoadDialog();
                _threadInit = new Thread(InitConfig);
                _threadInit.IsBackground = true;
                _threadInit.Start();
            }
            catch (System.Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }
        private void TimerProcess_Tick(object sender, EventArgs e)
        {
            try
            {
                TimeSpan ts = DateTime.Now - _dateTimeStart;
                // Hours include whole days, so 1 day 2 h 5 min 9 s shows as 26:05:09.
                textSoftwareTick.Text = string.Format("{0}:{1}:{2}", ConvertToStr(ts.Days * 24 + ts.Hours), ConvertToStr(ts.Minutes), ConvertToStr(ts.Seconds));
            }
            catch (System.Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }

        }

        /// <summary>
        /// On a state change, calls SetImageHandle on the current main page, refreshes the preview
        /// window's enlarged render if one is open, and re-applies gateway visibility from the
        /// manager's flag.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            SingleInstance<WindowsManger>.GetInstance().GetCurrentMainPage().SetImageHandle();
            if (ImagePreviewWindow.Instance != null)
            {
                ImagePreviewWindow.Instance.SetEnlargeImageRender();
            }
            SingleInstance<WindowsManger>.GetInstance().GetCurrentMainPage().UpdateGatewayVisible(SingleInstance<WindowsManger>.GetInstance().IsGatewayEnabled);
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SingleInstance<WindowsManger>.GetInstance().GetCurrentMainPage().UpdateGatewayVisible(SingleInstance<WindowsManger>.GetInstance().IsGatewayEnabled);
        }
        #endregion

        /// <summary>
        /// Pads to two digits: 7 gives "07" and 26 stays "26". Values of 100 or more keep all their
        /// digits.
        /// </summary>
        private string ConvertToStr(long num)
        {
            if (num < 10)
            {
                return "0" + num;
            }
            return num.ToString();
        }

        /// <summary>
        /// 初始化配置线程
        /// </summary>
        private void InitConfig()
        {
            // Runs on _threadInit, off the UI thread, so the UI work inside these steps is posted
            // to the dispatcher. The order matters: the debug client starts before the load dialog
            // closes, OutputModule is added to PATH before the output and roll-weight configs are
            // set up, and licensing and login come before modules and language. Any exception ends
            // the sequence at that step and is only logged.
            try
            {
                PullDebugInfoClient();

                CloseLoadWindow();
                CommonFunctionUtils.ResetEnvironment();
                AddOutputModuleEnvironment();
                SingleInstance<OutputManger>.GetInstance().InitOutputConfig(SingleInstance<WindowsManger>.GetInstance().OutputConfig);
                SingleInstance<OutputManger>.GetInstance().InitRollWeightConfig(SingleInstance<WindowsManger>.GetInstance().RollWeightConfig);
                InitSoftDog();
                SingleInstance<WindowsManger>.GetInstance().CheckLogin();
                SingleInstance<WindowsManger>.GetInstance().InitModuleAndConfig();
                SingleInstance<WindowsManger>.GetInstance().SwitchLanguage((int)SingleInstance<LanguageResources>.GetInstance().CurrentLanguage, false);
                PullBcdExe();
                InitDebugSDK();
                SingleInstance<WindowsManger>.GetInstance().TcpFilterManager.RefreshTcpInfo(SingleInstance<WindowsManger>.GetInstance().FilterConfig);
                // The update tool is started with "Auto" only when the current language is zh_CN.
                if (SingleInstance<LanguageResources>.GetInstance().CurrentLanguage == LanguageResources.LanguageTypeEnum.zh_CN)
                {
                    SingleInstance<ProcessHelper>.GetInstance().StartUpdateToolProcess("Auto");
                }
                SingleInstance<Logger>.GetInstance().log.Debug("Init thread end.");
            }
            catch (System.Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// 拉起对接C#版本Bcd MBoxClick算法程序
        /// </summary>
        private void PullBcdExe()
        {
            const string processName = "Bcd_MBoxClick";
            // Built from the working directory, not the executable's base directory.
            string fileName = string.Format("{0}\\{1}.exe", Environment.CurrentDirectory, processName);
            SingleInstance<Logger>.GetInstance().log.Debug(fileName);

            SingleInstance<ProcessHelper>.GetInstance().PullProcess(fileName, "Bcd_MBoxClick", "", true);
        }

        private void PullDebugInfoClient()
        {
            // BaseDirectory ends with a separator, so GetParent returns that folder itself and the
            // three Parent calls go up three levels. For example, C:\a\b\c\d\ gives C:\a. With
            // fewer than three ancestors, Parent is null and the exception ends InitConfig.
            string path = Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory).Parent.Parent.Parent.FullName;
            // The {1} placeholder is used twice, giving
            // <root>\CMDebugInfoClient\CMDebugInfoClient.exe. The current language is passed to
            // PullProcess.
            string fileName = string.Format("{0}\\{1}\\{1}.exe", path, "CMDebugInfoClient");
            SingleInstance<Logger>.GetInstance().log.InfoFormat(fileName);

            SingleInstance<ProcessHelper>.GetInstance().PullProcess(fileName, "CMDebugInfoClient", WindowsManger.Language.ToString(), false);
        }

        /// <summary>
        /// 初始化DebugInfoSDK
        /// </summary>
        private void InitDebugSDK()
        {
            SingleInstance<Logger>.GetInstance().log.Info("Init DebugInfoSDK.");
            // A non-zero return code is logged, and initialisation carries on.
            int ret = CMDebugInfoSDKUtils.CMDebugInfoInit();
            if (0 != ret)
            {
                SingleInstance<Logger>.GetInstance().log.ErrorFormat("[ret={0}] Init DebugInfoSDK Failed!", ret);
            }
        }

        /// <summary>
        /// 反初始化DebugInfoSDK
        /// </summary>
        private void DeinitDebugSDK()
        {
            SingleInstance<Logger>.GetInstance().log.Info("DeInit DebugInfoSDK.");
            int ret = CMDebugInfoSDKUtils.CMDebugInfoDeInit();
            if (0 != ret)
            {
                SingleInstance<Logger>.GetInstance().log.ErrorFormat("[ret={0}] DeInit DebugInfoSDK Failed!", ret);
            }
        }

        /// <summary>
        /// 关闭启动页窗体
        /// </summary>
        private void CloseLoadWindow()
        {
            // InitConfig calls this from its background thread, so closing the dialog and
            // activating the main window are posted to the UI dispatcher. BeginInvoke returns at
            // once without waiting.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    _loadDialog.Close();
                    this.Activate();
                    this.Focus();
                }
                catch (System.Exception ex)
                {
                    SingleInstance<Logger>.GetInstance().log.ErrorFormat("CloseLoadWindow:{0}", ex.Message);

                }
            }));
        }


        /// <summary>
        /// 磁盘告警检测
        /// </summary>
        /// <param name="state"></param>
        private void CheckSysDiskSpace(object state)
        {
            try
            {
                if (string.IsNullOrEmpty(_sysDiskPath))
                    return;
                var drives = DriveInfo.GetDrives();
                foreach (var item in drives)
                {
                    // DriveInfo names end with a backslash (for example C:\). This matches the
                    // path the constructor builds from %systemdrive% plus a backslash.
                    if (item.Name.Equals(_sysDiskPath))
                    {
                        // Free space in MiB, using integer division. For example, 104,857,600
                        // bytes gives 100, which fails the > 100 test, so 100 MiB or less triggers
                        // the warning.
                        var total = item.TotalFreeSpace / 1024 / 1024;
                        if (total > 100)
                        {
                            break;
                        }
                        else
                        {
                            // The timer is paused before posting so it does not fire again until
                            // the UI callback re-arms it after DialogHelper.ShowDialog returns.
                            // The next check then comes one full 3-minute interval later.
                            _diskTimer.Change(Timeout.Infinite, Timeout.Infinite);
                            string msg = SingleInstance<LanguageResources>.GetInstance().GetResourceStr("mainPageSysDiskOver");
                            SingleInstance<Logger>.GetInstance().log.Debug("System Disk Storage Warn.");
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    try
                                    {
                                        MessageWindow msgWindow = new MessageWindow(msg, false);
                                        DialogHelper.ShowDialog(msgWindow);
                                        _diskTimer.Change(_diskTimerStep, _diskTimerStep);
                                    }
                                    catch (System.Exception ex)
                                    {
                                        SingleInstance<Logger>.GetInstance().log.ErrorFormat("CheckSysDiskSpace:{0}", ex.Message);

                                    }
                                }));
                            break;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Builds &lt;working directory&gt;\OutputModule and passes it to AddEnvironmentPaths.
        /// InitConfig calls this before the output manager loads its config.
        /// </summary>
        private void AddOutputModuleEnvironment()
        {
            try
            {
                string strPath = string.Format("{0}\\{1}", Environment.CurrentDirectory, "OutputModule");
                SingleInstance<Logger>.GetInstance().log.DebugFormat(strPath);
                this.AddEnvironmentPaths(new List<String>() { strPath });
            }
            catch (System.Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// 添加输出模块dll依赖到环境变量
        /// </summary>
        private void AddEnvironmentPaths(IEnumerable<string> paths)
        {
            try
            {
                var path = Environment.GetEnvironmentVariable("PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = "";
                }
                string pathsToAdd = string.Join(System.IO.Path.PathSeparator.ToString(), paths);
                // A ';' is inserted only when the existing value has no trailing ';'. For example,
                // "C:\x" plus ["D:\o"] gives "C:\x;D:\o", and an empty PATH gives ";D:\o".
                string newPath = path.EndsWith(";") ? string.Format("{0}{1}", path, pathsToAdd) : string.Format("{0};{1}", path, pathsToAdd);
                // Without a target argument, this changes only this process's PATH, which child
                // processes started afterwards inherit.
                Environment.SetEnvironmentVariable("PATH", newPath);
            }
            catch (System.Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// 结束初始化线程
        /// </summary>
        private void EndInitThread()
        {
            try
            {
                ComponentCoreUtils.IsExit = true;
                // _threadInit is null if ContentRendered never reached it, and then only the exit
                // flag is set.
                if (_threadInit != null)
                {
                    _threadInit.Interrupt();
                    _threadInit.Abort();
                }
            }
            catch (System.Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// 软件加密启动
        /// </summary>
        private void InitSoftDog()
        {
            try
            {
                // Nothing happens unless software encryption is enabled. If a dongle is present,
                // only the 5-second polling starts. Otherwise, the remaining licence days and the
                // version are read from the native library.
                if (!WindowsManger.IsSoftEncrypt)
                    return;
                if (SingleInstance<SoftEncryptUtils>.GetInstance().IsDongleAvailable())
                {
                    InitCheckDongleStateTimer();
                    return;
                }
                else
                {
                    int encinfoTotalDay = SoftDogDetectDllUtils.CMGetEncTime();
                    // At 3 days or fewer the user is warned. For example, 2 days gives the
                    // encAuthTime text, then 2, then the encDay text. The version is read in
                    // either case.
                    if (encinfoTotalDay <= 3)
                    {
                        string msg = string.Format("{0}{1}{2}",
                            SingleInstance<LanguageResources>.GetInstance().GetResourceStr("encAuthTime"),
                            encinfoTotalDay,
                            SingleInstance<LanguageResources>.GetInstance().GetResourceStr("encDay"));
                        ShowMsg(msg);
                    }
                    IntPtr ptrVersion = SoftDogDetectDllUtils.CMGetEncVersion();
                    // The native call returns a pointer to an ANSI string, which is copied into a
                    // managed string here.
                    string version = Marshal.PtrToStringAnsi(ptrVersion);
                    WindowsManger.SoftEncryptVersion = version;

                }
            }
            catch (System.Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// 展示消息
        /// </summary>
        /// <param name="msg"></param>
        private void ShowMsg(string msg)
        {
            // Called from the init thread, so the dialog is posted to the application dispatcher
            // with this window as owner. The caller does not wait for it.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    MessageWindow msgWin = new MessageWindow(msg, false);

                    DialogHelper.ShowDialog(msgWin, this);
                }
                catch (System.Exception ex)
                {
                    SingleInstance<Logger>.GetInstance().log.Error(ex);
                }
            }));
        }

        /// <summary>
        /// 消息处理
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            try
            {
                // Only the two close messages are inspected and logged. Every other message passes
                // through with handled left unchanged, and the hook always returns zero.
                if (msg == _msg || msg == Msg)
                {
                    int iwParam = wParam.ToInt32();
                    int ilParam = lParam.ToInt32();
                    SingleInstance<Logger>.GetInstance().log.InfoFormat("[wParam={0},lParam={1}]", iwParam.ToString(), ilParam.ToString());
                    if ((msg == _msg) && (iwParam == _iWParam) && (ilParam == _iLParam))
                    {
                        WindowsManger.NeedConfirm = false;
                        handled = true;
                        Close();
                    }
                    else if ((msg == Msg) && iwParam == WParam)
                    {
                        // The second form ignores lParam and also clears NeedCloseWatchDog before
                        // closing.
                        WindowsManger.NeedConfirm = false;
                        WindowsManger.NeedCloseWatchDog = false;
                        handled = true;
                        Close();
                    }
                }
            }
            catch (System.Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Elapsed handler, called on a thread-pool thread every 5 seconds. It records the result
        /// in _isDongleNormal. On failure it posts the warning; after a recovery, if a warning is
        /// open, it posts a close for it. Each failing tick posts again, so ShowDongleErrorMsg's
        /// null check keeps it to a single warning.
        /// </summary>
        private void CheckDongleState(object source, ElapsedEventArgs e)
        {
            try
            {
                if (!DonEncDllUtils.DoCheckDogState())
                {
                    _isDongleNormal = false;
                    this.Dispatcher.BeginInvoke(new Action(() =>
                     {
                         ShowDongleErrorMsg();
                     }));
                }
                else
                {
                    _isDongleNormal = true;
                    if (_windowDongleError != null)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            CloseDongleErrorMsg();
                        }));
                    }
                }
            }
            catch (System.Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }

        }

        /// <summary>
        /// Runs on the UI thread. Clearing the field lets a later failure open a new warning.
        /// </summary>
        private void CloseDongleErrorMsg()
        {
            try
            {
                _windowDongleError.Close();
                _windowDongleError = null;
            }
            catch (System.Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }

        }

        /// <summary>
        /// After DialogHelper.ShowDialog returns, the flag is read again. If the timer has seen a
        /// recovery in the meantime, the program keeps running. Otherwise NeedConfirm is cleared
        /// and the main window closes.
        /// </summary>
        private void ShowDongleErrorMsg()
        {
            try
            {
                if (_windowDongleError != null)
                {
                    return;
                }
                _windowDongleError = new MessageWindow(SingleInstance<LanguageResources>.GetInstance().GetResourceStr("DongleAbnormal"), false);
                _windowDongleError.Topmost = true;
                DialogHelper.ShowDialog(_windowDongleError);
                if (!_isDongleNormal)
                {
                    WindowsManger.NeedConfirm = false;
                    Close();
                }
            }
            catch (System.Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }

        }

        /// <summary>
        /// Started by InitSoftDog only when a dongle is found at startup. AutoReset makes it fire
        /// every 5000 ms until DeInitCheckDongleStateTimer stops it.
        /// </summary>
        private void InitCheckDongleStateTimer()
        {
            try
            {
                _timerCheckDongleState = new System.Timers.Timer();
                _timerCheckDongleState.Elapsed += CheckDongleState;
                _timerCheckDongleState.Interval = 5000;
                _timerCheckDongleState.AutoReset = true;
                _timerCheckDongleState.Start();
            }
            catch (System.Exception ex)
            {

                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }


        /// <summary>
        /// Does nothing when the timer was never created. Setting the field to null after Dispose
        /// makes a repeated call skip the timer as well.
        /// </summary>
        private void DeInitCheckDongleStateTimer()
        {
            try
            {
                if (_timerCheckDongleState != null)
                {
                    _timerCheckDongleState.Stop();
                    _timerCheckDongleState.Dispose();
                    _timerCheckDongleState = null;
                }

            }
            catch (System.Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }

        }
    }
}
