using IPluginProtocol;
using PriteNex.Common;
using PriteNexServerWPF.Utils;
using System;
using System.Windows;

namespace PriteNexServerWPF.Model
{
    /// <summary>
    /// Loads the UI string dictionary for the chosen language into the App's resources. Nothing
    /// happens until SetAppInstance supplies the application.
    /// </summary>
    public class LanguageResources : SingleInstance<LanguageResources>
    {
        /// <summary>
        /// 当前语言
        /// </summary>
        public LanguageTypeEnum CurrentLanguage;

        private Application m_application;

        /// <summary>
        /// The dictionary merged last; it is replaced on each switch so dictionaries do not pile up.
        /// </summary>
        private ResourceDictionary m_currentDictionary;

        /// <summary>
        /// Must run before the other methods. Until then MergeResource returns early, and the
        /// getters hand back the key itself.
        /// </summary>
        public void SetAppInstance(Application app)
        {
            m_application = app;
        }

        /// <summary>
        /// 合并资源, from the "SwitchLanguage" value of message 20003 ("0" ... "4")
        /// </summary>
        public void MergeResource(string language)
        {
            int nLanguage;
            if (!int.TryParse(language, out nLanguage))
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).WarnFormat("[language={0}] Unsupported language.", language);
                return;
            }

            MergeResource(nLanguage);
        }

        /// <summary>
        /// 合并资源
        /// </summary>
        /// <param name="language">0：中文  1：英语 2：韩语 3：繁体 4：越南语</param>
        public void MergeResource(int language)
        {
            // The number follows LanguageTypeEnum. Any other value is still stored in
            // CurrentLanguage, but it loads the zh_CN file.
            try
            {
                if (m_application == null || m_application.Resources == null)
                {
                    return;
                }

                CurrentLanguage = (LanguageTypeEnum)language;
                string strFileName;
                switch (CurrentLanguage)
                {
                    case LanguageTypeEnum.en_US:
                        strFileName = "StringResource.en_US.xaml";
                        break;
                    case LanguageTypeEnum.corean:
                        strFileName = "StringResource.corean.xaml";
                        break;
                    case LanguageTypeEnum.traditional:
                        strFileName = "StringResource.traditional.xaml";
                        break;
                    case LanguageTypeEnum.vietnam:
                        strFileName = "StringResource.vietnam.xaml";
                        break;
                    default:
                        strFileName = "StringResource.zh_CN.xaml";
                        break;
                }

                ResourceDictionary dict = new ResourceDictionary();
                dict.Source = new Uri($"pack://application:,,,/PriteNexServerWPF;component/Resources/Languages/{strFileName}", UriKind.Absolute);
                if (m_currentDictionary != null)
                {
                    m_application.Resources.MergedDictionaries.Remove(m_currentDictionary);
                }
                m_application.Resources.MergedDictionaries.Add(dict);
                m_currentDictionary = dict;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }
        }

        /// <summary>
        /// 获取资源值
        /// </summary>
        /// <param name="resourceName"></param>
        /// <returns></returns>
        public object GetResource(string resourceName)
        {
            if (m_application == null || m_application.Resources == null)
            {
                return resourceName;
            }

            // An unknown key returns the key text itself, so a missing translation shows its key.
            return m_application.Resources.Contains(resourceName) ? m_application.Resources[resourceName].ToString() : resourceName;
        }
    }
}
