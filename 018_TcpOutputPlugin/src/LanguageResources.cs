/*
 * Holds the single ResourceDictionary of UI strings that the plugin's windows share, loading it
 * from one of five language XAML files chosen by LanguageTypeEnum. MergeResource points the
 * dictionary at a new source, and GetResource looks up a string by key. Callers reach it through
 * SingleInstance<LanguageResources>.GetInstance(), so every caller sees the same dictionary.
 */
using PriteNex.Common;
using IPluginProtocol;
using System;
using System.Linq;
using System.Windows;

namespace TcpOutputPlugin
{
    /// <summary>
    /// 当前界面的多语言资源的整理，便于切换使用
    /// </summary>
    public class LanguageResources : SingleInstance<LanguageResources>
    {
        /// <summary>
        /// Pack URIs of the string resource dictionaries, one for each supported language.
        /// </summary>
        private string _languageEn = @"pack://application:,,,/WeightReceivePlugin1;component/Languages/StringResource.en_US.xaml";
        private string _languageZh = @"pack://application:,,,/WeightReceivePlugin1;component/Languages/StringResource.zh_CN.xaml";
        private string _languageCorean = @"pack://application:,,,/WeightReceivePlugin1;component/Languages/StringResource.corean.xaml";
        private string _languageTraditional = @"pack://application:,,,/WeightReceivePlugin1;component/Languages/StringResource.traditional.xaml";
        private string _languageVietnam = @"pack://application:,,,/WeightReceivePlugin1;component/Languages/StringResource.vietnam.xaml";

        /// <summary>
        /// Created once and kept for the object's life. MergeResource only changes its Source, so
        /// windows that hold this instance keep holding the same object after a language change.
        /// </summary>
        private ResourceDictionary _resourceDictionary = new ResourceDictionary();

        public ResourceDictionary ResourceDic
        {
            get { return _resourceDictionary; }
        }

        public void MergeResource(LanguageTypeEnum type)
        {
            try
            {

                // English is the fallback, so an enum value not listed below loads the English
                // file.
                string strPath = _languageEn;

                switch (type)
                {
                    case LanguageTypeEnum.zh_CN:
                        strPath = _languageZh;
                        break;
                    case LanguageTypeEnum.en_US:
                        strPath = _languageEn;
                        break;
                    case LanguageTypeEnum.corean:
                        strPath = _languageCorean;
                        break;
                    case LanguageTypeEnum.traditional:
                        strPath = _languageTraditional;
                        break;
                    case LanguageTypeEnum.vietnam:
                        strPath = _languageVietnam;
                        break;
                    default:
                        break;
                }

                // A bad or missing resource URI throws here; the error is logged and not rethrown.
                _resourceDictionary.Source = new Uri(strPath, UriKind.RelativeOrAbsolute);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWeightPlugin1").Error(ex);
            }
        }

        /// <summary>
        /// 获取资源对应的字符串
        /// </summary>
        /// <param name="resourceName">资源名</param>
        /// <returns></returns>
        public object GetResource(string resourceName)
        {
            // A missing key returns the key itself. For example, GetResource("WeightTwoExample")
            // yields that same text when no loaded dictionary defines it.
            if (!_resourceDictionary.Contains(resourceName))
            {
                return resourceName;
            }

            return _resourceDictionary[resourceName];
        }
    }
}
