/*
 * Holds the settings of a TCP output plug-in that pairs each result with a car id read from a PLC
 * link. It covers the PLC link (TcpType, IP, Port), an optional separate output link, the
 * heartbeat, the data and code templates with their delimiters, the units, the car id frame
 * layout, the function code and the trigger timing. Every property follows one pattern: the setter
 * stores the value without any check and then calls RaisePropertyChanged from ModelBase with the
 * property's name as a string literal. That literal has to be kept in step when a property is
 * renamed.
 */
using IPluginProtocol;

namespace TcpOutputPluginWithCarId
{
    /// <summary>
    /// Setters never compare the new value with the old one, so assigning the same value again
    /// still calls RaisePropertyChanged.
    /// </summary>
    public class ParamModel : ModelBase
    {
        /// <summary>
        /// 0: TCP client, 1: TCP server, 2: UDP (TCP_TYPE); the car id comes in on this link.
        /// </summary>
        private int _tcpType = 0;
        /// <summary>
        /// Any int is stored; values outside 0 to 2 are not rejected here, so what they do depends
        /// on the code that reads TcpType.
        /// </summary>
        public int TcpType
        {
            get => _tcpType;
            set
            {
                _tcpType = value;
                RaisePropertyChanged("TcpType");
            }
        }

        private string _ip = "127.0.0.1";
        /// <summary>
        /// Kept as plain text; this setter does not parse or check the address.
        /// </summary>
        public string IP
        {
            get => _ip;
            set
            {
                _ip = value;
                RaisePropertyChanged("IP");
            }
        }

        /// <summary>
        /// Defaults to 2000, while OutputPort defaults to 2001, so with DefferentPlc on and both
        /// links on one host the two default ports differ.
        /// </summary>
        private int _port = 2000;
        public int Port
        {
            get => _port;
            set
            {
                _port = value;
                RaisePropertyChanged("Port");
            }
        }

        /// <summary>
        /// Results go out on a second link (OutputTcpType, OutputIP, OutputPort) instead of the PLC link.
        /// </summary>
        private bool _defferentPlc = false;
        /// <summary>
        /// Switching this on does not copy IP, Port or TcpType into the Output* properties; each
        /// link keeps its own settings.
        /// </summary>
        public bool DefferentPlc
        {
            get => _defferentPlc;
            set
            {
                _defferentPlc = value;
                RaisePropertyChanged("DefferentPlc");
            }
        }

        /// <summary>
        /// 0: TCP client, 1: TCP server.
        /// </summary>
        private int _outputTcpType = 0;
        public int OutputTcpType
        {
            get => _outputTcpType;
            set
            {
                _outputTcpType = value;
                RaisePropertyChanged("OutputTcpType");
            }
        }

        private string _outputIp = "127.0.0.1";
        public string OutputIP
        {
            get => _outputIp;
            set
            {
                _outputIp = value;
                RaisePropertyChanged("OutputIP");
            }
        }

        private int _outputPort = 2001;
        public int OutputPort
        {
            get => _outputPort;
            set
            {
                _outputPort = value;
                RaisePropertyChanged("OutputPort");
            }
        }

        /// <summary>
        /// Switching the flag leaves HeartInterval and HeartData untouched, so turning it back on
        /// restores the earlier heartbeat settings.
        /// </summary>
        private bool _heartEnable = false;
        public bool HeartEnable
        {
            get => _heartEnable;
            set
            {
                _heartEnable = value;
                RaisePropertyChanged("HeartEnable");
            }
        }

        /// <summary>
        /// Milliseconds between heartbeats on the PLC link; under 200 gives 2000.
        /// </summary>
        private int _heartInterval = 2000;
        /// <summary>
        /// Stored exactly as assigned, e.g. 150 stays 150 in this model.
        /// </summary>
        public int HeartInterval
        {
            get => _heartInterval;
            set
            {
                _heartInterval = value;
                RaisePropertyChanged("HeartInterval");
            }
        }

