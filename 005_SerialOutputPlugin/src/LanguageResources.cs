/*
 * Holds one ResourceDictionary of localized strings and points it at the XAML file for a chosen
 * language. MergeResource loads the file, and GetResource looks up single entries.
 * ConfigWindow.SwitchLanguage merges ResourceDic into its window through
 * SingleInstance<LanguageResources>.GetInstance(). Because the same dictionary object is shared,
 * calling MergeResource changes what that object holds for every place it is merged.
 */
using System;
using System.Windows;
using PriteNex.Common;
using IPluginProtocol;

namespace SerialOutputPlugin
{
    public class LanguageResources: SingleInstance<LanguageResources>
    {
        /// <summary>
        /// Pack URIs to XAML dictionaries compiled into the SerialOutputPlugin assembly, one per
        /// supported language.
        /// </summary>
        string _languageEn = @"pack://application:,,,/SerialOutputPlugin;component/Languages/StringResource.en_US.xaml";
        string _languageZh = @"pack://application:,,,/SerialOutputPlugin;component/Languages/StringResource.zh_CN.xaml";
        string _languageCorean = @"pack://application:,,,/SerialOutputPlugin;component/Languages/StringResource.corean.xaml";
        string _languageTraditional = @"pack://application:,,,/SerialOutputPlugin;component/Languages/StringResource.traditional.xaml";
        string _languageVietnam = @"pack://application:,,,/SerialOutputPlugin;component/Languages/StringResource.vietnam.xaml";

        ResourceDictionary _resourceDictionary = new ResourceDictionary();

        public ResourceDictionary ResourceDic
        {
            get { return _resourceDictionary; }
        }

        public void MergeResource(LanguageTypeEnum type)
        {
            try
            {
                // English is the fallback for any enum value that the switch does not list.
                string filePath = _languageEn;
                switch (type)
                {
                    case LanguageTypeEnum.zh_CN:
                        filePath = _languageZh;
                        break;

                    case LanguageTypeEnum.en_US:
                        filePath = _languageEn;
                        break;

                    case LanguageTypeEnum.corean:
                        filePath = _languageCorean;
                        break;

                    case LanguageTypeEnum.traditional:
                        filePath = _languageTraditional;
                        break;

                    case LanguageTypeEnum.vietnam:
                        filePath = _languageVietnam;
                        break;
                }

                // Setting Source loads the dictionary's entries from the chosen file; a load
                // failure is only logged.
                _resourceDictionary.Source = new Uri(filePath, UriKind.RelativeOrAbsolute);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").Error(ex);
            }
        }

        /// <summary>
        /// 获取资源
        /// </summary>
        public object GetResource(string resourceName)
        {
            // A missing key returns the key itself, so an absent entry shows its name rather than
            // null.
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
