/*
 * Serial output settings with defaults, exposed as properties that raise change notifications so a
 * WPF form can bind to them. Each setter stores the new value and passes its own property name to
 * RaisePropertyChanged. No validation or check for an unchanged value is made here. The unit
 * fields hold numbers that the converters in ConfigWindow show as unit text.
 */
using PluginUserControl.UserControls;
using IPluginProtocol;

namespace SerialOutputPlugin
{
    public class ParamModel : ModelBase
    {
        /// <summary>
        /// Kept as "COM" plus a number, the form that IntToComPortConverter parses; the rate is
        /// held as text and must be converted to an int before it can reach SerialOutput.Init.
        /// </summary>
        private string _com = "COM2";
        private string _rate = "9600";
        /// <summary>
        /// Default output template: the code and the {time1} timestamp separated by a space, as
        /// filled in by DataFormat.FormatData.
        /// </summary>
        private string _dataTemplate = "{code} {time1}";

        private string _codeTemplate = "";
        //字符串分割方式
        private int _splitType = 0;
        //两头
        private string _frontDelimiter = "";
        private string _backDelimiter = "";
        //中间
        private string _middleDelimiter = ",";
        private string _customNoread = "NoRead";
        //重量单位
        private int _weightUnit = 0;
        //体积单位
        private int _volumeUnit = 0;
        //延时发送时间
        private int _delayTime = 10;

        //串口端口配置
        public string ComPort
        {
            get { return _com; }
            set
            {
                _com = value;
                // The string must match the property name, since WPF bindings match notifications
                // by name; update it whenever the property is renamed.
                RaisePropertyChanged("ComPort");
            }
        }

        //串口波特率配置
        public string Rate
        {
            get { return _rate; }
            set
            {
                _rate = value;
                RaisePropertyChanged("Rate");
            }
        }
        //码制输出模板配置
        public string DataTemplate
        {
            get { return _dataTemplate; }
            set
            {
                _dataTemplate = value;
                RaisePropertyChanged("DataTemplate");
            }
        }
        //字符串分割方式配置
        public string CodeTemplate
        {
            get { return _codeTemplate; }
            set
            {
                _codeTemplate = value;
                RaisePropertyChanged("CodeTemplate");
            }
        }
        //分割模式
        public int SplitType
        {
            get { return _splitType; }
            set
            {
                _splitType = value;
                RaisePropertyChanged("SplitType");
            }
        }
        //两头分割
        public string FrontDelimiter
        {
            get { return _frontDelimiter; }
            set
            {
                _frontDelimiter = value;
                RaisePropertyChanged("FrontDelimiter");
            }
        }
        //两头分割
        public string BackDelimiter
        {
            get { return _backDelimiter; }
            set
            {
                _backDelimiter = value;
                RaisePropertyChanged("BackDelimiter");
            }
        }
        //中间分割
        public string MiddleDelimiter
        {
            get { return _middleDelimiter; }
            set
            {
                _middleDelimiter = value;
                RaisePropertyChanged("MiddleDelimiter");
            }
        }
        public string CustomNoread
        {
            get { return _customNoread; }
            set
            {
                _customNoread = value;
                RaisePropertyChanged("CustomNoread");
            }
        }

        public int WeightUnit
        {
            // 0 reads as "kg" and any other value as "g" through WeightUnitToTextConverter.
            get { return _weightUnit; }
            set
            {
                _weightUnit = value;
                RaisePropertyChanged("WeightUnit");
            }
        }

        public int VolumeUnit
        {
            // 0 reads as "mm" and any other value as "cm" through VolumeUnitToTextConverter.
            get { return _volumeUnit; }
            set
            {
                _volumeUnit = value;
                RaisePropertyChanged("VolumeUnit");
            }
        }

        public int DelayTime
        {
            get { return _delayTime; }
            set
            {
                _delayTime = value;
                RaisePropertyChanged("DelayTime");
            }
        }
    }
}
