/*
 * Keeps the WebSocket output page's settings in private fields with defaults, and exposes each one
 * through a property that stores the new value and then calls the inherited RaisePropertyChanged.
 * Setters do no validation and no equality check. Assigning the current value still raises a
 * notification, and any int or string, including null, is accepted. The enum-based choices (host
 * type, split type, weight and volume units) are held as plain ints, cast from the enum only in
 * the field initialisers.
 */
using IPluginProtocol;

namespace WebSocketOutputPlugin
{
    /// <summary>
    /// Bound settings for the WebSocket output page; every setter raises PropertyChanged under the
    /// property's own name, so renaming a property means changing its string to match.
    /// </summary>
    public class ParamModel : ModelBase
    {
        /// <summary>
        /// The address the server listens on, or the server the client connects to.
        /// </summary>
        private string _wsIpAddress = "127.0.0.1";
        /// <summary>
        /// Port, path and address are separate settings. Nothing here checks that the port lies
        /// within 0 to 65535, or that the path begins with a slash as the default "/ws" does.
        /// </summary>
        private int _wsPort = 7879;
        private string _wsUrl = "/ws";
        /// <summary>
        /// Stored as the int of WEBSOCKET_HOST_TYPE.WEBSOCKET_SERVER, so readers compare
        /// WebSocketType with the enum cast to int. An int outside the enum is kept as given.
        /// </summary>
        private int _webSocketType = (int)WEBSOCKET_HOST_TYPE.WEBSOCKET_SERVER;
        /// <summary>
        /// How long to wait for the reply when response checking is on, in ms.
        /// </summary>
        private int _timeout = 2000;
        /// <summary>
        /// The default is two brace-delimited tokens separated by a space; this class keeps the
        /// template as plain text and substitutes nothing.
        /// </summary>
        private string _dataTemplate = "{code} {time1}";
        private string _codeTemplate = "";
        /// <summary>
        /// Held as the int of CodeSplitType.Middle. Of the three delimiter strings below, only the
        /// middle one has a non-empty default, a comma.
        /// </summary>
        private int _splitType = (int)PluginUserControl.UserControls.CodeSplitType.Middle;
        private string _frontDelimiter = "";
        private string _backDelimiter = "";
        private string _middleDelimiter = ",";
        private string _customNoread = "NoRead";
        /// <summary>
        /// Both units default to the kilogram and millimetre members, kept as ints of WEIGHT_UNIT
        /// and VOLUME_UNIT.
        /// </summary>
        private int _weightUnit = (int)WEIGHT_UNIT.WEIGHT_KG;
        private int _volumeUnit = (int)VOLUME_UNIT.VOLUME_MM;
        private int _delayTime = 10;
        /// <summary>
        /// Response checking is off by default. The key, expected value and message field names
        /// that follow are plain strings, so the success value "200" is text, not a number.
        /// </summary>
        private bool _webSocketResponseEnable = false;
        private string _uploadSuccessValue = "200";
        private string _uploadSuccessKey = "resultCode";
        private string _tipMessage = "message";
        private bool _carCodeEnable = false;
        private string _defaultCarCode = "";
        /// <summary>
        /// A car code counts for a trigger if it came at most this many ms before it; otherwise
        /// the trigger waits up to AfterTriggerTime ms for one.
        /// </summary>
        private int _beforeTriggerTime = 1000;
        /// <summary>
        /// With the defaults, a car code arriving up to 1000 ms before a trigger is taken;
        /// otherwise the trigger waits up to 500 ms more for one.
        /// </summary>
        private int _afterTriggerTime = 500;

        public string WSIpAddress {
            get { return _wsIpAddress; }
            set { _wsIpAddress = value; RaisePropertyChanged("WSIpAddress"); }
        }

        public int WSPort {
            get { return _wsPort; }
            set { _wsPort = value; RaisePropertyChanged("WSPort"); }
        }

        public string WSUrl {
            get { return _wsUrl; }
            set { _wsUrl = value; RaisePropertyChanged("WSUrl"); }
        }

        /// <summary>
        /// 0 server, 1 client (WEBSOCKET_HOST_TYPE).
        /// </summary>
        public int WebSocketType {
            get { return _webSocketType; }
            set { _webSocketType = value; RaisePropertyChanged("WebSocketType"); }
        }

        /// <summary>
        /// The property is named TimeOut while its field is _timeout, so the notification string
        /// has to be "TimeOut", not the field's spelling.
        /// </summary>
        public int TimeOut {
            get { return _timeout; }
            set { _timeout = value; RaisePropertyChanged("TimeOut"); }
        }

        public string DataTemplate {
            get { return _dataTemplate; }
            set { _dataTemplate = value; RaisePropertyChanged("DataTemplate"); }
        }

        public string CodeTemplate {
            get { return _codeTemplate; }
            set { _codeTemplate = value; RaisePropertyChanged("CodeTemplate"); }
        }
        public int SplitType
        {
            get { return _splitType; }
            set { _splitType = value; RaisePropertyChanged("SplitType"); }
        }
        public string FrontDelimiter {
            get { return _frontDelimiter; }
            set { _frontDelimiter = value; RaisePropertyChanged("FrontDelimiter"); }
        }
        public string BackDelimiter {
            get { return _backDelimiter; }
            set { _backDelimiter = value; RaisePropertyChanged("BackDelimiter"); }
        }
        public string MiddleDelimiter {
            get { return _middleDelimiter; }
            set { _middleDelimiter = value; RaisePropertyChanged("MiddleDelimiter"); }
        }

        public string CustomNoread {
            get { return _customNoread; }
            set { _customNoread = value; RaisePropertyChanged("CustomNoread"); }
        }
        public int WeightUnit {
            get { return _weightUnit; }
            set { _weightUnit = value; RaisePropertyChanged("WeightUnit"); }
        }
        public int VolumeUnit {
            get { return _volumeUnit; }
            set { _volumeUnit = value; RaisePropertyChanged("VolumeUnit"); }
        }

        public int DelayTime {
            get { return _delayTime; }
            set { _delayTime = value; RaisePropertyChanged("DelayTime"); }
        }

        public bool WebSocketResponseEnable {
            get { return _webSocketResponseEnable; }
            set { _webSocketResponseEnable = value; RaisePropertyChanged("WebSocketResponseEnable"); }
        }
        public string UploadSuccessValue {
            get { return _uploadSuccessValue; }
            set { _uploadSuccessValue = value; RaisePropertyChanged("UploadSuccessValue"); }
        }
        public string UploadSuccessKey {
            get { return _uploadSuccessKey; }
            set { _uploadSuccessKey = value; RaisePropertyChanged("UploadSuccessKey"); }
        }
        public string TipMessage {
            get { return _tipMessage; }
            set { _tipMessage = value; RaisePropertyChanged("TipMessage"); }
        }

        public bool CarCodeEnable {
            get { return _carCodeEnable; }
            set { _carCodeEnable = value; RaisePropertyChanged("CarCodeEnable"); }
        }
        public string DefaultCarCode {
            get { return _defaultCarCode; }
            set { _defaultCarCode = value; RaisePropertyChanged("DefaultCarCode"); }
        }
        public int BeforeTriggerTime {
            get { return _beforeTriggerTime; }
            set { _beforeTriggerTime = value; RaisePropertyChanged("BeforeTriggerTime"); }
        }
        public int AfterTriggerTime {
            get { return _afterTriggerTime; }
            set { _afterTriggerTime = value; RaisePropertyChanged("AfterTriggerTime"); }
        }
    }
}
