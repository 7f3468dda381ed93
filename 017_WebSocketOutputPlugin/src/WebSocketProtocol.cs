/*
 * Turns fusion results (codes, volume, weight) into text from a configurable template and sends it
 * through a WebSocket manager, either synchronously or from a queue drained by a background
 * thread. Settings move between the plugin's XML parameter list and a ParamModel by reflection,
 * and SetParams copies them into the formatting fields used for each send. The synchronous send
 * can wait for a JSON reply and judge success by a configured key and value. Callers are expected
 * to run PluginInit first, set the formatting fields through SetPluginConfig or SaveConfigs, and
 * call PluginDeInit last. A separate car-code path pairs each trigger with a code received shortly
 * before or after it.
 */
using IPluginProtocol;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ProtocolStruct;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using PriteNex.Common;

namespace WebSocketOutputPlugin
{
    public class WebSocketProtocol : PluginInterface, PluginInterfaceExtend, PluginConfigsInterface, PluginHandleMsgInterface, PluginInterfaceMsg, PluginInterfaceFusionProcess, PluginInterfaceFusionProcessEx
    {
        /// <summary>
        /// AutoloadConfig returns ALREADY_EXIST when the XML was read and NOT_FIND when a default
        /// file had to be written; InitConfig uses NOT_FIND to fill that new file with the default
        /// parameters.
        /// </summary>
        public enum ConfigFileStatus
        {
            ALREADY_EXIST = 1,
            NOT_FIND = 2,
            ERROR = -1
        };
        private LanguageTypeEnum _language = LanguageTypeEnum.zh_CN;
        /// <summary>
        /// 插件的配置
        /// </summary>
        private PluginInfoConfig m_cPluginConfig = null;
        /// <summary>
        /// 配置文件路径
        /// </summary>
        private string m_strConfigXml = "";

        /// <summary>
        /// 插件的数据
        /// </summary>
        public PluginInfo m_cPluginInfo = new PluginInfo();

        /// <summary>
        /// 消息回调
        /// </summary>
        private componentMsgCallback m_fComMsgCallback = null;
        private OutputAsyncCallback _outputAsyncCallback = null;
        private DebugInfoCallback _debugInfoCallback = null;

        /// <summary>
        /// Pending asynchronous outputs in arrival order, keyed by guid. Every access goes through
        /// _lockAsync, because PluginDoOutputAsync adds from the caller's thread while
        /// OutputMsgThread removes from the front.
        /// </summary>
        private List<KeyValuePair<string, OutputMsgAsyncParams>> _listOutput = new List<KeyValuePair<string, OutputMsgAsyncParams>>();
        /// <summary>
        /// Static, so one lock object is shared by every instance of this class in the process.
        /// </summary>
        private static object _lockAsync = new object();
        /// <summary>
        /// Set by PluginDeInit; once true, new asynchronous requests are ignored and the worker
        /// loop ends after its current pass.
        /// </summary>
        private bool _exit = false;
        /// <summary>
        /// Queue cap: while 10000 entries are pending, each further request is logged as abandoned
        /// and dropped.
        /// </summary>
        private const int _maxCountMsg = 10000;

        private Thread m_ThreadAsyUpload = null;

        private Timer _heartTimer = null;


        private ShowStatusWindow _showStatusWindow = null;
        private ConfigWindow _configWindow = null;
        /// <summary>
        /// Handle the current config window was built for; SetConfigHandle rebuilds the window when
        /// a different handle arrives.
        /// </summary>
        private int _configWindowHandle = 0;
        /// <summary>
        /// Kept so that a config window created later still receives the callback set earlier
        /// through SetActivedCallback.
        /// </summary>
        private WindowActivedCallback _configActivedCallback = null;

        private WebSocketServerImp m_cWebSocketManager = new WebSocketServerImp();

        /// <summary>
        /// Set by SetWaitEventFinish when a reply arrives, and waited on by PluginDoOutputSync when
        /// replies are enabled.
        /// </summary>
        private AutoResetEvent m_eGetWSResponse = new AutoResetEvent(false);
        #region 插件业务参数

        /// <summary>
        /// 输出方式：0-远程-同步，1-远程-异步
        /// </summary>
        private OutputTypeEnum _outputType = OutputTypeEnum.ASYNC_TYPE;

        /// <summary>
        /// 插件业务参数
        /// </summary>
        private ParamModel _bussinessParam = new ParamModel();

        /// <summary>
        /// 数据模板
        /// </summary>
        private string _dataTemplate = "";

        /// <summary>
        /// 前置分隔符
        /// </summary>
        private string _frontDelimiter = "";

        /// <summary>
        /// 后置分隔符
        /// </summary>
        private string _backDelimiter = "";

        /// <summary>
        /// 条码间分隔符
        /// </summary>
        private string _middleDelimiter = "";

        /// <summary>
        /// 未识别内容
        /// </summary>
        private string _customNoread = "";

        /// <summary>
        /// 格式化数据结构对象
        /// </summary>
        private FusionDataFormat _dataFormat = new FusionDataFormat();

        /// <summary>
        /// 0 joins the codes with the middle delimiter; any other value wraps each code in the
        /// front and back delimiters.
        /// </summary>
        private int _splitType = 0;

        /// <summary>
        /// 体积单位转换
        /// </summary>
        private int _volumeUint = 0;

