/*
 * A bindable key/value pair of strings; each setter stores the value and raises a change
 * notification under the property's name.
 */
using IPluginProtocol;
using log4net;

namespace HttpOutputPlugin
{
    public class DataWillCard  : ModelBase
    {
        private string _Key;

        public string Key {
            get { return _Key; }
            set { _Key = value; this.RaisePropertyChanged("Key"); }
        }
        private string _Value;

        public string Value {
            get { return _Value; }
            set { _Value = value; this.RaisePropertyChanged("Value"); }
        }
    }
}
