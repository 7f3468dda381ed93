/*
 * Holds one ResourceDictionary shared by the plugin's windows and points it at the XAML string
 * table for the selected language. ConfigWindow merges this dictionary and ShowStatusWindow
 * assigns it as its own resources, so a reload through MergeResource changes the strings available
 * to both. GetResource looks up a single entry and falls back to the key.
 */
using System.Windows;
using System;

namespace UdpOutputPlugin
{
    /// <summary>
    /// Derives from the SingleInstance helper, and the windows reach it through
    /// SingleInstance&lt;LanguageResources&gt;.GetInstance().
    /// </summary>
    public class LanguageResources : PriteNex.Common.SingleInstance<LanguageResources>
    {
        /// <summary>
        /// Pack URIs of XAML dictionaries compiled into this assembly, one per supported enum
        /// member.
        /// </summary>
        private string _languageEn = "pack://application:,,,/UdpOutputPlugin;component/Languages/StringResource.en_US.xaml";
        private string _languageZh = "pack://application:,,,/UdpOutputPlugin;component/Languages/StringResource.zh_CN.xaml";
        private string _languageCorean = "pack://application:,,,/UdpOutputPlugin;component/Languages/StringResource.corean.xaml";
        private string _languageTraditional = "pack://application:,,,/UdpOutputPlugin;component/Languages/StringResource.traditional.xaml";
        private string _languageVietnam = "pack://application:,,,/UdpOutputPlugin;component/Languages/StringResource.vietnam.xaml";

        /// <summary>
        /// Created once and never replaced, so every holder of ResourceDic sees the new strings
        /// after a reload.
        /// </summary>
        private ResourceDictionary _resourceDictionary = new ResourceDictionary();
        public ResourceDictionary ResourceDic
        {
            get
            {
                return _resourceDictionary;
            }
        }

        public void MergeResource(IPluginProtocol.LanguageTypeEnum type)
        {
            try
            {
                // English is the starting value, so enum values with no case below fall back to
                // it.
                string language = _languageEn;

                switch (type)
                {
                    case IPluginProtocol.LanguageTypeEnum.zh_CN:
                        {
                            language = _languageZh;
                            break;
                        }
                    case IPluginProtocol.LanguageTypeEnum.en_US:
                        {
                            language = _languageEn;
                            break;
                        }
                    case IPluginProtocol.LanguageTypeEnum.corean:
                        {
                            language = _languageCorean;
                            break;
                        }
                    case IPluginProtocol.LanguageTypeEnum.traditional:
                        {
                            language = _languageTraditional;
                            break;
                        }
                    case IPluginProtocol.LanguageTypeEnum.vietnam:
                        {
                            language = _languageVietnam;
                            break;
                        }
                }

                // Setting Source reloads the dictionary from the chosen file; a load failure is
                // logged and not rethrown.
                _resourceDictionary.Source = new Uri(language, UriKind.RelativeOrAbsolute);
            }
            catch (Exception expt)
            {
                PriteNex.Common.SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexUdpPlugin").Error(expt);
            }
        }

        public object GetResource(string resourceName)
        {
            // A missing key returns the key text itself, so GetResource("abc") returns "abc" when
            // the table has no such entry.
            if (_resourceDictionary.Contains(resourceName) == false)
            {
                return resourceName;
            }
            return _resourceDictionary[resourceName];
        }
    }
}
