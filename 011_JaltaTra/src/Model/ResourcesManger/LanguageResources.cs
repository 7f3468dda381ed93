using JaltaTra.Utils;
using System;
using System.Windows;

namespace JaltaTra.Model.ResourcesManger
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

        // Reference to derived class  
        private App m_application;

        /// <summary>
        /// Must run before the other methods. Until then MergeResource returns early, and
        /// GetResource hands back the key itself.
        /// </summary>
        public void SetAppInstance(App app)
        {
            m_application = app;
        }

        /// <summary>
        /// 合并资源
        /// </summary>
        /// <param name="language">语言类型</param>
        public void MergeResource(LanguageTypeEnum language)
        {
            // Any value outside LanguageTypeEnum is still stored in CurrentLanguage, but it loads
            // the zh_CN file.
            try
            {
                if (m_application == null || m_application.Resources == null)
                {
                    return;
                }

                CurrentLanguage = language;
                String strFilePath = string.Empty;
                switch (CurrentLanguage)
                {
                    case LanguageTypeEnum.zh_CN:
                        strFilePath = "/Resources/Languages/StringResource.zh_CN.xaml";
                        break;
                    case LanguageTypeEnum.en_Us:
                        strFilePath = "/Resources/Languages/StringResource.en_US.xaml";
                        break;
                    case LanguageTypeEnum.corean:
                        strFilePath = "/Resources/Languages/StringResource.corean.xaml";
                        break;
                    case LanguageTypeEnum.traditional:
                        strFilePath = "/Resources/Languages/StringResource.Traditional.xaml";
                        break;
                    case LanguageTypeEnum.vietnam:
                        strFilePath = "/Resources/Languages/StringResource.vietnam.xaml";
                        break;
                    default:
                        strFilePath = "/Resources/Languages/StringResource.zh_CN.xaml";
                        break;
                }

                // Each call adds another dictionary and removes none. WPF resolves a key from the
                // most recently merged dictionary first, so the newest language takes precedence.
                // The files are compiled into this exe.
                ResourceDictionary dict = new ResourceDictionary();
                dict.Source = new Uri(strFilePath, UriKind.Relative);
                m_application.Resources.MergedDictionaries.Add(dict);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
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
            string strResource = m_application.Resources.Contains(resourceName) ? m_application.Resources[resourceName].ToString() : resourceName;

            return strResource;
        }
    }
}