        /// <summary>
        /// Heartbeat text; {0xHH} stands for one byte.
        /// </summary>
        private string _heartData = "";
        /// <summary>
        /// Empty by default, so an enabled heartbeat has no text until HeartData is set.
        /// </summary>
        public string HeartData
        {
            get => _heartData;
            set
            {
                _heartData = value;
                RaisePropertyChanged("HeartData");
            }
        }

        /// <summary>
        /// The per-result text template; its default holds the {code} and {time1} placeholders
        /// separated by one space.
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
        /// Empty by default, and the setter also accepts null; DataFormat.SetCodeTemplate, for one,
        /// turns null into an empty string.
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

        /// <summary>
        /// 0: codes joined by MiddleDelimiter, 1: each code wrapped in FrontDelimiter/BackDelimiter.
        /// </summary>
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
        /// With SplitType 0 and this default, codes A and B come out as "A,B"; the front and back
        /// delimiters default to empty, so SplitType 1 with the defaults leaves each code
        /// unwrapped.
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
        /// This text replaces a code that was not read; any string can be set, including an empty
        /// one.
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

        /// <summary>
        /// An int code defaulting to 0; neither this setter nor VolumeUnit's limits the range.
        /// </summary>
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

        /// <summary>
        /// The car id frame starts with CarIdMsgStart and ends with CarIdMsgEnd; off, the read is cut into CarMsgLength-byte frames.
        /// </summary>
        private bool _headerTailEnable = true;
        /// <summary>
        /// With the default on, a frame is found by its "02" head and "03" tail; with it off and
        /// CarMsgLength 10, a 20-byte read is cut into two 10-byte frames.
        /// </summary>
        public bool HeaderTailEnable
        {
            get => _headerTailEnable;
            set
            {
                _headerTailEnable = value;
                RaisePropertyChanged("HeaderTailEnable");
            }
        }

        /// <summary>
        /// Hex byte, e.g. "02".
        /// </summary>
        private string _carIdMsgStart = "02";
        /// <summary>
        /// Stored as text; the setter accepts any string, and turning it into a byte is left to the
        /// code that reads this property.
        /// </summary>
        public string CarIdMsgStart
        {
            get => _carIdMsgStart;
            set
            {
                _carIdMsgStart = value;
                RaisePropertyChanged("CarIdMsgStart");
            }
        }

        private string _carIdMsgEnd = "03";
        public string CarIdMsgEnd
        {
            get => _carIdMsgEnd;
            set
            {
                _carIdMsgEnd = value;
                RaisePropertyChanged("CarIdMsgEnd");
            }
        }

        /// <summary>
        /// Length of one car id frame in bytes, head and tail included.
        /// </summary>
        private int _carMsgLength = 10;
        /// <summary>
        /// Includes the head and tail, so with the defaults 10 bytes leave 8 between the head and
        /// the tail.
        /// </summary>
        public int CarMsgLength
        {
            get => _carMsgLength;
            set
            {
                _carMsgLength = value;
                RaisePropertyChanged("CarMsgLength");
            }
        }

        /// <summary>
        /// Offset of the car id in the frame (the head byte is 0).
        /// </summary>
        private int _carIdLocal = 2;
        /// <summary>
        /// With the defaults the id spans offsets 2 to 5 (CarIdLocal 2, CarIdLength 4) inside the
        /// 10-byte frame; the setters do not compare these values with CarMsgLength.
        /// </summary>
        public int CarIdLocal
        {
            get => _carIdLocal;
            set
            {
                _carIdLocal = value;
                RaisePropertyChanged("CarIdLocal");
            }
        }

        private int _carIdLength = 4;
        public int CarIdLength
        {
            get => _carIdLength;
            set
            {
                _carIdLength = value;
                RaisePropertyChanged("CarIdLength");
            }
        }

