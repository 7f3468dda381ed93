using JaltaTra.Model.ResourcesManger;
using JaltaTra.Utils;
using System;
using System.IO;
using System.Windows;

namespace JaltaTra
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The caller's JSON start parameter {ProcessPath, Language}, passed as the first command-line
        /// argument. It stays "" when none is given, which MainWindow reads as "no external input".
        /// </summary>
        public string ExternalParameter { get; set; } = "";

        public App()
        {
            log4net.Config.XmlConfigurator.Configure(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config")));
            //加载语言资源
            SingleInstance<LanguageResources>.GetInstance().SetAppInstance(this);

            this.Startup += new StartupEventHandler(App_Startup);
        }

        /// <summary>
        /// Runs before StartupUri opens MainWindow, so the parameter is there when its constructor reads it.
        /// </summary>
        void App_Startup(object sender, StartupEventArgs e)
        {
            if (e.Args.Length > 0)
            {
                ExternalParameter = e.Args[0];
            }
        }
    }
}
