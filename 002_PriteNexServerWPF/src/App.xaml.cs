using IPluginProtocol;
using log4net.Config;
using PriteNex.Common;
using PriteNexServerWPF.Model;
using PriteNexServerWPF.Utils;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace PriteNexServerWPF
{
    /// <summary>
    /// App.xaml 的交互逻辑. The gateway has no main window: it runs until the bus connection is
    /// lost (or the process is ended); the config window is shown on the client's request.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Kept as a field so the named mutex stays open for the whole life of the app, not just
        /// during Startup.
        /// </summary>
        private Mutex mutex;
        private bool _isFirstInstance = false;

        public App()
        {
            // 日志配置 (beside the exe)
            XmlConfigurator.Configure(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config")));

            // The plugins' native modules are named .\Components\PriteNexServer\Plugins\..., so the
            // working directory is the root two levels above the exe.
            ResetEnvironment();

            //加载语言资源
            SingleInstance<LanguageResources>.GetInstance().SetAppInstance(this);

            //异常处理
            // These three handlers cover UI-thread exceptions, faulted tasks whose exceptions were
            // never observed, and exceptions on any other thread.
            this.DispatcherUnhandledException += Current_DispatcherUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        /// <summary>
        /// 启动: a second copy ends at once; the first initialises the gateway.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            try
            {
                mutex = new Mutex(true, "CMPriteNexServer", out _isFirstInstance);
                if (!_isFirstInstance)
                {
                    SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Warn("gateway is already running.");
                    Shutdown();
                    return;
                }

                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Warn("start running.");
                SingleInstance<LanguageResources>.GetInstance().MergeResource((int)LanguageTypeEnum.zh_CN);
                SingleInstance<GatewayServerManager>.GetInstance().Init();
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }
        }

        /// <summary>
        /// 退出
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                if (_isFirstInstance)
                {
                    SingleInstance<GatewayServerManager>.GetInstance().DeInit();
                    mutex.ReleaseMutex();
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }
            base.OnExit(e);
        }

        //根据安装目录，初始化当前目录
        private static void ResetEnvironment()
        {
            try
            {
                // BaseDirectory ends in a separator, so GetParent returns the base directory
                // itself. The working directory then becomes two levels above it:
                // <root>\Components\PriteNexServer\ gives <root>.
                DirectoryInfo exeDir = Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory);
                Environment.CurrentDirectory = exeDir.Parent.Parent.FullName;
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).DebugFormat("Environment:{0}", Environment.CurrentDirectory);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }
        }

        /// <summary>
        /// Writes a dump beside the exe, named after the time.
        /// </summary>
        private static void WriteMiniDump()
        {
            try
            {
                string dmpFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"{CGatewayConfig.ModuleName}_{DateTime.Now:yyyyMMddHHmmss}.dmp");
                MiniDumpUtils.TryWriteMiniDump(dmpFile, MiniDumpType.Normal);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }
        }

        /// <summary>
        /// 异常处理
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(e.ExceptionObject);
                WriteMiniDump();
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }
        }

        /// <summary>
        /// 异常处理
        /// </summary>
        private void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(e.Exception);
                WriteMiniDump();
                // Marking the exception handled keeps the gateway running after it is logged.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }
        }

        /// <summary>
        /// 异常处理
        /// </summary>
        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            try
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(e.Exception);
                // Marks the task exception observed so it is not escalated when the task is
                // finalized.
                e.SetObserved();
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }
        }
    }
}
