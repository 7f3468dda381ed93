/*
 * A bindable parameter set with defaults: an interval of 10, a "," middle delimiter, empty front
 * and back delimiters, "NoRead" as the no-read text, unit 0 and a delay of 10. Each setter stores
 * the value and then raises `PropertyChanged` with the property's name, so bound controls refresh.
 * The setters do not compare values, so assigning an unchanged value still raises the event.
 */
using System.Windows;

namespace PositionOutputPlugin
{
    public class ParamModel : IPluginProtocol.ModelBase
    {
        private int _splitType = 0;
        public int CharacterInterval { get=> _characterInterval; set { _characterInterval = value; RaisePropertyChanged("CharacterInterval");} }
        public int SplitType { get => _splitType; set { _splitType = value; RaisePropertyChanged("SplitType"); } }
        public string FrontDelimiter { get => _frontDelimiter; set { _frontDelimiter = value; RaisePropertyChanged("FrontDelimiter"); } }
        public string BackDelimiter { get => _backDelimiter; set { _backDelimiter = value; RaisePropertyChanged("BackDelimiter"); } }
        public string MiddleDelimiter { get => _middleDelimiter; set { _middleDelimiter = value; RaisePropertyChanged("MiddleDelimiter"); } }
        public string CustomNoread { get=> _customNoread; set { _customNoread = value; RaisePropertyChanged("CustomNoread"); } }
        /// <summary>
        /// 0 is shown as "kg" and 1 as "g" by `WeightUnitToTextConverter`, and the converter writes
        /// back 0 for "kg" and 1 for any other text.
        /// </summary>
        public int WeightUnit { get => _weightUnit; set { _weightUnit = value; RaisePropertyChanged("WeightUnit"); } }
        public int DelayTime { get=>_delayTime; set { _delayTime = value; RaisePropertyChanged("DelayTime"); } }

        private int _characterInterval = 10;
        private string _frontDelimiter = "";
        private string _backDelimiter = "";
        private string _middleDelimiter = ",";
        private string _customNoread = "NoRead";
        private int _weightUnit = 0;
        private int _delayTime = 10;
    }
}