        /// <summary>
        /// 重量单位转换
        /// </summary>
        private int _weightUnit = 0;

        /// <summary>
        /// 延时时间
        /// </summary>
        private int _delayTime = 0;
        /// <summary>
        /// Latest car code delivered by SetCarCode. MatchCarCode resets it to DefaultCarCode after
        /// each binding, so a code is bound to one trigger only.
        /// </summary>
        protected string _strCarCode = "";
        /// <summary>
        /// Signalled by SetCarCode to end the wait in MatchCarCode early.
        /// </summary>
        private AutoResetEvent m_cCarIdEvent = new AutoResetEvent(false);
        private static object m_lockCarId = new object();
        /// <summary>
        /// Unix epoch moved to local time, so subtracting it from the local DateTime.Now in
        /// GetTimeStamp gives approximately the milliseconds since the epoch.
        /// </summary>
        public static DateTime Dt1970 = new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();

        /// <summary>
        /// GetTimeStamp value recorded when the last car code arrived; it starts at 0, so before
        /// any code arrives every trigger treats the stored code as too old.
        /// </summary>
        private long m_lGetCarIdTime = 0;
        #endregion
        /// <summary>
        /// 唯一标识
        /// </summary>
        public string m_strGuid
        {
            get; set;
        }

        /// <summary>
        /// 语言配置
        /// </summary>
        public LanguageTypeEnum Language
        {
            get
            {
                return _language;
            }
            set
            {
                // SwitchLanguage runs only on a real change, so setting the same language again
                // does not merge resources or touch the config window.
                if (_language != value)
                {
                    _language = value;
                    SwitchLanguage(value);
                }
            }
        }


        /// <summary>
        /// 加载配置文件
        /// </summary>
        /// <returns></returns>
        public ConfigFileStatus AutoloadConfig()
        {
            // The file name comes from the assembly name, e.g. a DLL named
            // WebSocketOutputPlugin.dll gives WebSocketOutputPluginConfig.xml, which
            // GetPluginCfgPath turns into the full path.
            m_strConfigXml = PluginInfoConfig.GetPluginCfgPath(String.Format("{0}Config.xml", GetModuleName()));
            ConfigFileStatus result = ConfigFileStatus.ERROR;
            if (File.Exists(m_strConfigXml))
            {
                m_cPluginConfig = new PluginInfoConfig(m_strConfigXml);// 读取配置信息
                m_cPluginInfo = m_cPluginConfig.CopyToPluginInfo();
                result = ConfigFileStatus.ALREADY_EXIST;
                // Overwrites the matching properties of the live model with the stored values;
                // properties with no stored key keep their defaults.
                PluginParams2ParamModel(m_cPluginInfo.PlguinConfig.PluginParams, ref this._bussinessParam);
            }
            else
            {
                // No file yet: an empty config is written and _bussinessParam keeps its defaults,
                // which InitConfig then writes into the file.
                m_cPluginConfig = new PluginInfoConfig();
                //新建默认的配置文件
                m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                result = ConfigFileStatus.NOT_FIND;
            }
            //附加信息
            string strDesPath = GetCurrentPath() + ".bin";
            PluginDescriptionConfig cPluginAttach = new PluginDescriptionConfig();
            int nRes = cPluginAttach.LoadPluginDesConfig(GetModuleName(), strDesPath);
            // Only a successful load (0) overrides the names, type and guid; otherwise m_strGuid
            // takes whatever PluginGuid the XML produced.
            if (nRes == 0)
            {
                m_cPluginInfo.PluginName = cPluginAttach.m_xnConfigNameCh.InnerText;
                m_cPluginInfo.PluginNameEn = cPluginAttach.m_xnConfigNameEn.InnerText;
                m_cPluginInfo.PluginType = cPluginAttach.m_xnConfigPluginType.InnerText;
                m_cPluginInfo.PluginGuid = cPluginAttach.m_xnConfigSerialNum.InnerText;
            }
            m_strGuid = m_cPluginInfo.PluginGuid;
            return result;
        }

        private string GetCurrentPath()
        {
            String strPath = Assembly.GetExecutingAssembly().Location;
            // Drops everything from the last dot on, keeping directory and base name.
            return strPath.Substring(0, strPath.LastIndexOf('.'));
        }
        private string GetCurrentDllFullPath()
        {
            return Assembly.GetExecutingAssembly().Location;
        }
        private string GetModuleName()
        {
            String strPath = Assembly.GetExecutingAssembly().Location;
            // Takes the text between the last backslash and the last dot, e.g.
            // C:\p\WebSocketOutputPlugin.dll gives WebSocketOutputPlugin. The path must contain a
            // dot after the last backslash, or the computed length is negative and Substring
            // throws.
            return strPath.Substring(strPath.LastIndexOf('\\') + 1, strPath.LastIndexOf('.') - strPath.LastIndexOf('\\') - 1);
        }



        public ParamModel BussinessParam
        {
            get { return _bussinessParam; }
        }

