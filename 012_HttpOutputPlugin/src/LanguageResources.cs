/*
 * Keeps one ResourceDictionary for the HTTP plug-in's strings and points it at the language file
 * chosen by MergeResource. GetResource reads from that dictionary and falls back to the key
 * itself. Before the first successful MergeResource, every lookup therefore returns its key.
 * ResourceDic exposes that same dictionary instance rather than a copy.
 */
using System;
using System.Windows;
using IPluginProtocol;

namespace HttpOutputPlugin
{
    public class LanguageResources : PriteNex.Common.SingleInstance<LanguageResources>
    {
        #region 变量

        private ResourceDictionary _resourceDictionary = new ResourceDictionary();

        public ResourceDictionary ResourceDic
        {
            get { return _resourceDictionary; }
        }

        public void MergeResource(IPluginProtocol.LanguageTypeEnum type)
        {
            try
            {
                // English is the fallback: any value outside the five listed cases keeps this
                // path.
                string skinFile = _languageEn;
                switch (type)
                {
                    case IPluginProtocol.LanguageTypeEnum.zh_CN:
                        skinFile = _languageZh;
                        break;
                    case IPluginProtocol.LanguageTypeEnum.en_US:
                        skinFile = _languageEn;
                        break;
                    case IPluginProtocol.LanguageTypeEnum.corean:
                        skinFile = _languageCorean;
                        break;
                    case IPluginProtocol.LanguageTypeEnum.traditional:
                        skinFile = _languageTraditional;
                        break;
                    case IPluginProtocol.LanguageTypeEnum.vietnam:
                        skinFile = _languageVietnam;
                        break;
                }
                // Setting Source replaces the dictionary's entries with those from the pack URI, a
                // XAML file built into the HttpOutputPlugin assembly; a load failure is logged,
                // not rethrown.
                _resourceDictionary.Source = new Uri(skinFile, UriKind.RelativeOrAbsolute);
            }
            catch (Exception ex)
            {
                PriteNex.Common.SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexHttpPlugin").Error(ex);
            }
        }

        #endregion
        /// <summary>
        /// These are instance field initializers, so they are set at construction, before
        /// MergeResource can read them, even though they appear after it.
        /// </summary>
        string _languageEn = @"pack://application:,,,/HttpOutputPlugin;component/Languages/StringResource.en_US.xaml";
        string _languageZh = @"pack://application:,,,/HttpOutputPlugin;component/Languages/StringResource.zh_CN.xaml";
        string _languageCorean = @"pack://application:,,,/HttpOutputPlugin;component/Languages/StringResource.corean.xaml";
        string _languageTraditional = @"pack://application:,,,/HttpOutputPlugin;component/Languages/StringResource.traditional.xaml";
        string _languageVietnam = @"pack://application:,,,/HttpOutputPlugin;component/Languages/StringResource.vietnam.xaml";

        #region 接口
        public object GetResource(string resourceName)
        {
            if (!_resourceDictionary.Contains(resourceName))
            {
                return resourceName;
            }
            // Returns the stored object without conversion, so callers that need text call
            // ToString on it.
            return _resourceDictionary[resourceName];
        }
        #endregion

    }
}
