/*
 * Singleton that owns one ResourceDictionary of localized strings shared by the plugin's windows.
 * MergeResource points that dictionary at the pack URI of a XAML string file chosen by language.
 * The windows merge or assign the same instance. GetResource looks up a key and falls back to the
 * key text itself when no entry exists.
 */
using System;
using System.Linq;
using System.Windows;

namespace WindowsOutputPlugin
{
    public class LanguageResources : PriteNex.Common.SingleInstance<LanguageResources>
    {
        private string _languageEn = @"pack://application:,,,/WindowsOutputPlugin;component/Languages/StringResource.en_US.xaml";
        private string _languageZh = @"pack://application:,,,/WindowsOutputPlugin;component/Languages/StringResource.zh_CN.xaml";
        private string _languageCorean = @"pack://application:,,,/WindowsOutputPlugin;component/Languages/StringResource.corean.xaml";
        private string _languageTraditional = @"pack://application:,,,/WindowsOutputPlugin;component/Languages/StringResource.traditional.xaml";
        private string _languageVietnam = @"pack://application:,,,/WindowsOutputPlugin;component/Languages/StringResource.vietnam.xaml";

        /// <summary>
        /// One instance for the singleton's lifetime. MergeResource changes its Source instead of
        /// replacing it, so references already handed out stay the same object.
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
                // Defaults to English, so any enum value not listed in the switch below still
                // loads the English strings.
                string languageUri = _languageEn;
                switch (type)
                {
                    case IPluginProtocol.LanguageTypeEnum.zh_CN:
                        languageUri = _languageZh;
                        break;
                    case IPluginProtocol.LanguageTypeEnum.en_US:
                        languageUri = _languageEn;
                        break;
                    case IPluginProtocol.LanguageTypeEnum.corean:
                        languageUri = _languageCorean;
                        break;
                    case IPluginProtocol.LanguageTypeEnum.traditional:
                        languageUri = _languageTraditional;
                        break;
                    case IPluginProtocol.LanguageTypeEnum.vietnam:
                        languageUri = _languageVietnam;
                        break;
                }
                // Setting Source loads the XAML file. A bad or missing resource throws, and the
                // exception is logged and not rethrown.
                _resourceDictionary.Source = new Uri(languageUri, UriKind.RelativeOrAbsolute);
            }
            catch (Exception exp)
            {
                PriteNex.Common.SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexWindowsPlugin").Error(exp);
            }
        }

        public object GetResource(string resourceName)
        {
            // A missing key returns the key itself, so GetResource("Save") gives "Save" when no
            // translation exists.
            if (_resourceDictionary.Contains(resourceName))
            {
                return _resourceDictionary[resourceName];
            }
            else
            {
                return resourceName;
            }
        }
    }
}
