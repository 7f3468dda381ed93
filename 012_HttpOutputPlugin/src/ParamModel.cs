/*
 * Holds the plugin's configuration as bindable properties. Each field carries its default, and
 * each setter stores the new value and raises a change notification with the property's name, even
 * when the value is unchanged. Choice settings are kept as int codes cast from enums, which is
 * what the int-based unit and encoding converters read and return. All seven bool settings start
 * false.
 */
using IPluginProtocol;

namespace HttpOutputPlugin
{
    public partial class ParamModel : ModelBase
    {

        private string _url = "http://127.0.0.1";
        /// <summary>
        /// Request method, body layout and data type are stored as int codes of their enums,
        /// defaulting to POST, BODY and UNLECODE.
        /// </summary>
        private int _uploadtype = (int)UPLOAD_TYPE.POST;
        private int _modelselect = (int)MODEL_SELECT.BODY;
        private int _datatype = (int)DATA_TYPE.UNLECODE;
        /// <summary>
        /// Request timeout passed to the transport (012: the native call, in the unit that module
        /// expects; 013: HttpWebRequest, in ms); the default is 2000.
        /// </summary>
        private int _timeout = 2000;
        /// <summary>
        /// The default output template: DataFormat.FormatData turns it into the code followed by
        /// the local time as yyyy-MM-dd HH:mm:ss.
        /// </summary>
        private string _dataTemplate = "{code} {time1}";
        private string _codeTemplate = "";
        /// <summary>
        /// The split type defaults to Middle, stored as an int cast from CodeSplitType. The middle
        /// delimiter defaults to ",", and the front and back delimiters to empty strings.
        /// </summary>
        private int _splitType = (int)PluginUserControl.UserControls.CodeSplitType.Middle;
        private string _frontDelimiter = "";
        private string _backDelimiter = "";
        private string _middleDelimiter = ",";
        private string _customNoread = "NoRead";
        /// <summary>
        /// Units default to WEIGHT_KG and VOLUME_MM, which the unit converters show as "kg" and
        /// "mm".
        /// </summary>
        private int _weightUnit = (int)WEIGHT_UNIT.WEIGHT_KG;
        private int _volumeUnit = (int)VOLUME_UNIT.VOLUME_MM;
        private int _delayTime = 10;
        private string _headerKeyValue = "";
        /// <summary>
        /// Starts false; the next three strings default to "200", "resultCode" and "message".
        /// </summary>
        private bool _httpResponseEnable = false;
        private string _uploadSuccessValue = "200";
        private string _uploadSuccessKey = "resultCode";
        private string _tipMessage = "message";
        private bool _getSort = false;
        private string _sortKey = "";
        /// <summary>
        /// Starts false with an empty secret, template and header. The two hyphen fields default to
        /// "=" and "&amp;".
        /// </summary>
        private bool _httpEncryptEnable = false;
        private string _encryptSecret = "";
        private string _encryptTemple = "";
        private string _encryptHeader = "";
        private string _encryptHeaderHyphen = "=";
        private string _encryptHeaderFieldHyphen = "&";
        private bool _encryptValueOnlyEnable = false;
        private bool _encryptHeaderASCIISortEnable = false;
        /// <summary>
        /// Defaults to ENCRYPT_MD5 with ENCODE_BASE64 output, which
        /// EncryptResultEncodeToTextConverter shows as "Base64".
        /// </summary>
        private int _encryptMethod = (int)ENCRYPT_METHOD.ENCRYPT_MD5;
        private int _encryptResultEncode = (int)ENCRYPT_RESULT_ENCODE.ENCODE_BASE64;
        private bool _uploadOverImageEnable = false;
        /// <summary>
        /// Starts at 1000, half the default request timeout.
        /// </summary>
        private int _overImageTimeout = 1000;

        private bool _recordResponse = false;

        /// <summary>
        /// The default is plain HTTP on localhost; 012's HttpPostMsg picks the HTTPS call by the
        /// scheme of this value.
        /// </summary>
        public string URL {
            get { return _url; }
            set { _url = value;RaisePropertyChanged("URL"); }
        }
        public int UploadType {
            get { return _uploadtype; }
            set { _uploadtype = value; RaisePropertyChanged("UploadType"); }
        }
        
        public int ModelSelect {
            get { return _modelselect; }
            set { _modelselect = value; RaisePropertyChanged("ModelSelect"); }
        }

        public int DataType {
            get { return _datatype; }
            set { _datatype = value; RaisePropertyChanged("DataType"); }
        }

