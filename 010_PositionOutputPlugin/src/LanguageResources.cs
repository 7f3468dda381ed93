/*
 * Holds a single `ResourceDictionary` that is shared by the whole process and reached through
 * `SingleInstance`. The dictionary's source is pointed at a packed XAML string file for the chosen
 * language. Windows that merge `ResourceDic` all share this one object, so changing its source
 * through `MergeResource` affects each of them. `GetResource` looks up a single entry and falls
 * back to the key itself.
 */
using System;
using System.Linq;
using IPluginProtocol;
using PriteNex.Common;
using System.Windows;

namespace PositionOutputPlugin
{
    public class LanguageResources : SingleInstance<LanguageResources>
    {
        public ResourceDictionary ResourceDic { get => _resourceDictionary; }
        /// <summary>
        /// The unmatched default, and any failure to load, fall back to or leave the English path,
        /// because languageUri starts out as the English URI.
        /// </summary>
        public void MergeResource(LanguageTypeEnum type)
        {
            try
            {
                string languageUri = _languageEn;
                switch (type)
                {
                    case LanguageTypeEnum.zh_CN:
                        languageUri = _languageZh;
                        break;
                    case LanguageTypeEnum.en_US:
                        languageUri = _languageEn;
                        break;
                    case LanguageTypeEnum.corean:
                        languageUri = _languageCorean;
                        break;
                    case LanguageTypeEnum.traditional:
                        languageUri = _languageTraditional;
                        break;
                    case LanguageTypeEnum.vietnam:
                        languageUri = _languageVietnam;
                        break;
                    default:
                        break;
                }

                // Setting `Source` on the same dictionary object replaces its contents in place.
                // Windows that merged it therefore pick up the new strings without being merged
                // again.
                _resourceDictionary.Source = new Uri(languageUri, UriKind.RelativeOrAbsolute);
            }
            catch(Exception ec)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").Error(ec);
            }
        }

        /// <summary>
        /// A missing key comes back as the key text itself, so callers always get something they
        /// can display. For example, `GetResource("SaveFailed")` returns "SaveFailed" when the key
        /// is absent.
        /// </summary>
        public object GetResource(string resourceName)
        {
            if (!_resourceDictionary.Contains(resourceName))
            {
                return resourceName;
            }

            return _resourceDictionary[resourceName];
        }

        private string _languageEn = @"pack://application:,,,/PositionOutputPlugin;component/Languages/StringResource.en_US.xaml";
        private string _languageZh = @"pack://application:,,,/PositionOutputPlugin;component/Languages/StringResource.zh_CN.xaml";
        private string _languageCorean = @"pack://application:,,,/PositionOutputPlugin;component/Languages/StringResource.corean.xaml";
        private string _languageTraditional = @"pack://application:,,,/PositionOutputPlugin;component/Languages/StringResource.traditional.xaml";
        private string _languageVietnam = @"pack://application:,,,/PositionOutputPlugin;component/Languages/StringResource.vietnam.xaml";
        private ResourceDictionary _resourceDictionary = new ResourceDictionary(); 
    }
}
