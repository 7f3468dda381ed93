/*
 * Client display and feedback settings persisted in an XML file. The constructor fills in the tone
 * paths from the executable's folder. Init(path, solName) then reads the file into the backing
 * fields: four flags come from a child node named after solName, and the rest come from the Config
 * root. Save writes every field back into the same layout, starting from the existing file's
 * contents. Copy produces a separate duplicate that shares no event subscribers. Init must run
 * before Save, since it stores the path and node name that Save uses.
 */
using System;
using System.Diagnostics;
using CodeMasterCli.Utils;
using System.Xml;

namespace CodeMasterCli.Model.Configs
{
    public class CommonConfig : ModelBase
    {
        /// <summary>
        /// File names only; InitVoicePath joins them to the Sounds folder beside the executable.
        /// </summary>
        public const string SuccessToneDefault = "success.wav";
        public const string FailedToneDefault = "failed.wav";

        /// <summary>
        /// Field initializers set the starting values, and Init passes each current value to its
        /// reader as the default argument.
        /// </summary>
        private bool _outUploadStatus = true;
        /// <summary>
        /// 输出上传状态
        /// </summary>
        public bool OutUploadStatus
        {
            get { return _outUploadStatus; }
            set
            {
                _outUploadStatus = value;
                RaisePropertyChanged("OutUploadStatus");
            }
        }

        private bool _outSort = false;
        /// <summary>
        /// 分拣有单号
        /// </summary>
        public bool OutSort
        {
            get { return _outSort; }
            set
            {
                _outSort = value;
                RaisePropertyChanged("OutSort");
            }
        }

        private bool _showCutImage = false;
        /// <summary>
        /// 是否显示识别图
        /// </summary>
        public bool ShowCutImage
        {
            get { return _showCutImage; }
            set
            {
                _showCutImage = value;
                RaisePropertyChanged("ShowCutImage");
            }
        }

        private bool _showRecognitionRate = true;
        /// <summary>
        /// 是否显示识别率
        /// </summary>
        public bool ShowRecognitionRate
        {
            get { return _showRecognitionRate; }
            set
            {
                _showRecognitionRate = value;
                RaisePropertyChanged("ShowRecognitionRate");
            }
        }


        private bool _isToneEnable = true;
        /// <summary>
        /// 是否启用语音播报
        /// </summary>
        public bool IsToneEnable
        {
            get { return _isToneEnable; }
            set
            {
                _isToneEnable = value;
                RaisePropertyChanged("IsToneEnable");
            }
        }

        /// <summary>
        /// Empty here, then replaced by InitVoicePath in the constructor; stays empty if that call
        /// fails.
        /// </summary>
        private string _successTone = "";
        /// <summary>
        /// 成功时的语音
        /// </summary>
        public string SuccessTone
        {
            get { return _successTone; }
            set
            {
                _successTone = value;
                RaisePropertyChanged("SuccessTone");
            }
        }

        private string _failedTone = "";
        /// <summary>
        /// 失败时的语音
        /// </summary>
        public string FailedTone
        {
            get { return _failedTone; }
            set
            {
                _failedTone = value;
                RaisePropertyChanged("FailedTone");
            }
        }

        private string _weightUnit = "kg";
        /// <summary>
        /// 重量单位
        /// </summary>
        public string WeightUnit
        {
            get { return _weightUnit; }
            set
            {
                _weightUnit = value;
                RaisePropertyChanged("WeightUnit");
            }
        }

        /// <summary>
        /// The setter raises no PropertyChanged, so bound controls are not told of changes; the
        /// same holds for VolRate and AutoStart.
        /// </summary>
        private double _weightRate = 1.0;
        /// <summary>
        /// 重量单位换算倍率
        /// </summary>
        public double WeightRate
        {
            get { return _weightRate; }
            set
            {
                _weightRate = value;
            }
        }

        private string _volUnit = "mm";
        /// <summary>
        /// 体积单位
        /// </summary>
        public string VolUnit
        {
            get { return _volUnit; }
            set
            {
                _volUnit = value;
                RaisePropertyChanged("VolUnit");
            }
        }

        private double _volRate = 1.0;
        /// <summary>
        /// 体积单位换算倍率
        /// </summary>
        public double VolRate
        {
            get { return _volRate; }
            set
            {
                _volRate = value;
            }
        }

        private bool _bShowPackageInfo = true;
        /// <summary>
        /// 是否显示包裹信息
        /// </summary>
        public bool ShowPackageInfo
        {
            get { return _bShowPackageInfo; }
            set
            {
                _bShowPackageInfo = value;
                RaisePropertyChanged("ShowPackageInfo");
            }
        }