        public int TimeOut {
            get { return _timeout; }
            set { _timeout = value; RaisePropertyChanged("TimeOut"); }
        }

        /// <summary>
        /// The text that FormatData fills; placeholders it does not know are left untouched.
        /// </summary>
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
        /// <summary>
        /// Holds the int code of WEIGHT_UNIT. WeightUnitToTextConverter shows WEIGHT_KG as "kg" and
        /// any other code as "g".
        /// </summary>
        public int WeightUnit {
            get { return _weightUnit; }
            set { _weightUnit = value; RaisePropertyChanged("WeightUnit"); }
        }
        /// <summary>
        /// Holds the int code of VOLUME_UNIT; only VOLUME_MM shows as "mm", and every other code
        /// shows as "cm".
        /// </summary>
        public int VolumeUnit {
            get { return _volumeUnit; }
            set { _volumeUnit = value; RaisePropertyChanged("VolumeUnit"); }
        }

        public int DelayTime {
            get { return _delayTime; }
            set { _delayTime = value; RaisePropertyChanged("DelayTime"); }
        }

        public string HeaderKeyValue {
            get { return _headerKeyValue; }
            set { _headerKeyValue = value; RaisePropertyChanged("HeaderKeyValue"); }
        }

        public bool HttpResponseEnable {
            get { return _httpResponseEnable; }
            set { _httpResponseEnable = value; RaisePropertyChanged("HttpResponseEnable"); }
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
        public bool GetSort {
            get { return _getSort; }
            set { _getSort = value; RaisePropertyChanged("GetSort"); }
        }
        public string SortKey {
            get { return _sortKey; }
            set { _sortKey = value; RaisePropertyChanged("SortKey"); }
        }
        public bool HttpEncryptEnable {
            get { return _httpEncryptEnable; }
            set { _httpEncryptEnable = value; RaisePropertyChanged("HttpEncryptEnable"); }
        }

        public string EncryptSecret {
            get { return _encryptSecret; }
            set { _encryptSecret = value; RaisePropertyChanged("EncryptSecret"); }
        }

        public string EncryptTemple {
            get { return _encryptTemple; }
            set { _encryptTemple = value; RaisePropertyChanged("EncryptTemple"); }
        }
        public string EncryptHeader {
            get { return _encryptHeader; }
            set { _encryptHeader = value; RaisePropertyChanged("EncryptHeader"); }
        }
        public string EncryptHeaderHyphen {
            get { return _encryptHeaderHyphen; }
            set { _encryptHeaderHyphen = value; RaisePropertyChanged("EncryptHeaderHyphen"); }
        }
        public string EncryptHeaderFieldHyphen {
            get { return _encryptHeaderFieldHyphen; }
            set { _encryptHeaderFieldHyphen = value; RaisePropertyChanged("EncryptHeaderFieldHyphen"); }
        }
        public bool EncryptValueOnlyEnable {
            get { return _encryptValueOnlyEnable; }
            set { _encryptValueOnlyEnable = value; RaisePropertyChanged("EncryptValueOnlyEnable"); }
        }
        public bool EncryptHeaderASCIISortEnable {
            get { return _encryptHeaderASCIISortEnable; }
            set { _encryptHeaderASCIISortEnable = value; RaisePropertyChanged("EncryptHeaderASCIISortEnable"); }
        }
        public int EncryptMethod {
            get { return _encryptMethod; }
            set { _encryptMethod = value; RaisePropertyChanged("EncryptMethod"); }
        }
        /// <summary>
        /// Holds the int code of ENCRYPT_RESULT_ENCODE. If the value goes through the converter and
        /// back, any unknown code becomes ENCODE_BASE64.
        /// </summary>
        public int EncryptResultEncode {
            get { return _encryptResultEncode; }
            set { _encryptResultEncode = value; RaisePropertyChanged("EncryptResultEncode"); }
        }

        public bool UploadOverImageEnable
        {
            get { return _uploadOverImageEnable; }
            set { _uploadOverImageEnable = value; RaisePropertyChanged("UploadOverImageEnable"); }
        }

        public int OverImageTimeout {
            get { return _overImageTimeout; }
            set { _overImageTimeout = value; RaisePropertyChanged("OverImageTimeout"); }
        }

        public bool RecordResponse {
            get { return _recordResponse; }
            set { _recordResponse = value; RaisePropertyChanged("RecordResponse"); }
        }
    }
}
