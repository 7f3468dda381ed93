/*
 * A shared single instance holding one WPF ResourceDictionary of UI strings for this plugin.
 * MergeResource points the dictionary at the pack URI of a language's XAML file. Windows take
 * ResourceDic as their Resources, as ShowStatusWindow does, and GetResource looks up single keys
 * with a fallback.
 */
using System;
using System.Windows;
using PriteNex.Common;

namespace GPIOControlPlugin
{
    public class LanguageResources : SingleInstance<LanguageResources>
    {
        private const string LogName = "PriteNexGPIOPlugin";

        private string _languageEn = "pack://application:,,,/GPIOControlPlugin;component/Languages/StringResource.en_US.xaml";
        private string _languageZh = "pack://application:,,,/GPIOControlPlugin;component/Languages/StringResource.zh_CN.xaml";
        private string _languageCorean = "pack://application:,,,/GPIOControlPlugin;component/Languages/StringResource.corean.xaml";
        private string _languageTraditional = "pack://application:,,,/GPIOControlPlugin;component/Languages/StringResource.traditional.xaml";
        private string _languageVietnam = "pack://application:,,,/GPIOControlPlugin;component/Languages/StringResource.vietnam.xaml";
        /// <summary>
        /// One dictionary object for all callers; MergeResource swaps its Source rather than
        /// creating a new dictionary.
        /// </summary>
        private ResourceDictionary _resourceDictionary = new ResourceDictionary();

        public ResourceDictionary ResourceDic
        {
            get { return _resourceDictionary; }
        }

        /// <summary>
        /// The URI starts as English, so any enum value without a case also loads English. A failed
        /// load is logged and does not reach the caller.
        /// </summary>
        public void MergeResource(IPluginProtocol.LanguageTypeEnum type)
        {
            try
            {
                string uri = _languageEn;
                switch (type)
                {
                    case IPluginProtocol.LanguageTypeEnum.zh_CN:
                        uri = _languageZh;
                        break;
                    case IPluginProtocol.LanguageTypeEnum.en_US:
                        uri = _languageEn;
                        break;
                    case IPluginProtocol.LanguageTypeEnum.corean:
                        uri = _languageCorean;
                        break;
                    case IPluginProtocol.LanguageTypeEnum.traditional:
                        uri = _languageTraditional;
                        break;
                    case IPluginProtocol.LanguageTypeEnum.vietnam:
                        uri = _languageVietnam;
                        break;
                }
                _resourceDictionary.Source = new Uri(uri, System.UriKind.RelativeOrAbsolute);
            }
            catch (Exception e)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log(LogName).Error(e);
            }
        }
        /// <summary>
        /// A missing key returns the key itself instead of null. For example, GetResource("x") with
        /// no "x" entry returns "x", so an untranslated string shows its key.
        /// </summary>
        public object GetResource(string resourceName)
        {
            if (!_resourceDictionary.Contains(resourceName))
            {
                return resourceName;
            }
            else
            {
                return _resourceDictionary[resourceName];
            }
        }
    }
}