        /// <summary>
        /// Returns 0 even if configuration failed, since InitConfig logs and swallows its own
        /// errors; only failures in the later steps return -1.
        /// </summary>
        public int PluginInit()
        {
            try
            {
                // Loads the XML before the worker starts and before the manager is given
                // BussinessParam, so both see the stored settings. The formatting fields are not
                // set here; they are only filled by SetParams.
                InitConfig();

                InitThread();

                SingleInstance<LanguageResources>.GetInstance().MergeResource(Language);

                // Hands this instance to the manager before passing the parameters.
                m_cWebSocketManager.SetProtocol(this);

                m_cWebSocketManager.SetWebSocketParam(BussinessParam);

                return 0;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").ErrorFormat("[err={0}] plugin init error.", ex.Message);
                return -1;
            }
        }

        public int PluginDeInit()
        {
            try
            {
                // Set first so that no new asynchronous request is queued while shutdown proceeds
                // and the worker loop can end.
                _exit = true;
                //插件反初始化
                m_cPluginInfo.PluginEnable = false;

                m_cWebSocketManager.Stop();

                //保存插件信息
                if (m_cPluginConfig != null)
                {
                    // Writes back whatever m_cPluginInfo holds, which is what SaveConfigs or
                    // InitConfig last put into PluginParams, not unsaved edits in the live model.
                    m_cPluginConfig.LoadParamsByPluginInfo(m_cPluginInfo);
                    m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                }


                if (_configWindow != null)
                {
                    // The windows are WPF objects, so they are closed on the application
                    // dispatcher; Invoke blocks until each close finishes.
                    Application.Current.Dispatcher.Invoke(delegate ()
                    {
                        _configWindow.Close();
                        _configWindow = null;
                    });
                }
                if (_showStatusWindow != null)
                {

                    Application.Current.Dispatcher.Invoke(delegate ()
                    {
                        _showStatusWindow.Close();
                        _showStatusWindow = null;
                    });
                }

                // Runs after _exit is set, so a worker that is still running also leaves its loop.
                DeinitThread();

                return 0;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").ErrorFormat("[err={0}] plugin deinit error.", ex.Message);
                return -1;
            }
        }

        public string GetErrorMessage(int nErrorType)
        {
            string str = "";
            // Codes other than these two give an empty string.
            switch (nErrorType)
            {
                case (int)ErrorCode.EU_COMMOM_REEOR_CODE_RETURN_FAIL:
                    {
                        str = "Fail";
                        break;
                    }
                case (int)ErrorCode.EU_COMMOM_REEOR_CODE_RETURN_SUCCESS:
                    {
                        str = "Succeed";
                        break;
                    }
            }
            return str;
        }

        public int SetUpdateHandle(int handle)
        {
            try
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").DebugFormat("[showStatusWindowHandle={0}]", handle);
                // The first handle creates the window and immediately shows the current connection
                // state; later handles only re-parent the existing window.
                if (_showStatusWindow == null)
                {
                    _showStatusWindow = new ShowStatusWindow(handle);
                    _showStatusWindow.Show();
                    UpdateWebSocketStatus(m_cWebSocketManager.WebSocketStatus);
                }
                else
                {
                    _showStatusWindow.UpdateWindowState(handle);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").ErrorFormat("[err={0}] set show status window handle error.", ex.Message);
                return -1;
            }
            return 0;
        }

        public int SetConfigHandle(int handle, ShowSaveResultDialogCallback showResult)//设置配置信息界面句柄
        {
            SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").DebugFormat("[configWindowHandle={0}]", handle);
            int nRet = 0;
            try
            {
                // A new host handle makes the old window unusable, so it is closed and rebuilt
                // below.
                if (_configWindowHandle != handle)
                {
                    if (_configWindow != null)
                    {
                        _configWindow.Close();
                        _configWindow = null;
                    }
                }

                if (_configWindow == null)
                {
                    // Reloads the live model from the saved parameter list, so a new window shows
                    // the saved values and discards edits that were never saved.
                    PluginParams2ParamModel(m_cPluginInfo.PlguinConfig.PluginParams, ref this._bussinessParam);
                    _configWindow = new ConfigWindow(this, handle, showResult);
                    _configWindowHandle = handle;
                }
                // Reapplied on every call so the window always carries the latest callback.
                _configWindow.SetActivedCallback(this._configActivedCallback);
                _configWindow.Show();
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").ErrorFormat("[err={0}] set config window handle error.", ex.Message);
            }
            // Always 0; exceptions are only logged.
            return nRet;
        }

        public int SetPluginConfig(string strConfig)
        {
            // The argument is ignored; this only copies the current BussinessParam into the
            // formatting fields.
            return SetParams();
        }

        public int PluginSetComponentMsgCallback(componentMsgCallback callBackFunc)
        {
            m_fComMsgCallback = callBackFunc;
            return 0;
        }

        public void SendComponentMsg(int msgId, string msgInfo)
        {
            if (m_fComMsgCallback != null)
            {
                m_fComMsgCallback(msgId, msgInfo);
            }
        }

        public string GetPluginConfig()
        {
            return "";
        }

        public int PluginDoOutput(String strMsg)
        {
            return 0;
        }

        public int PluginSetCallback(messageCallback callBackFunc)
        {
            return 0;
        }

        public OutputTypeEnum GetOutputType()
        {
            return this._outputType;
        }

