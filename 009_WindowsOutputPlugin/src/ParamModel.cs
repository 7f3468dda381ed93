/*
 * Bindable settings model for the output plugin. Every property setter stores the value and raises
 * a change notification with the property's name. There is no equality check, so assigning the
 * same value still notifies. The integer unit fields use 0/1 codes that the converters in
 * ConfigWindow display: 0 as "kg" or "mm", nonzero as "g" or "cm".
 */
using IPluginProtocol;

namespace WindowsOutputPlugin
{
    public class ParamModel : IPluginProtocol.ModelBase
    {
        private string _windowConfigPath = "";

        private string _frontDelimiter = "";

        private string _backDelimiter = "";

        /// <summary>
        /// Defaults to a comma, while the front and back delimiters default to empty.
        /// </summary>
        private string _middleDelimiter = ",";

        /// <summary>
        /// Default placeholder text "NoRead".
        /// </summary>
        private string _customNoread = "NoRead";

        /// <summary>
        /// Plain integer code with 0 as default. Its meanings are not defined in this class.
        /// </summary>
        private int _splitType = 0;

        /// <summary>
        /// 0 is shown as "kg" by WeightUnitToTextConverter; any nonzero value is shown as "g".
        /// </summary>
        private int _weightUnit = 0;

        /// <summary>
        /// 0 is shown as "mm" by VolumeUnitToTextConverter; any nonzero value is shown as "cm".
        /// </summary>
        private int _volumeUnit = 0;

        /// <summary>
        /// Defaults to 10. The unit is not set in this class.
        /// </summary>
        private int _delayTime = 10;

        public string WindowConfigPath
        {
            set
            {
                _windowConfigPath = value;
                // The name string must match the property name exactly, or bound controls will not
                // refresh. The same holds for every setter below.
                base.RaisePropertyChanged("WindowConfigPath");
            }
            get
            {
                return _windowConfigPath;
            }
        }

        public int SplitType
        {
            set
            {
                _splitType = value;
                base.RaisePropertyChanged("SplitType");
            }
            get
            {
                return _splitType;
            }
        }

        public string FrontDelimiter
        {
            set
            {
                _frontDelimiter = value;
                base.RaisePropertyChanged("FrontDelimiter");
            }
            get
            {
                return _frontDelimiter;
            }
        }

        public string BackDelimiter
        {
            set
            {
                _backDelimiter = value;
                base.RaisePropertyChanged("BackDelimiter");
            }
            get
            {
                return _backDelimiter;
            }
        }

        public string MiddleDelimiter
        {
            set
            {
                _middleDelimiter = value;
                base.RaisePropertyChanged("MiddleDelimiter");
            }
            get
            {
                return _middleDelimiter;
            }
        }

        public string CustomNoread
        {
            set
            {
                _customNoread = value;
                base.RaisePropertyChanged("CustomNoread");
            }
            get
            {
                return _customNoread;
            }
        }

        public int WeightUnit
        {
            set
            {
                _weightUnit = value;
                base.RaisePropertyChanged("WeightUnit");
            }
            get
            {
                return _weightUnit;
            }
        }

        public int VolumeUnit
        {
            set
            {
                _volumeUnit = value;
                base.RaisePropertyChanged("VolumeUnit");
            }
            get
            {
                return _volumeUnit;
            }
        }

        /// <summary>
        /// Accepts any integer, including zero or negative values. No range check is done here.
        /// </summary>
        public int DelayTime
        {
            set
            {
                _delayTime = value;
                base.RaisePropertyChanged("DelayTime");
            }
            get
            {
                return _delayTime;
            }
        }
    }
}