        /// <summary>
        /// 0: the car id bytes are ASCII, 1: a big-endian number (CAR_MESSAGE_TYPE).
        /// </summary>
        private int _carMessageType = 0;
        /// <summary>
        /// For type 1 the id bytes 00 00 01 02 read as 0x00000102, i.e. 258; for type 0 the same
        /// four bytes are taken as ASCII characters.
        /// </summary>
        public int CarMessageType
        {
            get => _carMessageType;
            set
            {
                _carMessageType = value;
                RaisePropertyChanged("CarMessageType");
            }
        }

        private bool _fuctionCodeEnable = false;
        public bool FuctionCodeEnable
        {
            get => _fuctionCodeEnable;
            set
            {
                _fuctionCodeEnable = value;
                RaisePropertyChanged("FuctionCodeEnable");
            }
        }

        /// <summary>
        /// Space-separated hex bytes, e.g. "01 02".
        /// </summary>
        private string _functionCode = "01";
        /// <summary>
        /// With the defaults, FunctionCode, FuctionCodeLocal and FuctionCodeLength describe the
        /// single byte 0x01 at offset 1, between the head byte at 0 and the car id starting at 2.
        /// </summary>
        public string FunctionCode
        {
            get => _functionCode;
            set
            {
                _functionCode = value;
                RaisePropertyChanged("FunctionCode");
            }
        }

        /// <summary>
        /// The offset and length are independent of the FunctionCode text; for example "01 02"
        /// holds two bytes and matches a FuctionCodeLength of 2.
        /// </summary>
        private int _fuctionCodeLocal = 1;
        public int FuctionCodeLocal
        {
            get => _fuctionCodeLocal;
            set
            {
                _fuctionCodeLocal = value;
                RaisePropertyChanged("FuctionCodeLocal");
            }
        }

        private int _fuctionCodeLength = 1;
        public int FuctionCodeLength
        {
            get => _fuctionCodeLength;
            set
            {
                _fuctionCodeLength = value;
                RaisePropertyChanged("FuctionCodeLength");
            }
        }

        /// <summary>
        /// Car code bound to a trigger when no car id arrived in time.
        /// </summary>
        private string _defaultCarCode = "0";
        /// <summary>
        /// Stored as text; the default "0" is numeric, so it also fits the two-byte form of
        /// CarIdOutputType 1.
        /// </summary>
        public string DefaultCarCode
        {
            get => _defaultCarCode;
            set
            {
                _defaultCarCode = value;
                RaisePropertyChanged("DefaultCarCode");
            }
        }

        /// <summary>
        /// 0: the car code is sent as text, 1: a numeric car code is sent as two bytes.
        /// </summary>
        private int _carIdOutputType = 0;
        public int CarIdOutputType
        {
            get => _carIdOutputType;
            set
            {
                _carIdOutputType = value;
                RaisePropertyChanged("CarIdOutputType");
            }
        }

        /// <summary>
        /// A car id older than this many milliseconds at the trigger is dropped.
        /// </summary>
        private int _beforeTriggerTime = 2000;
        /// <summary>
        /// With the default, a car id received 1500 ms before a trigger is kept, and one received
        /// 2500 ms before is dropped.
        /// </summary>
        public int BeforeTriggerTime
        {
            get => _beforeTriggerTime;
            set
            {
                _beforeTriggerTime = value;
                RaisePropertyChanged("BeforeTriggerTime");
            }
        }

        /// <summary>
        /// Milliseconds a trigger waits for a car id.
        /// </summary>
        private int _afterTriggerTime = 500;
        /// <summary>
        /// Together with BeforeTriggerTime, the defaults give a window from 2000 ms before to 500
        /// ms after each trigger; when no car id arrives in it, DefaultCarCode "0" is bound.
        /// </summary>
        public int AfterTriggerTime
        {
            get => _afterTriggerTime;
            set
            {
                _afterTriggerTime = value;
                RaisePropertyChanged("AfterTriggerTime");
            }
        }
    }
}