        public OutputResponseMsgSync PluginDoOutputSync(string strMsg, bool refreshStatus)
        {
            OutputResponseMsgSync result = new OutputResponseMsgSync();
            try
            {
                FusionResult fusionInfo = JsonConvert.DeserializeObject<FusionResult>(strMsg);
                // Formatting errors are rethrown, so the catch below marks the result as failed
                // and nothing is sent.
                string wsMsg = FormatOutputStr(fusionInfo);

                // Pauses DelayTime milliseconds (as last copied by SetParams) before each send.
                Thread.Sleep(_delayTime);
                string strTipMessage = "";

                // Clears the previous reply so a stale answer cannot be read as the reply to this
                // message.
                m_cWebSocketManager.WSResponseMsg = string.Empty;
                // The event is reset before the send, so a fast reply still releases the wait.
                m_eGetWSResponse.Reset();

                int nRet = m_cWebSocketManager.SendMessage(wsMsg);

                if (BussinessParam.WebSocketResponseEnable)
                {
                    // Waits at most TimeOut milliseconds. On timeout the reply stays empty,
                    // MatchResponseValueByKey returns false with "No message", and the state
                    // becomes EU_NETWORK_PROCESS_ERROR; the send result nRet is not consulted in
                    // this branch.
                    m_eGetWSResponse.WaitOne(BussinessParam.TimeOut);

                    string wsResponseMsg = m_cWebSocketManager.WSResponseMsg;
                    //结果
                    result.UploadState = (MatchResponseValueByKey(wsResponseMsg, ref strTipMessage)) ? (int)ErrorCode.EU_NETWORK_SEND_SUCCESS : (int)ErrorCode.EU_NETWORK_PROCESS_ERROR;
                }
                else
                {
                    //提示信息
                    strTipMessage = GetError(nRet);
                    // Without replies, the manager's send code is the upload state and GetError
                    // turns it into the tip text.
                    result.UploadState = nRet;
                }

                CUpdatePreview updatePreview = new CUpdatePreview();
                updatePreview.PreviewArray.Add(new CUpdatePreview.CPreviewParam("uploadResponse", strTipMessage));
                // Any state other than EU_NETWORK_SEND_SUCCESS is shown as NG and asks the caller
                // to re-upload with the tip text as the message.
                if (result.UploadState == (int)ErrorCode.EU_NETWORK_SEND_SUCCESS)
                {
                    updatePreview.PreviewArray.Add(new CUpdatePreview.CPreviewParam("uploadStatus", "OK"));
                }
                else
                {
                    updatePreview.PreviewArray.Add(new CUpdatePreview.CPreviewParam("uploadStatus", "NG"));
                    result.ReUpload = true;
                    result.Msg = strTipMessage;
                };

                // The asynchronous path passes the caller's flag through, so a caller can send
                // without updating the status window.
                if (refreshStatus && _showStatusWindow != null)
                {
                    _showStatusWindow.UpdateView(updatePreview);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").ErrorFormat("[err={0}] synchronous output error.", ex.Message);
                result.UploadState = (int)ErrorCode.EU_COMMOM_REEOR_CODE_RETURN_FAIL;
            }
            return result;
        }

        public void PluginDoOutputAsync(string guid, string strMsg, bool refreshStatus)
        {
            try
            {
                // After PluginDeInit, requests are dropped silently.
                if (_exit)
                {
                    return;
                }

                lock (_lockAsync)
                {
                    // A guid still waiting in the queue is not queued twice; once the worker has
                    // removed it, the same guid can be queued again.
                    if (_listOutput.Exists((KeyValuePair<string, OutputMsgAsyncParams> t) => { return t.Key == guid; }))
                    {
                        SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").InfoFormat("[guid={0}] The guid has existed", guid);
                        return;
                    }

                    // Below the cap the request is stored; at the cap it is discarded with only a
                    // warning and no callback.
                    if (_listOutput.Count < _maxCountMsg)
                    {
                        OutputMsgAsyncParams paramMsg = new OutputMsgAsyncParams();
                        paramMsg.Guid = guid;
                        paramMsg.Msg = strMsg;
                        paramMsg.RefreshStatus = refreshStatus;
                        _listOutput.Add(new KeyValuePair<string, OutputMsgAsyncParams>(guid, paramMsg));
                    }
                    else
                    {
                        SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").WarnFormat("[guid={0}] Msg is abandaned", guid);
                    }

                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").ErrorFormat("[err={0}] asynchronous output error.", ex.Message);
            }

        }

        public void SetOutputAsyncCallback(OutputAsyncCallback callbackFunc)
        {
            // Without this callback, results of asynchronous sends are computed and then dropped.
            _outputAsyncCallback = callbackFunc;
        }

        public void SetDebugInfoCallback(DebugInfoCallback callback)
        {
            _debugInfoCallback = callback;
        }

        public void SendDebugInfo(string msg, DebugInfoTypeEnum infoType = DebugInfoTypeEnum.Normal)
        {
            if (_debugInfoCallback != null)
            {
                _debugInfoCallback(infoType, msg);
            }
        }

        public bool IsConfigsChanged()
        {
            try
            {
                // Builds a fresh model from the saved parameter list and compares it with the live
                // model, so edits made in the config window but not yet saved count as changes.
                ParamModel paramModel = new ParamModel();
                PluginParams2ParamModel(m_cPluginInfo.PlguinConfig.PluginParams, ref paramModel);
                return IsConfigsChanged(paramModel, _bussinessParam);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").Error(ex);
                // A parse failure while reading the saved list reports "no change".
                return false;
            }
        }

        public bool SaveConfigs()
        {
            try
            {
                // Order matters: the formatting fields are refreshed, the live model is written
                // into the parameter list, the manager gets the new settings, and then the list is
                // saved to the XML.
                SetParams();
                ParamModel2PluginParams(BussinessParam, ref m_cPluginInfo.PlguinConfig.PluginParams);

                // The return value comes from the manager only; the file is saved even when this
                // is false.
                bool res = m_cWebSocketManager.SetWebSocketParam(BussinessParam);

                //保存插件信息
                if (m_cPluginConfig != null)
                {
                    m_cPluginConfig.LoadParamsByPluginInfo(m_cPluginInfo);
                    m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                }
                // Any pending car code is discarded so the next trigger starts from the new
                // default.
                _strCarCode = BussinessParam.DefaultCarCode;
                return res;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").ErrorFormat("[err={0}] save configs error.", ex.Message);
                return false;
            }
        }

        public void SetActivedCallback(WindowActivedCallback func)
        {
            try
            {
                // Stored first so a window created later also gets it in SetConfigHandle.
                _configActivedCallback = func;
                if (_configWindow != null)
                {
                    _configWindow.SetActivedCallback(func);
                }

            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").Error(ex);
            }
        }

        public bool HandleComponentMsg(int nMsgType, string strMsg)
        {
            return true;
        }

        public int DoCodeFilter(string strCode)
        {
            // Every code gets FRR_FILTER_POS; no filtering happens here.
            return (int)FilterReturnResult.FRR_FILTER_POS;
        }

        private void PluginParams2ParamModel(List<ProtocolStruct.PluginParam> srcListPlugin, ref ParamModel dstParamModel)
        {
            try
            {
                // A null list leaves the model untouched.
                if (srcListPlugin == null)
                {
                    return;
                }

                foreach (ProtocolStruct.PluginParam param in srcListPlugin)
                {
                    // Keys match property names exactly and case-sensitively; keys with no
                    // matching property are ignored.
                    foreach (PropertyInfo pi in dstParamModel.GetType().GetProperties())
                    {
                        if (param.ParamKey.Equals(pi.Name))
                        {
                            if (pi.PropertyType == typeof(string))
                            {
                                pi.SetValue(dstParamModel, param.ParamValue);
                                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").DebugFormat("[{0}={1}] Set string", pi.Name, param.ParamValue);
                            }
                            else if (pi.PropertyType == typeof(int) || pi.GetType() == typeof(long))
                            {
                                // Int32.Parse throws on non-numeric text; the exception is logged
                                // and rethrown below, leaving properties set so far already
                                // changed.
                                pi.SetValue(dstParamModel, Int32.Parse(param.ParamValue));
                                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").DebugFormat("[{0}={1}] Set int", pi.Name, param.ParamValue);
                            }
                            else if (pi.PropertyType == typeof(bool))
                            {
                                // bool.Parse accepts "True" or "False" in any case, which is the
                                // form ParamModel2PluginParams writes.
                                pi.SetValue(dstParamModel, bool.Parse(param.ParamValue));
                                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").DebugFormat("[{0}={1}] Set bool", pi.Name, param.ParamValue);
                            }
                            else
                            {
                                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").ErrorFormat("[name={0},pType={1}] no match.", pi.Name, pi.PropertyType);
                            };
                            // Stops at the first property with this name and moves to the next
                            // key.
                            break;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").Error(ex);
                // Rethrown, so each caller decides: InitConfig logs it, IsConfigsChanged answers
                // false, SetConfigHandle logs without showing a window.
                throw;
            }
        }

        private void ParamModel2PluginParams(ParamModel srcParamModel, ref List<ProtocolStruct.PluginParam> dstListPlugin)
        {
            // The list is rebuilt from scratch with one entry per public property, so keys no
            // longer in ParamModel disappear from the saved file.
            dstListPlugin.Clear();
            foreach (PropertyInfo pi in srcParamModel.GetType().GetProperties())
            {
                PluginParam param = new PluginParam();
                param.ParamKey = pi.Name;
                // Values are stored as ToString text; every property must be non-null here, or
                // ToString throws.
                param.ParamValue = pi.GetValue(srcParamModel).ToString();
                dstListPlugin.Add(param);
            }
        }

        private void InitConfig()
        {
            try
            {
                // Reads log4net settings from log4net.config in the DLL's directory; a failure is
                // logged and setup continues.
                log4net.Config.XmlConfigurator.Configure(new FileInfo(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\log4net.config"));
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").ErrorFormat("1 [err={0}] init config error.", ex);
            }

            try
            {
                m_cPluginInfo.PluginEnable = true;
                // A missing file gets the default model written into it at once, so the next start
                // finds a complete parameter list.
                if (ConfigFileStatus.NOT_FIND == AutoloadConfig())
                {
                    ParamModel2PluginParams(BussinessParam, ref m_cPluginInfo.PlguinConfig.PluginParams);
                    m_cPluginConfig.LoadParamsByPluginInfo(m_cPluginInfo);
                    m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                }
                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").Info("PluginInit Success");
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").ErrorFormat("2 [err={0}] init config error.", ex);
            }

        }
        private int SetParams()
        {
            try
            {
                // Snapshot used by FormatOutputStr and the delay until the next SetParams.
                // FormatDataWildcard, by contrast, reads the middle delimiter, code template and
                // no-read text straight from BussinessParam, so those take effect without this
                // step.
                _dataTemplate = BussinessParam.DataTemplate;
                _splitType = BussinessParam.SplitType;
                _frontDelimiter = BussinessParam.FrontDelimiter;
                _backDelimiter = BussinessParam.BackDelimiter;
                _middleDelimiter = BussinessParam.MiddleDelimiter;
                _customNoread = BussinessParam.CustomNoread;
                _volumeUint = BussinessParam.VolumeUnit;
                _weightUnit = BussinessParam.WeightUnit;
                _delayTime = BussinessParam.DelayTime;

                return 0;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").ErrorFormat("[err={0}] set params error.", ex.Message);
                return -1;
            }
        }

        private bool IsConfigsChanged(ParamModel oldParamModel, ParamModel newParamModel)
        {
            // Both models have the same type, so their JSON lists properties in the same order and
            // any differing value makes the strings differ.
            return JsonConvert.SerializeObject(oldParamModel) != JsonConvert.SerializeObject(newParamModel);
        }

        private void InitThread()
        {
            // The worker exists only in asynchronous mode; in synchronous mode the queue is never
            // drained.
            if (OutputTypeEnum.ASYNC_TYPE == _outputType)
            {
                if (m_ThreadAsyUpload == null)
                {
                    m_ThreadAsyUpload = new System.Threading.Thread(OutputMsgThread);
                    m_ThreadAsyUpload.Start();
                }
                else
                {
                    // A second PluginInit aborts the running worker and waits for it before
                    // starting a new one, so only one worker drains the queue.
                    m_ThreadAsyUpload.Abort();
                    m_ThreadAsyUpload.Join();
                    m_ThreadAsyUpload = null;
                    m_ThreadAsyUpload = new System.Threading.Thread(OutputMsgThread);
                    m_ThreadAsyUpload.Start();
                }
            }
        }

        private void DeinitThread()
        {
            try
            {
                if (m_ThreadAsyUpload != null)
                {
                    // Abort ends the worker even if it is in the middle of a send; Join waits
                    // until it has stopped.
                    m_ThreadAsyUpload.Abort();
                    m_ThreadAsyUpload.Join();
                    m_ThreadAsyUpload = null;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").ErrorFormat("[err={0}] DeinitThread error.", ex.Message);
            }
        }
        private void OutputMsgThread(object param)
        {
            try
            {
                // Each pass takes at most one message and then sleeps 20 ms, so the queue drains
                // at no more than about 50 messages per second.
                while (!_exit)
                {
                    try
                    {
                        OutputMsgAsyncParams paramMsg = null;
                        lock (_lockAsync)
                        {
                            if (_listOutput.Count > 0)
                            {
                                KeyValuePair<string, OutputMsgAsyncParams> guidParam = _listOutput[0];
                                _listOutput.RemoveAt(0);
                                // An entry with an empty key is removed without being sent.
                                if (!string.IsNullOrEmpty(guidParam.Key))
                                {
                                    paramMsg = guidParam.Value;
                                }
                            }
                        }

                        // Called with null when nothing was dequeued; OutputMsgHandle returns at
                        // once for null.
                        OutputMsgHandle(paramMsg);
                    }
                    catch (Exception ex)
                    {
                        SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").Error(ex);
                    }

                    Thread.Sleep(20);
                }

                // Messages still queued at shutdown are discarded without a callback.
                lock (_lockAsync)
                {
                    _listOutput.Clear();
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").ErrorFormat("[err={0}] output msg thread error.", ex.Message);
            }
        }

        private void OutputMsgHandle(object obj)
        {
            try
            {
                OutputMsgAsyncParams paramMsg = obj as OutputMsgAsyncParams;
                if (paramMsg == null)
                {
                    return;
                }

                // The queued message goes through the same synchronous path on this worker thread,
                // including its delay and reply wait.
                OutputResponseMsgSync output = PluginDoOutputSync(paramMsg.Msg, paramMsg.RefreshStatus);
                if (_outputAsyncCallback != null)
                {
                    OutputResponseMsgAsync responseMsg = new OutputResponseMsgAsync();
                    // The guid lets the host match this result to the request it queued.
                    responseMsg.Guid = paramMsg.Guid;
                    responseMsg.Msg = output.Msg;
                    responseMsg.ReUpload = output.ReUpload;
                    responseMsg.UploadState = output.UploadState;
                    _outputAsyncCallback(responseMsg);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").Error(ex);
            }
        }

        /// <summary>
        /// Builds the barcode part and fills the template. With split type 0, codes are joined by
        /// the middle delimiter. With any other split type, each code gets the front and back
        /// delimiters instead. No-read uses CustomNoread, which is wrapped in front and back
        /// delimiters when split type is nonzero. Any error is thrown on to the caller, which
        /// sends nothing.
        /// </summary>
        private string FormatOutputStr(FusionResult fusionInfo)
        {
            try
            {
                string strCodeInfo = "";
                // A null code list and an empty one both yield the no-read text.
                if (fusionInfo.CodeInfo == null)
                {
                    strCodeInfo = (_splitType == 0) ? _customNoread : FormatBinaryWildcard(_frontDelimiter) + _customNoread + FormatBinaryWildcard(_backDelimiter);
                }
                else
                {
                    if (fusionInfo.CodeInfo == null)
                    {
                        strCodeInfo = (_splitType == 0) ? _customNoread : FormatBinaryWildcard(_frontDelimiter) + _customNoread + FormatBinaryWildcard(_backDelimiter);
                    }
                    else if (fusionInfo.CodeInfo.GetAllCodeList().Count == 0)
                    {
                        strCodeInfo = (_splitType == 0) ? _customNoread : FormatBinaryWildcard(_frontDelimiter) + _customNoread + FormatBinaryWildcard(_backDelimiter);
                    }
                    else
                    {
                        strCodeInfo = (_splitType == 0) ? fusionInfo.CodeInfo.GetAllCodeString("", "", FormatBinaryWildcard(_middleDelimiter)) : fusionInfo.CodeInfo.GetAllCodeString(FormatBinaryWildcard(_frontDelimiter), FormatBinaryWildcard(_backDelimiter), "");
                    }
                }

                // Units are converted in place before the template is filled, so the template sees
                // converted values.
                UnitTurn(ref fusionInfo);
                string strOutput = FormatDataWildcard(fusionInfo, strCodeInfo, _dataTemplate);
                // Binary wildcards are resolved once more over the whole output, after the code
                // part has been built.
                return FormatBinaryWildcard(strOutput);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").ErrorFormat("[err={0}] format output msg error.", ex.Message);
                throw;
            }

        }

        private string FormatDataWildcard(FusionResult fusionResult, string code, string strInfo)
        {
            try
            {
                return _dataFormat.FormatData(fusionResult, code, strInfo, BussinessParam.MiddleDelimiter, BussinessParam.CodeTemplate, BussinessParam.CustomNoread);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").ErrorFormat("[err={0}] format data wildcard error.", ex.Message);
                // A template error produces an empty message rather than an exception, so an empty
                // string is still sent.
                return "";
            }
        }

        private string FormatBinaryWildcard(string strInfo)
        {
            return _dataFormat.FormatBinary(strInfo);
        }

        private void UnitTurn(ref FusionResult fusionInfo)
        {
            // Example with unit 1: length 250 becomes 25 and volume 6000000 becomes 6000; with any
            // other value the numbers pass through unchanged.
            if (1 == _volumeUint)
            {
                fusionInfo.VolumeInfo.Length /= 10;
                fusionInfo.VolumeInfo.Width /= 10;
                fusionInfo.VolumeInfo.Height /= 10;
                fusionInfo.VolumeInfo.VolumeValue /= 1000;
            }

            if (1 == _weightUnit)
            {
                // Example with unit 1: weight 1.5 becomes 1500.
                fusionInfo.WeightInfo.WeightValue *= 1000;
            }
        }


        private void SwitchLanguage(LanguageTypeEnum language)
        {
            // Resources are merged before the open config window switches, so it picks up the new
            // strings.
            SingleInstance<LanguageResources>.GetInstance().MergeResource(language);
            if (_configWindow != null)
            {
                _configWindow.SwitchLanguage(language);
            }
        }

        public void UpdateWebSocketStatus(int nFlag)
        {
            CUpdatePreview updatePreview = new CUpdatePreview();
            //左侧状态信息
            if (nFlag == (int)ErrorCode.EU_COMMOM_REEOR_CODE_RETURN_SUCCESS)
            {
                updatePreview.PreviewArray.Add(new CUpdatePreview.CPreviewParam("activeStatus", "OK"));
            }
            else
            {
                updatePreview.PreviewArray.Add(new CUpdatePreview.CPreviewParam("activeStatus", string.Format("NG({0})", GetError(nFlag))));

            }

            // Without a status window the update is built and dropped; SetUpdateHandle shows the
            // current state when the window appears.
            if (_showStatusWindow != null)
            {
                _showStatusWindow.UpdateView(updatePreview);
            }
        }

        private string GetError(long nRet)
        {
            string strMessage = "";
            // The server-start success code maps to "Succeed"; every other code goes through the
            // switch, and unknown codes give "UnKnow".
            if (nRet != (int)ErrorCode.EU_NETWORK_START_SERVER_SUCCESS)
            {
                switch (nRet)
                {

                    case (int)ErrorCode.EU_NETWORK_SEND_SUCCESS:
                        strMessage = "Output success";
                        break;
                    case (int)ErrorCode.EU_NETWORK_NORESPONSE:
                        strMessage = "No eesponse";
                        break;
                    case (int)ErrorCode.EU_NETWORK_PROCESS_ERROR:
                        strMessage = "Process error";
                        break;
                    case (int)ErrorCode.EU_NETWORK_SEND_FAILED:
                        strMessage = "Send error";
                        break;
                    case (int)ErrorCode.EU_NETWORK_CONN_FAILED:
                        strMessage = "Can not connect";
                        break;
                    case (int)ErrorCode.EU_NETWORK_START_SERVER_FAILED:
                        strMessage = "Start cerver error";
                        break;
                    case (int)ErrorCode.EU_NETWORK_NO_CLIENT_CONNECT:
                        strMessage = "No client connect";
                        break;
                    default:
                        strMessage = "UnKnow";
                        break;
                }
            }
            else
            {
                strMessage = "Succeed";
            }
            return strMessage;
        }

        public string SetTriggerInfo(string strTriggerInfo)
        {
            // The trigger text is ignored; the return value is the car code bound to this trigger.
            return MatchCarCode();
        }

        private string MatchCarCode()
        {
            string result = "";
            // With car codes disabled every trigger gets an empty string.
            if (BussinessParam.CarCodeEnable)
            {
                result = BussinessParam.DefaultCarCode;
                lock (m_lockCarId)
                {
                    //1.超时
                    if (GetTimeStamp() - m_lGetCarIdTime > BussinessParam.BeforeTriggerTime)
                    {
                        _strCarCode = BussinessParam.DefaultCarCode;
                        SendDebugInfo(String.Format("recv carcode too early.[before time={0}]", BussinessParam.BeforeTriggerTime), DebugInfoTypeEnum.Normal);
                    }

                    result = _strCarCode;
                }

                // Still the default means no fresh code, so the trigger waits up to
                // AfterTriggerTime milliseconds for SetCarCode.
                if (result == BussinessParam.DefaultCarCode)
                {
                    SendDebugInfo(String.Format("wait carcode.[after time={0}]", BussinessParam.AfterTriggerTime), DebugInfoTypeEnum.Normal);
                    //等待触发信号返回结果
                    m_cCarIdEvent.Reset();
                    m_cCarIdEvent.WaitOne(BussinessParam.AfterTriggerTime);
                }

                lock (m_lockCarId)
                {
                    // Read under the lock whether the wait ended by signal or timeout; on timeout
                    // this is the default code.
                    result = _strCarCode;
                    SendDebugInfo(String.Format("binding carcode.[carcode={0}]", result), DebugInfoTypeEnum.Normal);
                    // Reset so the same code cannot be bound to a second trigger.
                    _strCarCode = BussinessParam.DefaultCarCode;
                }
            }
            return result;
        }

        public void SetCarCode(string strCarCode)
        {
            lock (m_lockCarId)
            {
                // Code, time and signal are updated together under the lock so MatchCarCode never
                // sees a new code with an old time.
                _strCarCode = strCarCode;
                m_lGetCarIdTime = GetTimeStamp();
                m_cCarIdEvent.Set();
            }

        }

        public static long GetTimeStamp()
        {
            // Milliseconds as a long; MatchCarCode compares differences of these values with its
            // millisecond limits.
            return Convert.ToInt64((DateTime.Now - Dt1970).TotalMilliseconds);
        }


        public FusionResult DoFusionProcess(FusionResult fusionResult)
        {
            // The result passes through unchanged.
            return fusionResult;
        }

        /// <summary>
        /// Raised when a reply arrives, in server or client mode, which releases the wait in
        /// PluginDoOutputSync.
        /// </summary>
        public void SetWaitEventFinish()
        {
            m_eGetWSResponse.Set();
        }

        private bool MatchResponseValueByKey(String msg, ref string strTipMessage)
        {
            try
            {
                if (!string.IsNullOrEmpty(msg))
                {
                    // Every primitive field of the reply, at any object depth, is gathered into
                    // one flat map; a reply that is not a JSON object fails to parse and goes to
                    // the catch.
                    JObject jobject = JObject.Parse(msg);
                    Dictionary<string, string> attributes = new Dictionary<string, string>();
                    GetClasses(jobject, attributes);
                    string strCmp = "";

                    if (attributes.ContainsKey(BussinessParam.UploadSuccessKey))
                    {
                        strCmp = attributes[BussinessParam.UploadSuccessKey];
                    };

                    if (attributes.ContainsKey(BussinessParam.TipMessage))
                    {
                        strTipMessage = attributes[BussinessParam.TipMessage];
                    }

                    // GetClasses stores values in lower case, so the configured success value must
                    // be lower case to match. Example: reply {"data":{"code":"OK"}} with key
                    // "code" stores "ok", which equals "ok" but not "OK".
                    return strCmp.Equals(BussinessParam.UploadSuccessValue);
                }
                else
                {
                    // An empty reply, which includes a timed-out wait, is a failure with tip "No
                    // message".
                    strTipMessage = "No message";
                }
                return false;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").Error(ex);
                // The parse error text becomes the tip shown in the status window and returned as
                // the message.
                strTipMessage = ex.Message;
                return false;
            }
        }

        void GetClasses(JToken jToken, Dictionary<string, string> classes)
        {
            try
            {
                // A bare value has no properties to collect.
                if (jToken is JValue) return;
                JToken jt = jToken.First;
                while (jt != null)
                {
                    if (jt.Type == JTokenType.Property)
                    {
                        var p = (JProperty)jt;
                        JTokenType ptype = p.Value.Type;
                        // Only strings, numbers and booleans are stored; arrays and nulls are
                        // skipped, and objects are searched recursively.
                        if (ptype == JTokenType.Boolean || ptype == JTokenType.Integer || ptype == JTokenType.String || ptype == JTokenType.Float)
                        {
                            // The first occurrence of a name in document order wins, so a
                            // top-level key read before a nested object beats the same key inside
                            // it, and vice versa.
                            if (!classes.ContainsKey(p.Name))
                            {
                                // Lower-casing also turns booleans into "true" and "false".
                                classes.Add(p.Name, p.Value.ToString().ToLower());
                            }
                        }
                        else if (ptype == JTokenType.Object)
                        {
                            GetClasses(p.Value, classes);
                        }
                    }
                    jt = jt.Next;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").Error(ex);
            }

        }

    }
}
