/*
 * Holds the focus-output plug-in's settings as bindable properties. Every setter stores the value
 * and then raises PropertyChanged through ModelBase, with the property's name given as a literal.
 * It does so even when the value has not changed, and no setter checks ranges. CharacterInterval,
 * OutputMode and EnterDelayTime line up, in that order, with the three arguments of
 * FocusOutput.SetTimeandMode; the remaining properties only carry values and their defaults.
 */
using IPluginProtocol;

namespace FocusOutputPlugin
{
    public class ParamModel : ModelBase
    {
        /// <summary>
        /// Milliseconds the focus module waits between two typed characters.
        /// </summary>
        private int _characterInterval = 10;
        public int CharacterInterval
        {
            get => _characterInterval;
            set
            {
                _characterInterval = value;
                // The string must match the property name exactly; a renamed property with an old
                // literal still compiles, but bound views stop updating.
                RaisePropertyChanged("CharacterInterval");
            }
        }

        /// <summary>
        /// A FOCUS_OUTPUT_MODE value kept as int, because the settings mapper handles only int and
        /// string: 0 non-locked, 1 locked.
        /// </summary>
        private int _outputMode = (int)FOCUS_OUTPUT_MODE.NONLOCKED_MODE;
        public int OutputMode
        {
            get => _outputMode;
            set
            {
                // Any int is accepted here; nothing in this class limits it to 0 or 1.
                _outputMode = value;
                RaisePropertyChanged("OutputMode");
            }
        }

        /// <summary>
        /// Milliseconds the focus module waits before it types an Enter key.
        /// </summary>
        private int _enterDelayTime = 0;
        public int EnterDelayTime
        {
            get => _enterDelayTime;
            set
            {
                _enterDelayTime = value;
                RaisePropertyChanged("EnterDelayTime");
            }
        }

        /// <summary>
        /// Default data template; the braced words stay in the string as literal text and are not
        /// expanded by this class.
        /// </summary>
        private string _dataTemplate = "{code} {time1}";
        public string DataTemplate
        {
            get => _dataTemplate;
            set
            {
                _dataTemplate = value;
                RaisePropertyChanged("DataTemplate");
            }
        }

        /// <summary>
        /// Empty string, not null, by default; the same holds for FrontDelimiter and BackDelimiter,
        /// so readers can use the text without a null check unless a null is set later.
        /// </summary>
        private string _codeTemplate = "";
        public string CodeTemplate
        {
            get => _codeTemplate;
            set
            {
                _codeTemplate = value;
                RaisePropertyChanged("CodeTemplate");
            }
        }

        private int _splitType = 0;
        public int SplitType
        {
            get => _splitType;
            set
            {
                _splitType = value;
                RaisePropertyChanged("SplitType");
            }
        }

        private string _frontDelimiter = "";
        public string FrontDelimiter
        {
            get => _frontDelimiter;
            set
            {
                _frontDelimiter = value;
                RaisePropertyChanged("FrontDelimiter");
            }
        }

        private string _backDelimiter = "";
        public string BackDelimiter
        {
            get => _backDelimiter;
            set
            {
                _backDelimiter = value;
                RaisePropertyChanged("BackDelimiter");
            }
        }

        /// <summary>
        /// The only delimiter with a non-empty default: a comma.
        /// </summary>
        private string _middleDelimiter = ",";
        public string MiddleDelimiter
        {
            get => _middleDelimiter;
            set
            {
                _middleDelimiter = value;
                RaisePropertyChanged("MiddleDelimiter");
            }
        }

        /// <summary>
        /// Defaults to the text NoRead; the setter replaces it with any string, null included.
        /// </summary>
        private string _customNoread = "NoRead";
        public string CustomNoread
        {
            get => _customNoread;
            set
            {
                _customNoread = value;
                RaisePropertyChanged("CustomNoread");
            }
        }

        private int _weightUnit = 0;
        public int WeightUnit
        {
            get => _weightUnit;
            set
            {
                _weightUnit = value;
                RaisePropertyChanged("WeightUnit");
            }
        }

        private int _volumeUnit = 0;
        public int VolumeUnit
        {
            get => _volumeUnit;
            set
            {
                _volumeUnit = value;
                RaisePropertyChanged("VolumeUnit");
            }
        }

        /// <summary>
        /// Starts at 10, like CharacterInterval; it is a separate property from EnterDelayTime,
        /// which starts at 0.
        /// </summary>
        private int _delayTime = 10;
        public int DelayTime
        {
            get => _delayTime;
            set
            {
                _delayTime = value;
                RaisePropertyChanged("DelayTime");
            }
        }
    }
}
