/*
 * Holds one shared ResourceDictionary of UI strings for the plugin and reloads it from a packaged
 * XAML file when the language changes. ShowStatusWindow uses this same dictionary object as its
 * resources.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using PriteNex.Common;
using IPluginProtocol;

namespace StandardHttpOutputPlugin
{
    public class LanguageResources : SingleInstance<LanguageResources>
    {
        private string _languageEn = @"pack://application:,,,/StandardHttpOutputPlugin;component/Languages/StringResource.en_US.xaml";
        private string _languageZh = @"pack://application:,,,/StandardHttpOutputPlugin;component/Languages/StringResource.zh_CN.xaml";
        private string _languageCorean = @"pack://application:,,,/StandardHttpOutputPlugin;component/Languages/StringResource.corean.xaml";
        private string _languageTraditional = @"pack://application:,,,/StandardHttpOutputPlugin;component/Languages/StringResource.traditional.xaml";
        private string _languageVietnam = @"pack://application:,,,/StandardHttpOutputPlugin;component/Languages/StringResource.vietnam.xaml";
        
        private ResourceDictionary _resourceDictionary = new ResourceDictionary();

        public ResourceDictionary ResourceDic
        {
            get { return _resourceDictionary;}
        }

        /// <summary>
        /// 切换语言
        /// </summary>
        /// <param name="type"></param>
        public void MergeResource(LanguageTypeEnum type)
        {
            try
            {
                // Starting from English means any language value not listed in the switch falls
                // back to the English strings.
                string source = _languageEn;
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
                // Setting Source reloads the contents of the one dictionary object rather than
                // creating a new one, so every holder of ResourceDic keeps the same reference.
                _resourceDictionary.Source = new Uri(source, UriKind.RelativeOrAbsolute);
            }
            catch (System.Exception error)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexStandardHttpPlugin").Error(error);
            }
        }

        public  object GetResource(string resourceName)
        {
            // A missing key returns the key itself, so callers can display it instead of getting
            // null or an exception.
            if (!_resourceDictionary.Contains(resourceName))
            {
                return resourceName;
            }
            return _resourceDictionary[resourceName];
        }
    }
}
