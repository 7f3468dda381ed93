using CodeMasterCli.Model;
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Model.WindowsModule;
using CodeMasterCli.Utils;

namespace CodeMasterCli.ViewModel
{
    /// <summary>
    /// 菜单页面数据: system state shown in the menu bar and the UI language.
    /// </summary>
    public class MenuPageModel : ModelBase
    {
        private int _cpuUsageInt;
        private int _memoryUsageInt;
        private string _memoryUsage = string.Empty;
        private int _languageId;

        public MenuPageModel(LanguageResources.LanguageTypeEnum currentLanguage)
        {
            _languageId = (int)currentLanguage;
        }

        /// <summary>
        /// CPU使用率(%)
        /// </summary>
        public int CpuUsageInt
        {
            get { return _cpuUsageInt; }
            set { _cpuUsageInt = value; RaisePropertyChanged("CpuUsageInt"); }
        }

        /// <summary>
        /// 内存使用率(%)
        /// </summary>
        public int MemoryUsageInt
        {
            get { return _memoryUsageInt; }
            set { _memoryUsageInt = value; RaisePropertyChanged("MemoryUsageInt"); }
        }

        /// <summary>
        /// 内存使用文本, e.g. "48%\r\n7.6/15.9 GB".
        /// </summary>
        public string MemoryUsage
        {
            get { return _memoryUsage; }
            set { _memoryUsage = value; RaisePropertyChanged("MemoryUsage"); }
        }

        /// <summary>
        /// 界面语言 (LanguageTypeEnum value). Setting it switches the language: the dictionary is
        /// loaded, the choice is saved in OthersConfig for the next start, and the main page and the
        /// other programs are told.
        /// </summary>
        public int LanguageId
        {
            get { return _languageId; }
            set
            {
                _languageId = value;
                SingleInstance<LanguageResources>.GetInstance().MergeResource(value);
                SingleInstance<WindowsManger>.GetInstance().OthersConfig.Language = value;
                SingleInstance<WindowsManger>.GetInstance().SwitchLanguage(value, true);
                RaisePropertyChanged("LanguageId");
            }
        }
    }
}
