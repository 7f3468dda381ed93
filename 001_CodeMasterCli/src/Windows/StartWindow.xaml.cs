using CodeMasterCli.ComponentUtils;
using CodeMasterCli.Model;
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Model.WindowsModule;
using CodeMasterCli.Utils;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;

namespace CodeMasterCli.Windows
{
    /// <summary>
    /// 启动窗口: shown modally by App at start-up and kept (hidden) for the whole session. It starts
    /// the component bus client, loads the solutions (asking for one when none is current), reads
    /// the configs and opens MainWindow; when MainWindow has closed it tears everything down and
    /// closes itself, the last window, which ends the application.
    /// </summary>
    public partial class StartWindow : Window
    {
        /// <summary>
        /// How long the core may take to answer with the solution list after the bus started.
        /// </summary>
        private const int _solutionWaitTime = 60 * 1000;

        private CMComponentServerUtils _serverUtils;
        private MainWindow _mainWindow;

        public StartWindow()
        {
            InitializeComponent();
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            ContentRendered -= Window_ContentRendered;
            // The status bar entities must exist before MainWindow binds them.
            SingleInstance<WindowsManger>.GetInstance().Init();
            // The bus calls block, so they run off the UI thread while this window shows progress.
            Thread thread = new Thread(StartServices);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Worker thread: bus service and registration, then the solution list.
        /// </summary>
        private void StartServices()
        {
            try
            {
                WindowsManger windowsManger = SingleInstance<WindowsManger>.GetInstance();
                SetStatus("startWindowStartService", string.Empty);
                string strMsg = string.Empty;
                _serverUtils = new CMComponentServerUtils();
                if (!_serverUtils.Init(ref strMsg))
                {
                    SingleInstance<Logger>.GetInstance().log.ErrorFormat("Init component client failed. {0}", strMsg);
                    Dispatcher.BeginInvoke(new Action(() => ExitWithMessage("startWindowStartServiceFailed")));
                    return;
                }

                // Message 1008 (components registered) also loads the list; this loop covers a core
                // that was already running.
                DateTime begin = DateTime.Now;
                while (!windowsManger.IsSolutionInited() && !windowsManger.InitSolution())
                {
                    if ((DateTime.Now - begin).TotalMilliseconds > _solutionWaitTime)
                    {
                        Dispatcher.BeginInvoke(new Action(() => ExitWithMessage("startWindowLoadSolutionFailed")));
                        return;
                    }
                    SetStatus("startWindowLoadSolution", string.Format(" {0}/{1}", windowsManger.GetEnableComponentCout(), windowsManger.GetTotalComponentCout()));
                    Thread.Sleep(1000);
                }
                // The menu shows the set/cancel password entries from this, so it is known before
                // MainWindow builds the menu.
                windowsManger.CheckLogin();
                Dispatcher.BeginInvoke(new Action(OpenMainWindow));
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                Dispatcher.BeginInvoke(new Action(() => ExitWithMessage("startWindowStartServiceFailed")));
            }
        }

        /// <summary>
        /// UI thread: the solution choice when the core has no current one, the configs of that
        /// solution, then the main window.
        /// </summary>
        private void OpenMainWindow()
        {
            try
            {
                WindowsManger windowsManger = SingleInstance<WindowsManger>.GetInstance();
                if (windowsManger.GetSolution() == null)
                {
                    StartupWindow startupWindow = new StartupWindow("", windowsManger.GetSolutionList(), false);
                    startupWindow.ShowDialog();
                    string solutionName = startupWindow.GetSelectSol();
                    // Closing the chooser without a choice ends the client.
                    if (string.IsNullOrEmpty(solutionName))
                    {
                        Exit();
                        return;
                    }
                    if (!windowsManger.SetSolutionId(solutionName))
                    {
                        ExitWithMessage("startWindowLoadSolutionFailed");
                        return;
                    }
                }

                windowsManger.InitSysConfig();

                _mainWindow = new MainWindow();
                _mainWindow.Closing += MainWindow_Closing;
                _mainWindow.Closed += MainWindow_Closed;
                Application.Current.MainWindow = _mainWindow;
                _mainWindow.Show();
                // Hiding ends App's ShowDialog; this window stays open until the teardown.
                Hide();
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                Exit();
            }
        }

        /// <summary>
        /// Asks before closing unless the close was requested from outside (window message, lost
        /// bus connection, dongle error), which clears WindowsManger.NeedConfirm. Minimize keeps the
        /// client running.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            if (!WindowsManger.NeedConfirm)
            {
                return;
            }
            bool isExit = false;
            CloseConfirmWindow window = new CloseConfirmWindow(() => isExit = true, () => _mainWindow.WindowState = WindowState.Minimized);
            DialogHelper.ShowDialog(window, _mainWindow);
            e.Cancel = !isExit;
        }

        private void MainWindow_Closed(object sender, EventArgs e)
        {
            Exit();
        }

        private void ExitWithMessage(string resourceKey)
        {
            MessageWindow messageWindow = new MessageWindow(GetText(resourceKey), false)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Topmost = true
            };
            messageWindow.ShowDialog();
            Exit();
        }

        /// <summary>
        /// 退出: main window, message thread and page timers, outputs, bus client and service, the
        /// helper programs, the licence; then this window closes and the application ends.
        /// </summary>
        private void Exit()
        {
            try
            {
                if (_mainWindow != null)
                {
                    _mainWindow.DeInit();
                }
                SingleInstance<WindowsManger>.GetInstance().DeInit();
                SingleInstance<OutputManger>.GetInstance().CloseOutput();
                if (_serverUtils != null)
                {
                    CMComponentServerUtils.DeInitComponentSDK();
                    _serverUtils.DeInit();
                }
                SingleInstance<ProcessHelper>.GetInstance().KillProcess("Bcd_MBoxClick");
                SingleInstance<ProcessHelper>.GetInstance().KillProcess("CMDebugInfoClient");
                SingleInstance<SoftEncryptUtils>.GetInstance().DeInit();
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            SingleInstance<Logger>.GetInstance().log.Warn("stop running.");
            Close();
        }

        /// <summary>
        /// The text is looked up on the UI thread, which owns the application resources.
        /// </summary>
        private void SetStatus(string resourceKey, string suffix)
        {
            Dispatcher.BeginInvoke(new Action(() => textStatus.Text = GetText(resourceKey) + suffix));
        }

        private static string GetText(string resourceKey)
        {
            return SingleInstance<LanguageResources>.GetInstance().GetResourceStr(resourceKey);
        }
    }
}