        private bool _autoStart = false;
        /// <summary>
        /// 是否自动启动
        /// </summary>
        public bool AutoStart
        {
            get { return _autoStart; }
            set
            {
                _autoStart = value;
            }
        }


        /// <summary>
        /// Assigned only by Init and Copy; Save uses _path as the target file and _solName as the
        /// child node that holds the solution-specific flags.
        /// </summary>
        private string _path;
        private string _solName;

        public CommonConfig()
        {
            // Runs on every construction, including the one inside Copy, whose tone paths are then
            // overwritten.
            InitVoicePath();
        }

        /// <summary>
        /// Loads into the backing fields rather than through the properties, so no PropertyChanged
        /// is raised while loading.
        /// </summary>
        public void Init(string path, string solName)
        {
            try
            {
                // Stored before any early return, so the Save below and every later Save write to
                // this file and node.
                _path = path;
                _solName = solName;

                if (false == System.IO.File.Exists(path))
                {
                    SingleInstance<Logger>.GetInstance().log.WarnFormat("{0} is not exist", path);
                    // Missing file: the current defaults are written out to create it and stay in
                    // memory unchanged.
                    Save();
                    return;
                }
                XmlDocument doc = new XmlDocument();
                doc.Load(path);

                XmlNode cfgNode = doc.SelectSingleNode("Config");
                // A file without a root Config node is left as it is; the fields keep their
                // defaults and nothing is written.
                if (null == cfgNode)
                {
                    SingleInstance<Logger>.GetInstance().log.ErrorFormat("{0} have no config node", path);
                    return;
                }

                // 行业相关
                XmlNode solNode = cfgNode.SelectSingleNode(solName);
                // The solution node is optional; when it is absent, the four solution flags keep
                // their current values while the common settings below are still read.
                if (null != solNode)
                {
                    _outUploadStatus = CommonFunctionUtils.ReadParaBool(solNode, "OutUploadStatus", _outUploadStatus);
                    _outSort = CommonFunctionUtils.ReadParaBool(solNode, "OutSort", _outSort);
                    _showCutImage = CommonFunctionUtils.ReadParaBool(solNode, "ShowCutImage", _showCutImage);
                    _showRecognitionRate = CommonFunctionUtils.ReadParaBool(solNode, "ShowRecognitionRate", _showRecognitionRate);
                }

                // 通用配置
                _isToneEnable = CommonFunctionUtils.ReadParaBool(cfgNode, "IsToneEnable", _isToneEnable);
                // Tone paths read here replace the ones InitVoicePath built, so the file can point
                // at other sound files.
                _successTone = CommonFunctionUtils.ReadParaStr(cfgNode, "SuccessTone", _successTone);
                _failedTone = CommonFunctionUtils.ReadParaStr(cfgNode, "FailedTone", _failedTone);
                _weightUnit = CommonFunctionUtils.ReadParaStr(cfgNode, "WeightUnit", _weightUnit);
                _weightRate = CommonFunctionUtils.ReadParaDouble(cfgNode, "WeightRate", _weightRate);
                _volUnit = CommonFunctionUtils.ReadParaStr(cfgNode, "VolUnit", _volUnit);
                _volRate = CommonFunctionUtils.ReadParaDouble(cfgNode, "VolRate", _volRate);
                _bShowPackageInfo = CommonFunctionUtils.ReadParaBool(cfgNode, "ShowPackageInfo", _bShowPackageInfo);
                _autoStart = CommonFunctionUtils.ReadParaBool(cfgNode, "AutoStart", _autoStart);
            }
            catch (System.Exception ex)
            {
                // Any failure, such as unreadable XML, is logged by message only; fields assigned
                // before the failure keep their new values and later ones keep their defaults.
                SingleInstance<Logger>.GetInstance().log.ErrorFormat("Init CommonConfig:{0}", ex.Message);
            }
        }

