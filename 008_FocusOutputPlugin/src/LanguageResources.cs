/*
 * Loads one of five localized string tables from packed XAML files into a single shared
 * ResourceDictionary and looks up entries by key. MergeResource picks a pack URI for the requested
 * language and assigns it as the dictionary's Source. GetResource then reads from whatever table
 * was last loaded. Call MergeResource before lookups; until then the dictionary is empty and every
 * key comes back unchanged.
 */
using System;
using System.Windows;
using PriteNex.Common;
using IPluginProtocol;

namespace FocusOutputPlugin
{
    public class LanguageResources : SingleInstance<LanguageResources>
    {
        private String _languageEn = "pack://application:,,,/FocusOutputPlugin;component/Languages/StringResource.en_US.xaml";
        private String _languageZh = "pack://application:,,,/FocusOutputPlugin;component/Languages/StringResource.zh_CN.xaml";
        private String _languageCorean = "pack://application:,,,/FocusOutputPlugin;component/Languages/StringResource.corean.xaml";
        private String _languageTraditional = "pack://application:,,,/FocusOutputPlugin;component/Languages/StringResource.traditional.xaml";
        private String _languageVietnam = "pack://application:,,,/FocusOutputPlugin;component/Languages/StringResource.vietnam.xaml";

        /// <summary>
        /// One instance is exposed through ResourceDic and reused on every language switch rather
        /// than replaced.
        /// </summary>
        private ResourceDictionary _resourceDictionary = new ResourceDictionary();
        public ResourceDictionary ResourceDic
        {
            get
            {
                return _resourceDictionary;
            }
        }
        public void MergeResource(LanguageTypeEnum type)
        {
            try
            {
                // English is the fallback, so a language value without a case below loads the
                // en_US file.
                String source = _languageEn;
                switch (type)
                {
                    case LanguageTypeEnum.zh_CN:
                        source = _languageZh;
                        break;
                    case LanguageTypeEnum.en_US:
                        source = _languageEn;
                        break;
                    case LanguageTypeEnum.corean:
                        source = _languageCorean;
                        break;
                    case LanguageTypeEnum.traditional:
                        source = _languageTraditional;
                        break;
                    case LanguageTypeEnum.vietnam:
                        source = _languageVietnam;
                        break;
                }

                // Load errors are logged rather than thrown to the caller.
                _resourceDictionary.Source = new Uri(source, UriKind.RelativeOrAbsolute);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").Error(ex);
            }
        }

        public Object GetResource(String resourceName)
        {
            // A missing key returns the key itself, e.g. GetResource("Save") yields "Save".
            if (!_resourceDictionary.Contains(resourceName))
            {
                return resourceName;
            }
            return _resourceDictionary[resourceName];
        }
    }
}
