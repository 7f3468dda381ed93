/*
 * Switches the UI language by merging a per-language XAML string dictionary into the WPF
 * application resources, and reads or writes entries in those resources. It is a singleton through
 * SingleInstance. SetAppInstance has to be called with the App first: until then MergeResource and
 * SetResource do nothing, and both getters hand back the key they were given. MergeResource also
 * records the chosen language in WindowsManger.Language and in CurrentLanguage for the rest of the
 * program.
 */
using CodeMasterCli.Model.WindowsModule;
using CodeMasterCli.Utils;
using System;
using System.Windows;

namespace CodeMasterCli.Model.ResourcesManger
{
    public class LanguageResources : SingleInstance<LanguageResources>
    {
        /// <summary>
        /// 语言类型
        /// </summary>
        public enum LanguageTypeEnum
        {
            /// <summary>
            /// 简体中文
            /// </summary>
            zh_CN = 0,

            /// <summary>
            /// 英文
            /// </summary>
            en_Us = 1,

            /// <summary>
            /// 韩语
            /// </summary>
            corean = 2,

            /// <summary>
            /// 繁体中文
            /// </summary>
            traditional = 3,

            /// <summary>
            /// 越南文
            /// </summary>
            vietnam = 4,
        }

        /// <summary>
        /// 当前语言
        /// </summary>
        public LanguageTypeEnum CurrentLanguage;

        // Reference to derived class  
        private App m_application;

        /// <summary>
        /// Stores the App whose Resources every other method reads and writes. Passing null returns
        /// the class to its do-nothing state.
        /// </summary>
        public void SetAppInstance(App app)
        {
            m_application = app;
        }

        /// <summary>
        /// 合并资源
        /// </summary>
        /// <param name="language">0：中文  1：英语</param>
        public void MergeResource(int language)
        {
            try
            {
                if (m_application == null || m_application.Resources == null)
                {
                    return;
                }

                // Both language fields are set before the file is loaded, so they change even when
                // loading the dictionary fails.
                WindowsManger.Language = language;
                // The int is cast without a range check. For example, 7 leaves CurrentLanguage
                // holding the undefined value 7, and the switch then falls to default and loads
                // the zh_CN file.
                CurrentLanguage = (LanguageTypeEnum)language;
                String strFilePath = string.Empty;
                switch (CurrentLanguage)
                {
                    case LanguageTypeEnum.zh_CN:
                        strFilePath = string.Format("{0}/Resources/Languages/{1}", System.Windows.Forms.Application.StartupPath, "StringResource.zh_CN.xaml");
                        break;
                    case LanguageTypeEnum.en_Us:
                        strFilePath = string.Format("{0}/Resources/Languages/{1}", System.Windows.Forms.Application.StartupPath, "StringResource.en_US.xaml");
                        break;
                    case LanguageTypeEnum.corean:
                        strFilePath = string.Format("{0}/Resources/Languages/{1}", System.Windows.Forms.Application.StartupPath, "StringResource.corean.xaml");
                        break;
                    case LanguageTypeEnum.traditional:
                        strFilePath = string.Format("{0}/Resources/Languages/{1}", System.Windows.Forms.Application.StartupPath, "StringResource.Traditional.xaml");
                        break;
                    case LanguageTypeEnum.vietnam:
                        strFilePath = string.Format("{0}/Resources/Languages/{1}", System.Windows.Forms.Application.StartupPath, "StringResource.vietnam.xaml");
                        break;
                    default:
                        strFilePath = string.Format("{0}/Resources/Languages/{1}", System.Windows.Forms.Application.StartupPath, "StringResource.zh_CN.xaml");
                        break;
                }

                ResourceDictionary dict = new ResourceDictionary();
                dict.Source = new Uri(strFilePath, UriKind.RelativeOrAbsolute);
                // Each call adds another dictionary and removes none. WPF searches merged
                // dictionaries starting from the last one added, so the newest language wins for
                // shared keys, while keys found only in an older file stay visible.
                m_application.Resources.MergedDictionaries.Add(dict);
            }
            catch (Exception ex)
            {
                // A missing file or bad XAML throws before the Add, so it is only logged here and
                // the app keeps its previous strings.
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// 设置资源
        /// </summary>
        /// <param name="resourceName">资源名</param>
        /// <param name="dstObj">资源值</param>
        public void SetResource(string resourceName, object dstObj)
        {
            if (m_application == null || m_application.Resources == null)
            {
                return;
            }
            // Writes into the application's own dictionary, which WPF searches before its merged
            // dictionaries, so this value shadows the same key in any language file.
            m_application.Resources[resourceName] = dstObj;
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

            // Although the return type is object, the result is a string: the found value's
            // ToString text, or the key itself. For example, GetResource("Missing") returns
            // "Missing" when that key is absent.
            return m_application.Resources.Contains(resourceName) ? m_application.Resources[resourceName].ToString() : resourceName;
        }

        public string GetResourceStr(string resourceKey)
        {
            try
            {
                if (m_application == null || m_application.Resources == null)
                {
                    return resourceKey;
                }

                //极小概率会出现m_application.Resources[resourceKey]，为空的情况
                string message = m_application.Resources[resourceKey].ToString();
                // An empty string value also falls back to the key.
                return string.IsNullOrEmpty(message) ? resourceKey : message;
            }
            catch (Exception ex)
            {
                // A missing key makes the indexer return null, so ToString throws and control ends
                // up here. The key is logged and returned as the text.
                SingleInstance<Logger>.GetInstance().log.ErrorFormat("[resourceKey={0}] {1}",resourceKey, ex.Message);
                return resourceKey;
            }
        }
    }
}
