/*
 * Base class for the plugin's user controls that supplies a lock-free PropertyChanged event and
 * loads a language resource dictionary on request. Subscriptions are swapped into a private
 * delegate field with a compare-and-exchange loop, and NotifyPropertyChanged reads that field to
 * raise the event. Setting LanguageEx stores the code and calls MergeResource, which maps codes 0
 * to 4 to pack URIs and merges the chosen dictionary into the control's own resources.
 */
namespace PluginUserControl.UserControls
{
    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;

    public class UserControlBase : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Language code read by LanguageEx; no dictionary is merged for it until LanguageEx is set
        /// or MergeResource is called.
        /// </summary>
        private int _language = 0;
        /// <summary>
        /// Backing delegate for PropertyChanged; it is null while nobody subscribes.
        /// </summary>
        private PropertyChangedEventHandler PropertyChangedEvent;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler2;
                PropertyChangedEventHandler propertyChangedEvent = this.PropertyChangedEvent;
                // Combines the new handler into a snapshot and swaps it in only if the field still
                // holds that snapshot. If another thread changed the field meanwhile,
                // CompareExchange returns the newer delegate and the loop retries with it, so a
                // concurrent subscription is not overwritten.
                do
                {
                    handler2 = propertyChangedEvent;
                    PropertyChangedEventHandler handler3 = (PropertyChangedEventHandler) Delegate.Combine(handler2, value);
                    propertyChangedEvent = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.PropertyChangedEvent, handler3, handler2);
                }
                while (propertyChangedEvent != handler2);
            }
            remove
            {
                PropertyChangedEventHandler handler2;
                PropertyChangedEventHandler propertyChangedEvent = this.PropertyChangedEvent;
                do
                {
                    handler2 = propertyChangedEvent;
                    PropertyChangedEventHandler handler3 = (PropertyChangedEventHandler) Delegate.Remove(handler2, value);
                    propertyChangedEvent = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.PropertyChangedEvent, handler3, handler2);
                }
                while (propertyChangedEvent != handler2);
            }
        }

        /// <summary>
        /// Raises PropertyChanged with this control as sender and does nothing when no handler is
        /// attached.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChangedEvent != null)
            {
                this.PropertyChangedEvent(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public int LanguageEx
        {
            get
            {
                return this._language;
            }
            set
            {
                // Stores the code before merging, so LanguageEx reports the new value even if
                // loading the dictionary fails.
                this._language = value;
                this.MergeResource(value);
            }
        }

        /// <summary>
        /// 根据语言类型加载资源文件
        /// </summary>
        public void MergeResource(int language)
        {
            // Codes outside 0 to 4 keep the zh_CN URI from this initializer, so for example 7
            // loads the same dictionary as 0.
            try
            {
                string sourceRes = "pack://application:,,,/PluginUserControl;component/Languages/StringResource.zh_CN.xaml";
                switch (language)
                {
                    case 0:
                        sourceRes = "pack://application:,,,/PluginUserControl;component/Languages/StringResource.zh_CN.xaml";
                        break;
                    case 1:
                        sourceRes = "pack://application:,,,/PluginUserControl;component/Languages/StringResource.en_US.xaml";
                        break;
                    case 2:
                        sourceRes = "pack://application:,,,/PluginUserControl;component/Languages/StringResource.corean.xaml";
                        break;
                    case 3:
                        sourceRes = "pack://application:,,,/PluginUserControl;component/Languages/StringResource.traditional.xaml";
                        break;
                    case 4:
                        sourceRes = "pack://application:,,,/PluginUserControl;component/Languages/StringResource.vietnam.xaml";
                        break;
                }

                // A new dictionary is added on every call and never replaces earlier ones. WPF
                // searches merged dictionaries from last to first, so the most recently merged
                // language wins for keys they share.
                ResourceDictionary dict = new ResourceDictionary();
                dict.Source = new Uri(sourceRes, UriKind.RelativeOrAbsolute);
                // Any failure, such as an unresolvable pack URI, is swallowed by the empty catch
                // before the dictionary is added, leaving the resources as they were.
                this.Resources.MergedDictionaries.Add(dict);
            }
            catch (Exception)
            {
            }
        }
    }
}
