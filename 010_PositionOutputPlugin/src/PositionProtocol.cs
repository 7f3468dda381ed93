/*
 * Turns fusion results received as JSON into a formatted code-and-weight string and sends it
 * through a PositionOutput instance. The send happens either directly when the host calls the
 * synchronous output, or from a background thread that drains a queue filled by the asynchronous
 * output call. PluginInit loads or creates the XML configuration, starts the worker thread and
 * initialises the output. SetParams copies the ParamModel values into the fields that
 * FormatOutputStr reads, so output formatting changes only after SetPluginConfig or SaveConfigs.
 * The asynchronous path keeps a dictionary keyed by guid and a FIFO of guids under one static
 * lock, and PluginDeInit sets the exit flag, saves the configuration, closes the windows and stops
 * the thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IPluginProtocol;
using ProtocolStruct;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using PriteNex;
using PriteNex.Common;
using System.IO;
using Newtonsoft.Json;
using System.Threading;
using System.Reflection;

namespace PositionOutputPlugin
{
    /// <summary>
    /// Status codes returned as int by the public methods; GetErrorMessage maps them to text, and
    /// the return of DoOutput is compared against POSITION_OK to decide OK or NG.
    /// </summary>
    internal enum POSITION_OUTPUT_ERROR
    {
        POSITION_OK = 0,
        POSITION_SEND_ERROR = -1,
    };


    /// <summary>
    /// Compared against the stored WeightUnit integer in UnitTurn: only 1 (grams) changes the
    /// weight, while 0 and any other number leave it as received.
    /// </summary>
    internal enum WEIGHT_UNIT
    {
        WEIGHT_KG = 0,
        WEIGHT_G = 1,
    }

    public class PositionProtocol : PluginInterface, PluginInterfaceExtend, PluginConfigsInterface, PluginHandleMsgInterface, PluginInterfaceMsg
    {
        public PositionProtocol()
        {

        }

        /// <summary>
        /// Full path of the parameter XML, set by AutoloadConfig and reused by every later save in
        /// PluginDeInit, SaveConfigs and InitConfig.
        /// </summary>
        string m_strConfigXml = "";
        public ProtocolStruct.PluginInfo m_cPluginInfo = new ProtocolStruct.PluginInfo();
        /// <summary>
        /// Upper bound on pending asynchronous messages; once the dictionary holds this many, new
        /// messages are dropped with a warning instead of queued.
        /// </summary>
        private const int _maxCountMsg = 10000;
        /// <summary>
        /// Pending asynchronous messages keyed by guid; it holds the same keys as _queneOrder,
        /// because both are added to and removed from together under _lockAsync.
        /// </summary>
        private Dictionary<string, OutputMsgAsyncParams> _queneOutput = new Dictionary<string, OutputMsgAsyncParams>();
        /// <summary>
        /// Arrival order of the guids in _queneOutput, so the worker sends the oldest pending
        /// message first.
        /// </summary>
        private Queue<string> _queneOrder = new Queue<string>();

        public string m_strGuid { get; set; } //插件的GUID

        /// <summary>
        /// InitThread starts the worker only for ASYNC_TYPE; nothing in this class changes the
        /// value, so GetOutputType reports asynchronous.
        /// </summary>
        private OutputTypeEnum _outputType = OutputTypeEnum.ASYNC_TYPE;

        private PositionOutput _positionOutput = new PositionOutput();

        private ParamModel _bussinessParam = new ParamModel();

        /// <summary>
        /// Copies of the ParamModel values made by SetParams; FormatOutputStr, UnitTurn and
        /// PluginDoOutputSync read these and not the model, so edits in the config window take
        /// effect only after SetParams runs.
        /// </summary>
        private int _splitType;
        private string _frontDelimiter = "";
        private string _backDelimiter = "";
        private string _middleDelimiter = "";
        private string _customNoread = "";
        private int _weightUnit;
        private int _delayTime;

        private DataFormat _dataFormat = new DataFormat();

        LanguageTypeEnum _language;

        /// <summary>
        /// Setting a different value merges the new language resources and switches an open config
        /// window; assigning the current value does nothing.
        /// </summary>
        public LanguageTypeEnum Language
        {
            get
            {
                return _language;
            }
            set
            {
                if (_language != value)
                {
                    _language = value;

                    SwitchLanguage(value);
                }
            }
        }

        ////////////////////////////自动加载配置文件///////////////////
        PluginInfoConfig m_cPluginConfig = null;
        /// <summary>
        /// Result of AutoloadConfig; InitConfig writes default parameters only on NOT_FIND. ERROR
        /// is only the starting value, since both branches overwrite it.
        /// </summary>
        public enum ConfigFileStatus
        {
            ALREADY_EXIST = 1,
            NOT_FIND = 2,
            ERROR = -1
        }

        private IPluginProtocol.componentMsgCallback m_fComMsgCallback = null;

        /// <summary>
        /// Loads the parameter XML if it exists and fills _bussinessParam from it; otherwise it
        /// creates and saves an empty config and leaves the model defaults for InitConfig to write.
        /// It then reads name, type and GUID from the description file beside the DLL, and
        /// m_strGuid takes the GUID from m_cPluginInfo even when that file fails to load.
        /// </summary>
        public ConfigFileStatus AutoloadConfig()
        {

            // GetModuleName keeps the trailing dot, so for a DLL named PositionOutputPlugin.dll
            // the file name becomes PositionOutputPlugin.Config.xml.
            m_strConfigXml = IPluginProtocol.PluginInfoConfig.GetPluginCfgPath(String.Format("{0}Config.xml", GetModuleName()));
            ConfigFileStatus FileStatus = ConfigFileStatus.ERROR;

            if (System.IO.File.Exists(m_strConfigXml))
            {
                m_cPluginConfig = new IPluginProtocol.PluginInfoConfig(m_strConfigXml);
                m_cPluginInfo = m_cPluginConfig.CopyToPluginInfo();
                FileStatus = ConfigFileStatus.ALREADY_EXIST;
                // Stored values overwrite the model defaults key by key, so a parameter missing
                // from the file keeps its default.
                PluginParams2ParamModel(m_cPluginInfo.PlguinConfig.PluginParams, ref _bussinessParam);
            }
            else
            {
                m_cPluginConfig = new IPluginProtocol.PluginInfoConfig();
                m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                FileStatus = ConfigFileStatus.NOT_FIND;
            }


            //加载插件描述文件,获取名字，类型，GUID    
            string strBinPath = GetCurrentPath() + ".bin";

            // The description file path is the DLL path with its extension replaced by .bin, for
            // example C:\p\X.dll gives C:\p\X.bin.
            IPluginProtocol.PluginDescriptionConfig cPluginDesConfig = new IPluginProtocol.PluginDescriptionConfig();
            if (cPluginDesConfig.LoadPluginDesConfig(GetModuleName(), strBinPath) == IPluginProtocol.CONFIG_ERROR.CONFIG_OK)
            {
                m_cPluginInfo.PluginName = cPluginDesConfig.m_xnConfigNameCh.InnerText;
                m_cPluginInfo.PluginNameEn = cPluginDesConfig.m_xnConfigNameEn.InnerText;
                m_cPluginInfo.PluginType = cPluginDesConfig.m_xnConfigPluginType.InnerText;
                m_cPluginInfo.PluginGuid = cPluginDesConfig.m_xnConfigSerialNum.InnerText;
            }

            m_strGuid = m_cPluginInfo.PluginGuid;

            return FileStatus;
        }

        /// <summary>
        /// 获取当前插件完整路径，最后不带"."
        /// </summary>
        /// <returns></returns>
        private string GetCurrentPath()
        {
            string path = Assembly.GetExecutingAssembly().Location;
            // Cuts at the last dot, so C:\plugins\X.dll becomes C:\plugins\X; a location with no
            // dot makes LastIndexOf return -1 and Substring throw.
            path = path.Substring(0, path.LastIndexOf('.'));
            return path;
        }

        /// <summary>
        /// 获取当前Dll完整路径,包含Dll名称
        /// </summary>
        /// <returns></returns>
        private string GetCurrentDllFullPath()
        {
            return Assembly.GetExecutingAssembly().Location;
        }

        /// <summary>
        /// 获取模块名
        /// </summary>
        /// <returns></returns>
        private string GetModuleName()
        {
            string path = Assembly.GetExecutingAssembly().Location;
            // Takes from just after the last backslash up to and including the last dot: for
            // C:\p\X.dll the backslash is at 4 and the dot at 6, giving Substring(5, 2), which is
            // "X.".
            return path.Substring(path.LastIndexOf('\\') + 1, path.LastIndexOf('.') - path.LastIndexOf('\\'));
        }

        /////////////插件初始化//////////////
        public ParamModel BussinessParam
        {
            get { return _bussinessParam; }
        }

        /// <summary>
        /// Order matters: InitConfig loads the parameters before the worker thread starts, and the
        /// output is initialised with the current language; the formatting fields are filled only
        /// when SetPluginConfig or SaveConfigs calls SetParams.
        /// </summary>
        public int PluginInit()
        {
            try
            {
                InitConfig();
                InitThread();

                _positionOutput.Init((int)Language);

                SingleInstance<LanguageResources>.GetInstance().MergeResource(_language);

                return (int)POSITION_OUTPUT_ERROR.POSITION_OK;
            }
            catch (Exception ex)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexPositionPlugin").ErrorFormat("[err={0}] plugin init error.", ex.Message);
                return (int)POSITION_OUTPUT_ERROR.POSITION_SEND_ERROR;
            }
        }

        public int PluginDeInit()
        {
            try
            {
                // Set first so PluginDoOutputAsync stops queuing and the worker loop ends on its
                // next pass while the rest of the shutdown runs.
                _exit = true;

                m_cPluginInfo.PluginEnable = false;

                //更新配置文件
                if (m_cPluginConfig != null)
                {
                    // The configuration is saved with PluginEnable false, so the stored file
                    // reflects the unloaded state.
                    m_cPluginConfig.LoadParamsByPluginInfo(m_cPluginInfo);
                    m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                }

                if (_configWindow != null)
                {
                    // Window closing must run on the UI thread; Invoke blocks until it is done, so
                    // the field is null before the worker thread is stopped.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _configWindow.Close();
                        _configWindow = null;
                    });
                }

                if (_showStatusWindow != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _showStatusWindow.Close();
                        _showStatusWindow = null;
                    });
                }

                // The worker is stopped before the output is released, so no send can start on a
                // released output from the queue.
                DeinitThread();

                _positionOutput.DeInit();

                return (int)POSITION_OUTPUT_ERROR.POSITION_OK;
            }
            catch (Exception ex)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexPositionPlugin").ErrorFormat("[err={0}] plugin deinit error.", ex.Message);
                return (int)POSITION_OUTPUT_ERROR.POSITION_SEND_ERROR;
            }
        }

        /// <summary>
        /// Any code other than 0 and -1 yields an empty string, which PluginDoOutputSync passes on
        /// as the response text.
        /// </summary>
        public string GetErrorMessage(int nErrorType)
        {
            string strTmp = "";

            switch (nErrorType)
            {

                case (int)POSITION_OUTPUT_ERROR.POSITION_OK:
                    strTmp = "Succeed";
                    break;
                case (int)POSITION_OUTPUT_ERROR.POSITION_SEND_ERROR:
                    strTmp = "Fail";
                    break;
            }

            return strTmp;
        }

        /// <summary>
        /// 设置状态界面句柄
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        public int SetUpdateHandle(int handle)
        {
            try
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").DebugFormat("[showStatusWindowHandle={0}]", handle);

                // The first call creates and shows the status window, which parents itself to the
                // handle when loaded; later calls re-parent the existing window and resize it to
                // the new host.
                if (_showStatusWindow == null)
                {
                    _showStatusWindow = new ShowStatusWindow(handle, Language);
                    _showStatusWindow.Show();
                }
                else
                {
                    _showStatusWindow.UpdateWindowState(handle);
                }

                return (int)POSITION_OUTPUT_ERROR.POSITION_OK;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").ErrorFormat("[err={0}] set show status window handle error.", ex.Message);

                return (int)POSITION_OUTPUT_ERROR.POSITION_SEND_ERROR;
            }
        }

        private ShowStatusWindow _showStatusWindow = null;
        private ConfigWindow _configWindow = null;
        /// <summary>
        /// Host handle the current config window was built for; a different handle in
        /// SetConfigHandle closes and replaces the window.
        /// </summary>
        private int _configWindowHandle = 0;

        /// <summary>
        /// Kept so that a config window created later still receives a callback that was set before
        /// the window existed.
        /// </summary>
        private WindowActivedCallback _configActivedCallback = null;

        /// <summary>
        /// Reuses the existing config window for the same handle and rebuilds it only when the
        /// handle changes; before building it reloads _bussinessParam from the stored parameters,
        /// so unsaved edits from a previous window are discarded. Errors are logged and the method
        /// still returns POSITION_OK.
        /// </summary>
        public int SetConfigHandle(int handle, ShowSaveResultDialogCallback showResult)
        {
            SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").DebugFormat("[configWindowHandle={0}]", handle);
            int nRet = (int)POSITION_OUTPUT_ERROR.POSITION_OK;

            try
            {
                if (_configWindowHandle != handle && _configWindow != null)
                {
                    _configWindow.Close();
                    _configWindow = null;
                }

                if (_configWindow == null)
                {
                    //配置界面显示前，先格式化参数
                    PluginParams2ParamModel(m_cPluginInfo.PlguinConfig.PluginParams, ref _bussinessParam);

                    _configWindow = new ConfigWindow(this, handle, showResult);
                    _configWindowHandle = handle;
                }

                _configWindow.SetActivedCallback(_configActivedCallback);

                _configWindow.Show();
            }
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").ErrorFormat("[err={0}] set config window handle error.", e.Message);
            }

            return nRet;
        }

        //设置插件的参数
        public int SetPluginConfig(string strConfig)
        {
            // The string argument is ignored; parameters come from BussinessParam as edited in the
            // config window.
            return SetParams();
        }

        //设置和组件的通信消息回调函数指针
        public int PluginSetComponentMsgCallback(componentMsgCallback callBackFunc)
        {
            m_fComMsgCallback = callBackFunc;
            return (int)POSITION_OUTPUT_ERROR.POSITION_OK;
        }

        public string GetPluginConfig()
        {

            return "";
        }



        public int PluginDoOutput(string strMsg)
        {
            return (int)POSITION_OUTPUT_ERROR.POSITION_OK;
        }

        public int PluginSetCallback(messageCallback callBackFunc)
        {
            return (int)POSITION_OUTPUT_ERROR.POSITION_OK;
        }

        public OutputTypeEnum GetOutputType()
        {
            return _outputType;
        }

        /// <summary>
        /// Parses the JSON fusion result, formats it, waits the configured delay, sends it and
        /// turns the result into a response; a failed send sets ReUpload and Msg so the caller can
        /// retry. The status window is updated only when refreshStatus is set. Both the host and
        /// the worker thread, through OutputMsgHandle, call this.
        /// </summary>
        public OutputResponseMsgSync PluginDoOutputSync(string strMsg, bool refreshStatus)
        {
            OutputResponseMsgSync rsp = new OutputResponseMsgSync();

            try
            {
                // A null or malformed message throws here or in FormatOutputStr, and the catch
                // reports the failure without sending.
                var fusionInfo = JsonConvert.DeserializeObject<FusionResult>(strMsg);

                string formatMsg = FormatOutputStr(fusionInfo);

                // Blocks the calling thread, including the worker, for DelayTime milliseconds
                // before every send; a negative value other than -1 makes Sleep throw, which the
                // catch reports as a send failure.
                Thread.Sleep(_delayTime);

                rsp.UploadState = _positionOutput.DoOutput(formatMsg);
                string outputInfo = GetErrorMessage(rsp.UploadState);

                var updatePreview = new CUpdatePreview();
                // Keys must match those in ShowStatusWindow.UpdateView, which ignores unknown
                // keys; uploadResponse is added before uploadStatus, so the status item is applied
                // last.
                updatePreview.PreviewArray.Add(new CUpdatePreview.CPreviewParam("uploadResponse", outputInfo));

                if (rsp.UploadState == (int)POSITION_OUTPUT_ERROR.POSITION_OK)
                {
                    updatePreview.PreviewArray.Add(new CUpdatePreview.CPreviewParam("uploadStatus", "OK"));
                }
                else
                {
                    updatePreview.PreviewArray.Add(new CUpdatePreview.CPreviewParam("uploadStatus", "NG"));

                    rsp.ReUpload = true;
                    rsp.Msg = outputInfo;
                }

                if (refreshStatus && _showStatusWindow != null)
                {
                    _showStatusWindow.UpdateView(updatePreview);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").ErrorFormat("[err={0}] synchronous output error.", ex.Message);

                // A parse or format failure reports SEND_ERROR but leaves ReUpload and Msg as the
                // new response object holds them, unlike a failed send.
                rsp.UploadState = (int)POSITION_OUTPUT_ERROR.POSITION_SEND_ERROR;
            }

            return rsp;
        }

        /// <summary>
        /// Only queues the message; the worker thread sends it later and reports through the async
        /// callback. Messages arriving after deinit, with a guid already pending, or when 10000 are
        /// pending are dropped with no callback, and a null guid throws in ContainsKey and is only
        /// logged.
        /// </summary>
        public void PluginDoOutputAsync(string guid, string strMsg, bool refreshStatus)
        {
            try
            {
                if (_exit)
                {
                    return;
                }

                lock (_lockAsync)
                {
                    // A guid that is still pending is ignored, so a repeat before sending gives
                    // one output; once sent and removed, the same guid can be queued again.
                    if (_queneOutput.ContainsKey(guid))
                    {
                        SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").InfoFormat("[guid={0}] The guid has existed", guid);
                        return;
                    }

                    if (_queneOutput.Count < _maxCountMsg)
                    {
                        OutputMsgAsyncParams value = new OutputMsgAsyncParams();
                        value.Guid = guid;
                        value.Msg = strMsg;
                        value.RefreshStatus = refreshStatus;

                        _queneOutput.Add(guid, value);
                        _queneOrder.Enqueue(guid);
                    }
                    else
                    {
                        SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").WarnFormat("[guid={0}] Msg is abandaned", guid);
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").ErrorFormat("[err={0}] asynchronous output error.", ex.Message);
            }
        }

        /// <summary>
        /// The worker reads this field at send time for each message; while it is null, results are
        /// not reported.
        /// </summary>
        public void SetOutputAsyncCallback(OutputAsyncCallback callbackFunc)
        {
            _outputAsyncCallback = callbackFunc;
        }

        private Thread _asyncOutputThread = null;

        private OutputAsyncCallback _outputAsyncCallback = null;

        /// <summary>
        /// Set only by PluginDeInit and never reset, so after deinit this instance accepts no more
        /// asynchronous messages.
        /// </summary>
        private bool _exit;

        public void SetDebugInfoCallback(DebugInfoCallback callback)
        {
        }

        /// <summary>
        /// Compares the model being edited with a fresh model built from the stored plugin
        /// parameters; a failure while rebuilding is logged and reported as unchanged.
        /// </summary>
        public bool IsConfigsChanged()
        {
            try
            {
                ParamModel savedParamModel = new ParamModel();
                PluginParams2ParamModel(m_cPluginInfo.PlguinConfig.PluginParams, ref savedParamModel);

                return IsConfigsChanged(savedParamModel, _bussinessParam);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Applies the model to the formatting fields, then writes every model property back into
        /// the plugin parameters and the XML file; the result of SetParams is not checked, so only
        /// an exception here returns false.
        /// </summary>
        public bool SaveConfigs()
        {
            try
            {
                SetParams();

                ParamModel2PluginParams(BussinessParam, ref m_cPluginInfo.PlguinConfig.PluginParams);
                if (m_cPluginConfig != null)
                {
                    m_cPluginConfig.LoadParamsByPluginInfo(m_cPluginInfo);
                    m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                }

                return true;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").ErrorFormat("[err={0}] save configs error.", ex.Message);

                return false;
            }

        }

        public void SetActivedCallback(WindowActivedCallback func)
        {
            try
            {
                _configActivedCallback = func;

                if (_configWindow != null)
                {
                    _configWindow.SetActivedCallback(func);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").Error(ex);
            }
        }

        public bool HandleComponentMsg(int nMsgType, string strMsg)
        {
            return true;
        }

        /// <summary>
        /// Matches each stored key to a public property of the same name, case-sensitive, setting
        /// string properties directly and int properties through int.Parse; keys without a matching
        /// property are ignored. A value that does not parse, such as "abc" for an int property,
        /// throws and is rethrown, leaving properties set before it already changed.
        /// </summary>
        private void PluginParams2ParamModel(List<ProtocolStruct.PluginParam> srcListPlugin, ref ParamModel dstParamModel)
        {
            try
            {
                if (srcListPlugin == null)
                {
                    return;
                }

                foreach (var storedParam in srcListPlugin)
                {
                    PropertyInfo[] properties = dstParamModel.GetType().GetProperties();
                    foreach (var item in properties)
                    {
                        if (storedParam.ParamKey.Equals(item.Name))
                        {
                            if (item.PropertyType == typeof(string))
                            {
                                item.SetValue(dstParamModel, storedParam.ParamValue);
                                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").DebugFormat("[{0}={1}] Set string", item.Name, storedParam.ParamValue);
                            }
                            else if (item.PropertyType == typeof(int) || item.GetType() == typeof(long))
                            {
                                item.SetValue(dstParamModel, int.Parse(storedParam.ParamValue));
                                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").DebugFormat("[{0}={1}] Set int", item.Name, storedParam.ParamValue);
                            }
                            else
                            {
                                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").ErrorFormat("[name={0},pType={1}] no match.", item.Name, item.PropertyType);
                            }

                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the list from scratch with one entry per public property, storing each value as
        /// its ToString text so PluginParams2ParamModel can parse it back; a property holding null
        /// would throw at ToString.
        /// </summary>
        private void ParamModel2PluginParams(ParamModel srcParamModel, ref List<ProtocolStruct.PluginParam> dstListPlugin)
        {
            dstListPlugin.Clear();

            PropertyInfo[] properties = srcParamModel.GetType().GetProperties();
            foreach (var item in properties)
            {
                ProtocolStruct.PluginParam addParam = new ProtocolStruct.PluginParam();
                addParam.ParamKey = item.Name;
                addParam.ParamValue = item.GetValue(srcParamModel).ToString();

                dstListPlugin.Add(addParam);
            }
        }

        /// <summary>
        /// Configures log4net from log4net.config beside the DLL, marks the plugin enabled and
        /// loads the configuration; when no XML existed, it writes the default model values so the
        /// new file holds every parameter. Failures are only logged, so PluginInit still returns
        /// success.
        /// </summary>
        private void InitConfig()
        {
            try
            {
                log4net.Config.XmlConfigurator.Configure(new FileInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\log4net.config"));

                m_cPluginInfo.PluginEnable = true;

                if (ConfigFileStatus.NOT_FIND == AutoloadConfig())
                {
                    ParamModel2PluginParams(BussinessParam, ref m_cPluginInfo.PlguinConfig.PluginParams);
                    m_cPluginConfig.LoadParamsByPluginInfo(m_cPluginInfo);
                    m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                }

                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").Info("PluginInit Success");
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").ErrorFormat("[err={0}] init config error.", ex.Message);
            }
        }

        /// <summary>
        /// Copies the model into the fields read at output time and passes CharacterInterval to the
        /// output object.
        /// </summary>
        private int SetParams()
        {
            try
            {
                _positionOutput.SetTimeInterval(BussinessParam.CharacterInterval);

                _splitType = BussinessParam.SplitType;
                _frontDelimiter = BussinessParam.FrontDelimiter;
                _backDelimiter = BussinessParam.BackDelimiter;
                _middleDelimiter = BussinessParam.MiddleDelimiter;
                _customNoread = BussinessParam.CustomNoread;
                _weightUnit = BussinessParam.WeightUnit;
                _delayTime = BussinessParam.DelayTime;

                return (int)POSITION_OUTPUT_ERROR.POSITION_OK;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").ErrorFormat("[err={0}] set params error.", ex.Message);
                return (int)POSITION_OUTPUT_ERROR.POSITION_SEND_ERROR;
            }
        }

        /// <summary>
        /// Returns true if any of the eight listed parameters differs; a model property not listed
        /// here does not count as a change, and string comparisons are ordinal and case-sensitive.
        /// </summary>
        private bool IsConfigsChanged(ParamModel oldParamModel, ParamModel newParamModel)
        {
            if (oldParamModel.CharacterInterval.Equals(newParamModel.CharacterInterval) &&
                oldParamModel.SplitType.Equals(newParamModel.SplitType) &&
                oldParamModel.FrontDelimiter.Equals(newParamModel.FrontDelimiter) &&
                oldParamModel.BackDelimiter.Equals(newParamModel.BackDelimiter) &&
                oldParamModel.MiddleDelimiter.Equals(newParamModel.MiddleDelimiter) &&
                oldParamModel.CustomNoread.Equals(newParamModel.CustomNoread) &&
                oldParamModel.WeightUnit.Equals(newParamModel.WeightUnit) &&
                oldParamModel.DelayTime.Equals(newParamModel.DelayTime)
                )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 初始化线程
        /// </summary>
        private void InitThread()
        {
            try
            {
                //创建异步输出线程
                if (OutputTypeEnum.ASYNC_TYPE == _outputType)
                {
                    // The thread is created with default settings, so it is a foreground thread
                    // and keeps the process alive until its loop ends.
                    _asyncOutputThread = new Thread(new ParameterizedThreadStart(OutputMsgThread));
                    _asyncOutputThread.Start();
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").ErrorFormat("[err={0}] create async output thread error.", ex.Message);
            }
        }

        /// <summary>
        /// Interrupts a sleeping worker, then aborts it and waits for it to finish before clearing
        /// the field.
        /// </summary>
        private void DeinitThread()
        {
            try
            {
                //释放异步输出线程
                if (_asyncOutputThread != null)
                {
                    _asyncOutputThread.Interrupt();
                    _asyncOutputThread.Abort();
                    _asyncOutputThread.Join();
                    _asyncOutputThread = null;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").ErrorFormat("[err={0}] free async output thread error.", ex.Message);
            }
        }

        /// <summary>
        /// Runs until _exit is set, taking at most one message each pass and sleeping 20 ms between
        /// passes, so it sends at most about 50 messages per second before delay and send time are
        /// added. An exception on one message is logged and the loop goes on; on exit, pending
        /// messages are cleared without being sent.
        /// </summary>
        private void OutputMsgThread(object param)
        {
            try
            {
                while (!_exit)
                {
                    try
                    {
                        OutputMsgAsyncParams asyncParams = null;

                        lock (_lockAsync)
                        {
                            string key = "";
                            // Takes the oldest queued entry, then removes it inside the same lock
                            // so no other taker sees it.
                            if (_queneOrder.Count > 0)
                            {
                                key = _queneOrder.Dequeue();
                                asyncParams = _queneOutput[key];
                            }

                            if (!String.IsNullOrEmpty(key))
                            {
                                _queneOutput.Remove(key);
                            }
                        }

                        // Sent outside the lock so that queuing from other threads is not blocked
                        // during the delay and send; when the queue was empty the null argument
                        // returns at once.
                        OutputMsgHandle(asyncParams);
                    }
                    catch (Exception ex)
                    {
                        SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").ErrorFormat("[err={0}] take msg from list error", ex.Message);
                    }

                    Thread.Sleep(20);
                }

                lock (_lockAsync)
                {
                    _queneOutput.Clear();
                    _queneOrder.Clear();
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").ErrorFormat("[err={0}] output msg thread error.", ex.Message);
            }
        }

        private void OutputMsgHandle(object obj)
        {
            try
            {
                var param = obj as OutputMsgAsyncParams;
                if (param == null)
                {
                    return;
                }

                OutputResponseMsgSync rsp = PluginDoOutputSync(param.Msg, param.RefreshStatus);

                if (_outputAsyncCallback != null)
                {
                    OutputResponseMsgAsync rspMsg = new OutputResponseMsgAsync();
                    rspMsg.Guid = param.Guid;
                    rspMsg.Msg = rsp.Msg;
                    rspMsg.ReUpload = rsp.ReUpload;
                    rspMsg.UploadState = rsp.UploadState;

                    _outputAsyncCallback(rspMsg);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").ErrorFormat("[err={0}] handle output msg error", ex.Message);
            }
        }

        /// <summary>
        /// Chooses the code text by split type, then converts the weight and builds the JSON
        /// through DataFormat. For split type 0 the codes are joined with GetAllCodeString("", "",
        /// middle delimiter); for any other split type each code gets the front and back delimiters
        /// instead. With no code info or an empty list, the custom no-read text is used, wrapped in
        /// the delimiters unless split type is 0.
        /// </summary>
        private string FormatOutputStr(FusionResult fusionInfo)
        {
            try
            {
                string codeFormat = "";
                if (fusionInfo.CodeInfo == null)
                {
                    codeFormat = _splitType == 0 ? _customNoread : (_frontDelimiter + _customNoread + _backDelimiter);
                }
                else if (fusionInfo.CodeInfo.GetAllCodeList().Count == 0)
                {
                    codeFormat = _splitType == 0 ? _customNoread : (_frontDelimiter + _customNoread + _backDelimiter);
                }
                else
                {
                    codeFormat = _splitType == 0 ? fusionInfo.CodeInfo.GetAllCodeString("", "", _middleDelimiter) : fusionInfo.CodeInfo.GetAllCodeString(_frontDelimiter, _backDelimiter, "");
                }

                // Changes the deserialized object in place before its weight is read, so with
                // WeightUnit 1 a weight of 1.25 goes out as 1250.
                UnitTurn(ref fusionInfo);

                return _dataFormat.FormatDataToJson(_dataFormat.FormatKey(codeFormat), fusionInfo.WeightInfo.WeightValue);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexPositionPlugin").ErrorFormat("[err={0}] format output msg error.", ex.Message);
                // Nothing is sent: the caller reports the failure.
                throw;
            }
        }

        /// <summary>
        /// A missing WeightInfo throws here; FormatOutputStr rethrows it and PluginDoOutputSync
        /// reports a send failure.
        /// </summary>
        private void UnitTurn(ref FusionResult fusionInfo)
        {
            if ((int)WEIGHT_UNIT.WEIGHT_G == _weightUnit)
            {
                fusionInfo.WeightInfo.WeightValue = fusionInfo.WeightInfo.WeightValue * 1000;
            }
        }

        #region 多语言

        /// <summary>
        /// Merges the language resources for the whole process first, so a config window switched
        /// afterwards finds the new resources.
        /// </summary>
        private void SwitchLanguage(LanguageTypeEnum language)
        {
            SingleInstance<LanguageResources>.GetInstance().MergeResource(language);

            if (_configWindow != null)
            {
                _configWindow.SwitchLanguage(language);
            }
        }

        /// <summary>
        /// Static, so every instance of this class in the process shares this one lock for its
        /// queue operations.
        /// </summary>
        static private object _lockAsync = new object();

        #endregion
    }
}
