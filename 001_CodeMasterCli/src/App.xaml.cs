/*
 * Bootstraps the WPF client in three stages. The constructor points the working directory at the
 * executable's folder, hands the application to the language resources and hooks the startup and
 * global exception handlers. Run then reads install data from the registry, choosing the 64-bit or
 * 32-bit view through GetOSBit, and loads other config and one language resource set before
 * calling base.Run. Base.Run raises Startup, so App_Startup runs only after that language choice;
 * it lets a single process through a named mutex, initialises soft encryption and shows the start
 * window modally, logging every failure rather than rethrowing it.
 */
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Model.WindowsModule;
using CodeMasterCli.Utils;
using CodeMasterCli.Windows;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace CodeMasterCli
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Held in a field so the named mutex stays referenced while the application runs; as a
        /// local it could be collected and its name released, letting a second instance pass the
        /// check.
        /// </summary>
        private Mutex mutex;
        public App()
        {
            // Cuts the executable's full path at the last backslash, so a path ending in
            // \bin\client.exe leaves the folder ending in \bin; relative paths used later resolve
            // there wherever the process was launched from.
            Environment.CurrentDirectory = Process.GetCurrentProcess().MainModule.FileName.Remove(Process.GetCurrentProcess().MainModule.FileName.LastIndexOf("\\"));
            //加载线性资源
            SingleInstance<LanguageResources>.GetInstance().SetAppInstance(this);

            //异常处理
            this.Startup += new StartupEventHandler(App_Startup);
            // UI-thread exceptions are logged and marked handled, unobserved task exceptions are
            // logged and marked observed, and exceptions from other threads are logged before a
            // component client is torn down.
            Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        /// <summary>
        /// 启动响应事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void App_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                bool createNew;
                // Asks for initial ownership of the named mutex; createNew comes back false when a
                // mutex with this name already exists, which is how a second instance is detected.
                mutex = new Mutex(true, "CMCodeMasterClient", out createNew);
                if (!createNew)
                {
                    // A second launch only shows the localized message and opens no start window;
                    // ShowDialog blocks until the user dismisses it.
                    string message = SingleInstance<LanguageResources>.GetInstance().GetResource("ProcessStartErr").ToString();
                    var messageWindow = new MessageWindow(message, false)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                        Topmost = true
                    };
                    messageWindow.ShowDialog();
                }
                else
                {
                    CommonFunctionUtils.ResetEnvironment();

                    //初始化软加密信息
                    if (!SingleInstance<SoftEncryptUtils>.GetInstance().Init())
                    {
                        //反初始化软加密
                        SingleInstance<SoftEncryptUtils>.GetInstance().DeInit();
                        // If soft-encryption init fails, it is torn down and no window is opened.
                        // No window ever closes then, so the application is ended here.
                        SingleInstance<Logger>.GetInstance().log.Error("licence check failed.");
                        Shutdown();
                        return;
                    }

                    SingleInstance<Logger>.GetInstance().log.Warn("start running.");
                    // Shown modally, so App_Startup does not return until the start window closes.
                    StartWindow startWindow = new StartWindow();
                    startWindow.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // A failure at any step above is only logged, so it never escapes the Startup
                // event and no window is opened after the failing step.
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// 异常处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                SingleInstance<Logger>.GetInstance().log.Error(e.ExceptionObject);
                ComponentUtils.CMComponentServerUtils componentClient = new ComponentUtils.CMComponentServerUtils();
                componentClient.DeInit();
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// 异常处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                SingleInstance<Logger>.GetInstance().log.Error(e.Exception);
                // Marking it handled keeps the dispatcher running instead of letting the exception
                // end the application.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// 异常处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            try
            {
                SingleInstance<Logger>.GetInstance().log.Error(e.Exception);
                // Marking it observed after logging keeps the runtime from applying its escalation
                // policy to this exception.
                e.SetObserved();
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Declared with new, so it hides Application.Run and takes effect when called through an
        /// App reference; it prepares registry, config and language state, then delegates to
        /// base.Run and returns its exit code.
        /// </summary>
        public new int Run()
        {
            try
            {
                //获取操作系统位数
                int osBit = GetOSBit();
                //获取软件默认语言以及加密类型
                string defaltLanguage = string.Empty;
                // With osBit 64 this gives
                // SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\, otherwise the
                // same path without Wow6432Node; the product key name is appended below, trying
                // the first name and then the fallback.
                string subKey = string.Format(@"SOFTWARE{0}\Microsoft\Windows\CurrentVersion\Uninstall\",osBit == 64 ? @"\Wow6432Node" : "");
                Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subKey + "CodeMaster");
                if (regKey == null)
                {
                    //兼容旧版
                    regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subKey + "CodePlatform");
                }

                if (regKey == null)
                {
                    // Without the key, soft encryption is off, the language text stays empty
                    // (which selects resource set 0 below) and SoftVertion is left unset.
                    SingleInstance<Logger>.GetInstance().log.Error("Can't find registry key.");
                    WindowsManger.IsSoftEncrypt = false;
                }
                else
                {
                    defaltLanguage = (string)regKey.GetValue("Foreign", "");
                    if (string.IsNullOrEmpty(defaltLanguage))
                    {
                        defaltLanguage = (string)regKey.GetValue("Language", "");
                    }

                    string dogType = (string)regKey.GetValue("DogType", "0");
                    WindowsManger.IsSoftEncrypt = dogType == "1";//SDODog="0" , JFBDog="1" "SDODog"=0, "JFBDog"=1, "GenieBdog"=1,

                    string displayVersion = (string)regKey.GetValue("DisplayVersion", "");
                    string clientVersion = (string)regKey.GetValue("ClientVersion", "");

                    // DisplayVersion 2.1 with ClientVersion 305 yields V2.1 Build305; missing
                    // values leave empty parts, giving V Build.
                    WindowsManger.SoftVertion = string.Format("V{0} Build{1}", displayVersion, clientVersion);
                }

                //其他配置
                SingleInstance<WindowsManger>.GetInstance().InitOthersConfig();

                int foreign = 0;
                int.TryParse(defaltLanguage, out foreign);
                // Foreign 3 with a saved Language of 0 merges set 3, and with a saved Language of
                // 2 merges set 2; English with nothing saved merges set 1, because the failed
                // parse left foreign at 0; an empty or other text merges set 0.
                if (defaltLanguage == "English"//兼容旧版
                    || foreign > 0)
                {
                    if (SingleInstance<WindowsManger>.GetInstance().OthersConfig.Language < 1)//从未使用过直接使用原配置
                    {
                        SingleInstance<LanguageResources>.GetInstance().MergeResource(foreign > 0 ? foreign : 1);
                    }
                    else
                    {
                        SingleInstance<LanguageResources>.GetInstance().MergeResource(SingleInstance<WindowsManger>.GetInstance().OthersConfig.Language);
                    }
                }
                else
                {
                    SingleInstance<LanguageResources>.GetInstance().MergeResource(0);
                }

                // base.Run starts the dispatcher loop and raises Startup, so App_Startup sees the
                // language merged above.
                return base.Run();
            }
            catch (Exception ex)
            {
                // Any exception before base.Run, including a registry value that is not a string
                // failing its cast, is logged and Run returns 0 without starting the application.
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }

            return 0;
        }

        /// <summary>
        /// 获取操作系统位数
        /// </summary>
        /// <returns></returns>
        private int GetOSBit()
        {
            System.Management.ManagementObjectSearcher searcher = null;
            try
            {
                string addressWidth = string.Empty;
                System.Management.ConnectionOptions mConn = new System.Management.ConnectionOptions();
                System.Management.ManagementScope ms = new System.Management.ManagementScope("\\\\localhost", mConn);
                System.Management.ObjectQuery query = new System.Management.ObjectQuery("select AddressWidth from Win32_Processor");
                searcher = new System.Management.ManagementObjectSearcher(ms, query);
                System.Management.ManagementObjectCollection moc = searcher.Get();
                foreach (System.Management.ManagementObject mo in moc)
                {
                    addressWidth = mo["AddressWidth"].ToString();
                }
                // The loop keeps the AddressWidth of the last processor row. With no rows the text
                // is still empty, so int.Parse throws and the catch returns 64, as it does for any
                // WMI failure; that default selects the Wow6432Node path in Run.
                return int.Parse(addressWidth); ;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return 64;
            }
            finally
            {
                if (searcher != null)
                {
                    searcher.Dispose();
                }
            }
        }
    }
}
