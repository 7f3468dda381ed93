/*
 * Holds the scale-link and output settings in fields with defaults, each exposed by a property
 * that stores the value and then raises PropertyChanged under the property's name. Most selectors
 * are strings rather than enums or numbers (protocol, COM port, baud rate, frame format), so a
 * value such as "9600" or "1" stays text; TcpType is the only int selector. Nothing is validated,
 * and setting the same value again still notifies.
 */
using IPluginProtocol;

namespace TcpOutputPlugin
{
    public class ParamModel : ModelBase
    {
        /// <summary>
        /// "TCP" reads the scale over TCP; any other value ("COM") reads it over the serial port.
        /// </summary>
        private string _protocolType = "TCP";
        //0：TCP客户端，1：TCP服务端
        private int _tcpType = 0;
        /// <summary>
        /// TCP and serial settings are kept side by side, so switching ProtocolType leaves the
        /// other transport's address or port values as they were.
        /// </summary>
        private string _ip = "127.0.0.1";
        private int _port = 2000;
        private string _com = "COM2";
        private string _rate = "9600";
        /// <summary>
        /// Scale frame format: "1" and "2" the 23-byte frame (only "1" checks the status), "3" the
        /// 9-byte frame.
        /// </summary>
        private string _weightProtocolType = "1";
        //状态异常时重量清零
        private bool _statueNGWeightZeroEnable = false;
        /// <summary>
        /// Milliseconds after the trigger before a queued result is handled.
        /// </summary>
        private int _outputTime = 0;

        public string ProtocolType
        {
            get { return _protocolType; }
            set
            {
                _protocolType = value;
                RaisePropertyChanged("ProtocolType");
            }
        }

        /// <summary>
        /// Any int is stored; only 0 and 1 have a meaning given in the field comment.
        /// </summary>
        public int TcpType
        {
            get { return _tcpType; }
            set
            {
                _tcpType = value;
                RaisePropertyChanged("TcpType");
            }
        }

        public string IP
        {
            get { return _ip; }
            set
            {
                _ip = value;
                RaisePropertyChanged("IP");
            }
        }

        public int Port
        {
            get { return _port; }
            set
            {
                _port = value;
                RaisePropertyChanged("Port");
            }
        }

        //串口端口配置
        public string ComPort
        {
            get { return _com; }
            set
            {
                _com = value;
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

        public string WeightProtocolType
        {
            get { return _weightProtocolType; }
            set
            {
                _weightProtocolType = value;
                RaisePropertyChanged("WeightProtocolType");
            }
        }

        /// <summary>
        /// The notification string repeats the property name letter for letter, so both must change
        /// together on a rename.
        /// </summary>
        public bool StatueNGWeightZeroEnable
        {
            get { return _statueNGWeightZeroEnable; }
            set
            {
                _statueNGWeightZeroEnable = value;
                RaisePropertyChanged("StatueNGWeightZeroEnable");
            }
        }

        /// <summary>
        /// At the default 0, a queued result is handled with no wait after the trigger.
        /// </summary>
        public int OutputTime
        {
            get { return _outputTime; }
            set
            {
                _outputTime = value;
                RaisePropertyChanged("OutputTime");
            }
        }
    }
}