        /// <summary>
        /// Returns true only when no exception escapes and SystemInfo.SaveConfig does not report
        /// -1.
        /// </summary>
        public bool Save()
        {
            // 写配置
            try
            {
                XmlDocument doc = new XmlDocument();
                try
                {
                    // An existing file is loaded first so its Config root is reused; a load
                    // failure is only logged and the save goes ahead regardless.
                    if (System.IO.File.Exists(_path))
                    {
                        doc.Load(_path);
                    }
                }
                catch (Exception ex)
                {
                    SingleInstance<Logger>.GetInstance().log.Error(ex);
                }
                // Fetches Config under the document root, adding it when absent, so the first save
                // of a new file builds the layout that Init reads.
                XmlNode cfgNode = CommonFunctionUtils.GetOrCreateNode(doc, doc, "Config");

                // 行业相关
                XmlNode solNode = CommonFunctionUtils.GetOrCreateNode(doc, cfgNode, _solName);
                // Booleans are stored as 1 or 0.
                CommonFunctionUtils.WritePara(doc, solNode, "OutSort", this._outSort ? "1" : "0");
                CommonFunctionUtils.WritePara(doc, solNode, "OutUploadStatus", this._outUploadStatus ? "1" : "0");
                CommonFunctionUtils.WritePara(doc, solNode, "ShowCutImage", this._showCutImage ? "1" : "0");
                CommonFunctionUtils.WritePara(doc, solNode, "ShowRecognitionRate", this._showRecognitionRate ? "1" : "0");
                // 通用配置
                CommonFunctionUtils.WritePara(doc, cfgNode, "IsToneEnable", this._isToneEnable ? "1" : "0");
                CommonFunctionUtils.WritePara(doc, cfgNode, "SuccessTone", this._successTone);
                CommonFunctionUtils.WritePara(doc, cfgNode, "FailedTone", this._failedTone);
                CommonFunctionUtils.WritePara(doc, cfgNode, "WeightUnit", this._weightUnit);
                CommonFunctionUtils.WritePara(doc, cfgNode, "WeightRate", this._weightRate.ToString());
                CommonFunctionUtils.WritePara(doc, cfgNode, "VolUnit", this._volUnit);
                CommonFunctionUtils.WritePara(doc, cfgNode, "VolRate", this._volRate.ToString());
                CommonFunctionUtils.WritePara(doc, cfgNode, "ShowPackageInfo", this._bShowPackageInfo ? "1" : "0");
                CommonFunctionUtils.WritePara(doc, cfgNode, "AutoStart", this._autoStart ? "1" : "0");

                bool retVal = true;
                // Logs the whole document at debug level before writing it.
                SingleInstance<Logger>.GetInstance().log.DebugFormat("Save CommonConfig:{0}", SystemInfo.ConvertXmlToString(doc));
                // SaveConfig signals failure with -1; any other return counts as success.
                if (-1 == SystemInfo.SaveConfig(_path, doc))
                {
                    SingleInstance<Logger>.GetInstance().log.ErrorFormat("Save CommonConfig failed.");
                    retVal = false;
                }
                return retVal;
            }
            catch (Exception e_)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e_);
                return false;
            }
        }

        /// <summary>
        /// Copies each backing field directly, so the new instance raises no events and has no
        /// subscribers; strings are immutable, so sharing their references is equivalent to copying
        /// them.
        /// </summary>
        public CommonConfig Copy()
        {
            // The constructor builds default tone paths here, and the assignments below overwrite
            // them.
            CommonConfig config = new CommonConfig();
            config._path = this._path;
            config._solName = this._solName;
            config._outSort = this._outSort;
            config._outUploadStatus = this._outUploadStatus;
            config._showCutImage = this._showCutImage;
            config._showRecognitionRate = this._showRecognitionRate;
            config._isToneEnable = this._isToneEnable;
            config._successTone = this._successTone;
            config._failedTone = this._failedTone;
            config._weightUnit = this._weightUnit;
            config._weightRate = this._weightRate;
            config._volUnit = this._volUnit;
            config._volRate = this._volRate;
            config._bShowPackageInfo = this._bShowPackageInfo;
            config._autoStart = this._autoStart;

            return config;
        }

        /// <summary>
        /// Builds absolute tone paths from the running executable's folder; for example
        /// D:\App\cli.exe gives D:\App\Sounds\success.wav.
        /// </summary>
        private void InitVoicePath()
        {
            try
            {
                string clientPath = Process.GetCurrentProcess().MainModule.FileName;
                // Cuts from the last backslash onward to get the folder. With no backslash,
                // LastIndexOf returns -1, Remove throws, and the catch leaves both tones empty.
                string path = clientPath.Remove(clientPath.LastIndexOf("\\"));

                _successTone = String.Format("{0}\\Sounds\\{1}", path, SuccessToneDefault);
                _failedTone = String.Format("{0}\\Sounds\\{1}", path, FailedToneDefault);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.ErrorFormat("Init Voice Path:{0}", ex.Message);
            }
        }


    }
}
