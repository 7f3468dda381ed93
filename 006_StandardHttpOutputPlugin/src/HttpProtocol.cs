/*
 * Turns JSON fusion results into an HTTP output message and sends it through an HttpOutput
 * instance. Sending happens either directly through PluginDoOutputSync or through a bounded
 * in-memory queue that one worker thread drains. PluginInit loads or creates the XML settings and
 * copies them into a ParamModel that HttpOutput and the config window share, then starts the
 * worker. PluginDeInit stops intake, saves the settings, closes both windows on the UI dispatcher
 * and then stops the worker. Each send result is shown in an embedded status window, and queued
 * messages are also reported back by GUID through the async callback.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Windows;
using Newtonsoft.Json;
using IPluginProtocol;
using System.Reflection;

using PriteNex.Common;
using ProtocolStruct;

namespace StandardHttpOutputPlugin
{
    public class HttpProtocol : PluginInterface, PluginInterfaceExtend, PluginConfigsInterface, PluginHandleMsgInterface, PluginInterfaceMsg
    {
        /// <summary>
        /// Enforced in PluginDoOutputAsync: once the queue holds this many entries, each further
        /// message is logged and dropped instead of blocking the caller.
        /// </summary>
        private const int m_maxCountMsg = (0x2710);   //最大缓冲队列10000,缓冲大概7.5S数据

        //模块内交互数据配置文件
        private string m_strConfigXml = "";

        /*************************接口公共参数******************************/
        //插件返回结构体
        public PluginInfo m_cPluginInfo = new PluginInfo();
        private LanguageTypeEnum _language;

        /// <summary>
        /// Setting a different value reloads the shared string dictionary at once; setting the same
        /// value does nothing, which is why PluginInit merges the current value once on its own to
        /// cover the default.
        /// </summary>
        public LanguageTypeEnum Language
        {
            get { return _language; }
            set
            {
                if (_language != value)
                {
                    _language = value;
                    SingleInstance<LanguageResources>.GetInstance().MergeResource(value);
                }
            }
        }

        private messageCallback m_fCallback;
        //插件静态描述配置文件操作实例
        PluginInfoConfig m_cPluginConfig;
        //信息回传
        private OutputAsyncCallback m_cOutputAsync;
        /// <summary>
        /// Created only in InitOutputThread; a thread made with new Thread is a foreground thread,
        /// so it keeps running until the m_isExit flag or DeInitOutputThread ends it.
        /// </summary>
        private System.Threading.Thread m_threadOutput;
        /// <summary>
        /// Set once, by PluginDeInit; it is read without the lock, both by PluginDoOutputAsync to
        /// refuse new messages and by the worker loop as its stop condition.
        /// </summary>
        private bool m_isExit;
        /// <summary>
        /// FIFO of pending async messages keyed by GUID: producers append at the end, the worker
        /// removes index 0, and every access happens under m_lockAsync.
        /// </summary>
        List<KeyValuePair<string, OutputMsgAsyncParams>> _listOutput = new List<KeyValuePair<string, OutputMsgAsyncParams>>(); 
        /// <summary>
        /// Static, so every HttpProtocol instance shares this one lock even though each has its own
        /// queue.
        /// </summary>
        private static object m_lockAsync = new object();
        /// <summary>
        /// Receives the ParamModel through SetHttpParam and performs the actual send;
        /// PluginDoOutputSync treats an HttpResponse code of 0 as success.
        /// </summary>
        public HttpOutput m_cHttp = new HttpOutput();

        //结果输出HTTP Server地址
        public string m_strUrl = "http://127.0.0.1:8080";
        public int m_nTimeOut;

        /// <summary>
        /// Copied from m_cPluginInfo.PluginGuid at the end of AutoloadConfig, after the .bin
        /// description may have replaced it.
        /// </summary>
        public string m_strGuid { get; set; }

        private ConfigWindow _configWindow;
        /// <summary>
        /// Records the host handle the current config window was built for, so SetConfigHandle can
        /// tell when the window must be rebuilt.
        /// </summary>
        private int _configParentHandle;
        /// <summary>
        /// Kept so that a config window created later in SetConfigHandle still gets the callback
        /// that SetActivedCallback supplied earlier.
        /// </summary>
        private WindowActivedCallback _configActivedCallback;
        private ShowStatusWindow _showStatusWindow;
        private int _statusParentHandle;

        /*************************接口公共方法******************************/
        /**
        * 配置文件自动加载
        *
        * @param	无
        * @return	配置文件加载情况
        */
        public enum ConfigFileStatus
        {
            ALREADY_EXIST = (0x1), //配置文件已存在，自动读取
            NOT_FIND = (0x2), //未找到配置文件，返回默认配置
            ERROR = -1, //装载配置文件失败，使用默认配置
        };

        private DebugInfoCallback _debugInfoCallback;
        /// <summary>
        /// Never reassigned in this class, so InitOutputThread always starts the worker and
        /// GetOutputType always reports asynchronous output.
        /// </summary>
        private OutputTypeEnum m_outputType = OutputTypeEnum.ASYNC_TYPE; //输出类型
        /// <summary>
        /// Editable settings model shared with HttpOutput and ConfigWindow; PluginParams2ParamModel
        /// fills it from the XML parameter list and ParamModel2PluginParams writes it back.
        /// </summary>
        private ParamModel _bussinessParam = new ParamModel();

        private componentMsgCallback m_fComMsgCallback;

        public int PluginSetCallback(messageCallback callBackFunc)
        {
            m_fCallback = callBackFunc;
            return 0;
        }

        /// <summary>
        /// Resolves the XML path from the module name. If the file exists, it is loaded and
        /// _bussinessParam is filled from it; otherwise a default file is written and NOT_FIND is
        /// returned, so InitConfig can rewrite that file with the model's values. Afterwards, a
        /// sibling .bin description file that loads with result 0 overrides the plugin names, type
        /// and GUID.
        /// </summary>
        public HttpProtocol.ConfigFileStatus AutoloadConfig()
        {
            //从插件输出结构体获取配置文件路径
            m_strConfigXml = PluginInfoConfig.GetPluginCfgPath(string.Format("{0}Config.xml", GetModuleName()));
            HttpProtocol.ConfigFileStatus nStatus = ConfigFileStatus.ERROR;
            if (File.Exists(m_strConfigXml))
            {
                m_cPluginConfig = new PluginInfoConfig(m_strConfigXml);
                // Replaces the PluginInfo object outright, so fields set on the old object before
                // this call, such as PluginEnable in InitConfig, are not carried over by this
                // line.
                m_cPluginInfo = m_cPluginConfig.CopyToPluginInfo();
                nStatus = ConfigFileStatus.ALREADY_EXIST;
                PluginParams2ParamModel(m_cPluginInfo.PlguinConfig.PluginParams, ref _bussinessParam);
            }
            else
            {
                //直接保存当前结构体的配置到文件
                m_cPluginConfig = new PluginInfoConfig();
                // A fresh PluginInfoConfig carries no loaded values and m_cPluginInfo stays as
                // constructed; InitConfig then overwrites this file with the model's parameters.
                m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                nStatus = ConfigFileStatus.NOT_FIND;
            }
            string strPluginDesPath = GetCurrentPath() + ".bin";
            PluginDescriptionConfig pluginDesConfig = new PluginDescriptionConfig(); 
            // A result of 0 means the description loaded; with any other result, the names and
            // GUID from the XML or the defaults are kept.
            if (pluginDesConfig.LoadPluginDesConfig(GetModuleName(), strPluginDesPath) == 0)
            {
                m_cPluginInfo.PluginName = pluginDesConfig.m_xnConfigNameCh.InnerText;
                m_cPluginInfo.PluginNameEn = pluginDesConfig.m_xnConfigNameEn.InnerText;
                m_cPluginInfo.PluginType = pluginDesConfig.m_xnConfigPluginType.InnerText;
                m_cPluginInfo.PluginGuid = pluginDesConfig.m_xnConfigSerialNum.InnerText;
            }
            m_strGuid = m_cPluginInfo.PluginGuid;
            
            return nStatus;
        }

        /** 
        * 获取当前dll路径，包含dll名
        * @return 路径
        */
        private string GetCurrentPath()
        {
            string str = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // Cuts everything from the last dot, e.g. dir\Plugin.dll becomes dir\Plugin, to which
            // AutoloadConfig appends .bin.
            str = str.Substring(0, str.LastIndexOf('.'));
            return str;
        }

        private string GetCurrentDllFullPath()
        {
            return System.Reflection.Assembly.GetExecutingAssembly().Location;
        }

        /** 
        * 获取动态库的模块名
        * @return 模块名
        */
        private string GetModuleName()
        {
            string strPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // The length runs from just after the last backslash up to and including the last dot,
            // so dir\Plugin.dll yields "Plugin." with the dot; AutoloadConfig appends Config.xml
            // directly to it and passes the same name to LoadPluginDesConfig.
            return strPath.Substring(strPath.LastIndexOf('\\') + 1, strPath.LastIndexOf('.') - strPath.LastIndexOf('\\'));
        }

        public ParamModel BussinessParam
        {
            get { return _bussinessParam; }
        }

        public string GetPluginConfig()
        {

            return "";
        }
        /**
        * 设置配置文件
        *
        * @param	要设置的配置文件内容
        * @return	设置结果
        */
        public int SetPluginConfig(string strConfig)
        {
            try
            {
                // strConfig is not read; the call only pushes the current ParamModel into
                // HttpOutput and returns -1 if that throws.
                m_cHttp.SetHttpParam(BussinessParam);
                return 0;
            }
            catch (System.Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexStandardHttpPlugin").Error(ex);
                return -1;
            }
        }

        /**
        * 插件初始化（插件加载时修改此函数）
        *
        * @param	无
        * @return	插件初始化结果
        */
        public int PluginInit()
        {
            // InitConfig runs before the worker starts and fills _bussinessParam, but it does not
            // hand the model to m_cHttp; only SetPluginConfig and SaveConfigs do that. InitConfig
            // logs its own exceptions, so this method returns 0 even when loading failed.
            InitConfig();
            InitOutputThread();
            LanguageResources.GetInstance().MergeResource(_language);
            return 0;
        }

        public int PluginDeInit()
        { 
            // Order of steps: m_isExit is raised first so PluginDoOutputAsync drops new messages
            // and the worker loop can finish. The settings are then saved with PluginEnable false,
            // and both windows are closed through the application dispatcher because they belong
            // to the UI thread. Only after that is the worker joined.
            try
        {


            //开关退出线程
            m_isExit = true;
            //插件失效
            m_cPluginInfo.PluginEnable = false;
            if (null != m_cPluginConfig)
            {
                // Writes the in-memory PluginInfo, not _bussinessParam, to the file, so edits made
                // to the model since the last SaveConfigs are not written here.
                m_cPluginConfig.LoadParamsByPluginInfo(m_cPluginInfo);
                m_cPluginConfig.DoSaveTofile(m_strConfigXml);
            }
            if (_configWindow != null)
            {
                // Invoke waits until the close has run on the UI thread, so the field is already
                // cleared before the worker is stopped.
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

            DeInitOutputThread();
            return 0;
    }
    catch (System.Exception ex)
    {
        SingleInstance<logger>.GetInstance().log("PriteNexStandardHttpPlugin").Error(ex);
        return -1;
    }
}

        /**
        * 获取错误信息。
        *
        * @param	错误码（>=0为正确，<0为错误）
        * @return	错误码对应的错误信息
        */
        public string GetErrorMessage(int nErrorType)
        {
            // The codes match HTTP_PLUGIN_ERROR: 0, -1 and -2 get fixed English text and any other
            // code gets an empty string. PluginDoOutputSync uses this only when the response
            // message is empty.
            string strErrMsg = "";

            switch (nErrorType)
            {
                case 0:
                    strErrMsg = "Succeed";
                    break;
                case -1:
                    strErrMsg = "Time out";
                    break;
                case -2:
                    strErrMsg = "Fail";
                    break;
                default: break;
            }
            return strErrMsg;
        }

        public int PluginDoOutput(string strMsg)
        {
            // Always returns -1; output goes through PluginDoOutputSync or PluginDoOutputAsync
            // instead.
            return -1;
        }

        /// <summary>
        /// 弹出配置窗口
        /// </summary>
        /// <param name="handle">父窗口句柄</param>
        /// <returns></returns>
        public int SetConfigHandle(int handle, ShowSaveResultDialogCallback showResult)
        {
            SingleInstance<logger>.GetInstance().log("PriteNexStandardHttpPlugin").DebugFormat("[handle={0}]", handle);
            int ret = 0;
            try
            {
                // When the host handle differs from the one the window was built with, the window
                // is closed and rebuilt for the new host; the same handle reuses the open window.
                if (_configParentHandle != handle && _configWindow != null)
                {
                    _configWindow.Close();
                    _configWindow = null;
                }
                
                if (_configWindow == null)
                {
                    // The model is reloaded from the stored parameter list only when a new window
                    // is built, so that window starts from the last saved values and unsaved model
                    // edits are discarded.
                    PluginParams2ParamModel(m_cPluginInfo.PlguinConfig.PluginParams, ref _bussinessParam);

                    _configWindow = new ConfigWindow(this, handle, showResult);
                    _configParentHandle = handle;
                }
                // Applied on each call, which also covers a window created here after
                // SetActivedCallback already ran.
                _configWindow.SetActivedCallback(_configActivedCallback);
                _configWindow.Show();
            }
            catch (System.Exception error)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexStandardHttpPlugin").Error(error);
            }
            // Failures are only logged; the result is 0 in every case.
            return ret;
        }
        /// <summary>
        /// 设置状态栏父窗口句柄
        /// </summary>
        /// <param name="handle">父窗口句柄</param>
        /// <returns></returns>
        public int SetUpdateHandle(int handle)
        {
            try
            {
                SingleInstance<logger>.GetInstance().log("PriteNexStandardHttpPlugin").Debug(handle);
                // The first handle creates and shows the embedded status window; later calls keep
                // that window and move it under the new host through UpdateWindowState.
                if (_showStatusWindow == null)
                {

                    _showStatusWindow = new ShowStatusWindow(handle, Language);
                    _showStatusWindow.Show();
                }
                else
                {
                    _showStatusWindow.UpdateWindowState(handle);
                }
                return 0;
            }
            catch (System.Exception error)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexStandardHttpPlugin").Error(error);
                return -1;
            }
        }

        public OutputTypeEnum GetOutputType()
        {
            return m_outputType;
        }

        /// <summary>
        /// Deserializes the fusion result, reformats it with FormatOutputStr and posts it as
        /// application/json. Code 0 counts as success; any other code marks the message for
        /// re-upload with the response text. The worker thread also runs this path for queued
        /// messages. A thrown exception, including a JSON parse failure, yields UploadState -1 and
        /// leaves the status window untouched.
        /// </summary>
        public OutputResponseMsgSync PluginDoOutputSync(string strMsg, bool refreshStatus)
        {
            OutputResponseMsgSync respMsg = new OutputResponseMsgSync();
            try
            {
                FusionResult result = JsonConvert.DeserializeObject<FusionResult>(strMsg);
                string tempStr = FormatOutputStr(result);
                string strResponse = null;
                HttpResponse rsp = m_cHttp.DoOutput(tempStr, ref strResponse, "application/json");
                respMsg.UploadState = rsp.code;
                // The server's message is preferred; when it is empty, the code is turned into
                // text, e.g. code -1 with no message becomes "Time out".
                string response = String.IsNullOrEmpty(rsp.msg) ? GetErrorMessage(rsp.code) : rsp.msg;
                CUpdatePreview cStatus = new CUpdatePreview();

                // The response entry is added before the status entry; ShowStatusWindow resets its
                // background brush for each entry, so this order leaves the final brush decided by
                // uploadStatus.
                cStatus.PreviewArray.Add(new CUpdatePreview.CPreviewParam("uploadResponse", response));
                if (rsp.code == 0)
                {
                    cStatus.PreviewArray.Add(new CUpdatePreview.CPreviewParam("uploadStatus", "OK"));
                }
                else
                {
                    cStatus.PreviewArray.Add(new CUpdatePreview.CPreviewParam("uploadStatus", "NG"));
                    respMsg.ReUpload = true;
                    respMsg.Msg = response;
                }
                // Callers can skip the UI update, and the window does not exist until
                // SetUpdateHandle has been called.
                if (refreshStatus && _showStatusWindow!=null)
                {
                    _showStatusWindow.UpdateView(cStatus);
                }
            }
            catch (System.Exception error)
            {
                respMsg.UploadState = -1;
                SingleInstance<logger>.GetInstance().log("PriteNexStandardHttpPlugin").Error(error);
            }
            return respMsg;
        }

        public void SetOutputAsyncCallback(OutputAsyncCallback callbackFunc)
        {
            m_cOutputAsync = callbackFunc;
        }

        public void PluginDoOutputAsync(string guid, string strMsg, bool refreshStatus)
        {
            try
            {
                // Once PluginDeInit has started, new messages are ignored without a log entry.
                if (m_isExit)
                {
                    return;
                }
                lock (m_lockAsync)
                {
                    // A GUID still waiting in the queue is rejected, so resubmitting the same
                    // message before it is taken does not queue it twice; after the worker removes
                    // it, the same GUID can be queued again.
                    if (_listOutput.Exists(t=>t.Key==guid))
                    {
                        SingleInstance<logger>.GetInstance().log("PriteNexStandardHttpPlugin").InfoFormat("[guid={0}] The guid has existed",guid);
                        return;
                    }
                    // At 10000 queued entries the new message is dropped and logged; the caller
                    // gets no error and no async callback for it.
                    if (_listOutput.Count < m_maxCountMsg)
                    {
                        OutputMsgAsyncParams msg = new OutputMsgAsyncParams();
                        msg.Guid = guid;
                        msg.Msg = strMsg;
                        msg.RefreshStatus = refreshStatus;
                        _listOutput.Add(new KeyValuePair<string, OutputMsgAsyncParams>(guid,msg));
                    }
                    else
                    {
                        //打印丢弃日志
                        SingleInstance<logger>.GetInstance().log("PriteNexStandardHttpPlugin").WarnFormat("[guid={0}] Msg is abandaned", guid); 
                    }
                }
            }  
            catch (System.Exception error)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexStandardHttpPlugin").Error(error);
            }
        }

        public void SetDebugInfoCallback(DebugInfoCallback callback)
        {
        }

        public bool IsConfigsChanged()
        {
            return m_cHttp.IsConfigsChanged(_bussinessParam);
        }

        public bool SaveConfigs()
        {
            try
            {
                // Order: apply the model to HttpOutput, rebuild the parameter list from the model,
                // then copy that list into the config object and write the XML. An exception at
                // any step is logged and reported as false, and any earlier steps have already
                // taken effect.
                m_cHttp.SetHttpParam(BussinessParam);
                ParamModel2PluginParams(BussinessParam, ref m_cPluginInfo.PlguinConfig.PluginParams);
                if (null != m_cPluginConfig)
                {
                    m_cPluginConfig.LoadParamsByPluginInfo(m_cPluginInfo);
                    m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                }
                return true;
            }
            catch(System.Exception error)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexStandardHttpPlugin").Error(error);
                return false;
            }
        }

        /// <summary>
        /// 设置激活回调函数指针
        /// </summary>
        /// <param name="func"></param>
        public void SetActivedCallback(WindowActivedCallback func)
        {
            // Stored for windows built later in SetConfigHandle, and forwarded to the current
            // window if one is open.
            _configActivedCallback = func;
            if (_configWindow!=null)
            {
                _configWindow.SetActivedCallback(func);
            }
        }

        public int PluginSetComponentMsgCallback(componentMsgCallback callBackFunc)
        {
            m_fComMsgCallback = callBackFunc;
            return 0;
        }

        /// <summary>
        /// 处理组件间的通信消息
        /// </summary>
        /// <param name="nMsgType">消息类型(0:后处理组件)</param>
        /// <param name="strMsg">Json格式的字符串消息</param>
        /// <returns>消息处理结果</returns>
        public bool HandleComponentMsg(int nMsgType, string strMsg)
        {
            // Every component message is accepted and ignored.
            return true;
        }

        /************************类内逻辑处理函数******************************/
        /** 
        * 插件信息初始化
        * @return 无
        */
        private void InitConfig()
        {
            // log4net is configured from log4net.config in the plugin DLL's folder before anything
            // else logs. PluginEnable is then set on the current PluginInfo, which AutoloadConfig
            // replaces when the XML exists.
            try
            {
                //加载日志配置
                log4net.Config.XmlConfigurator.Configure(new FileInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\log4net.config"));
                //插件自动装载配置文件
                m_cPluginInfo.PluginEnable = true;
                //配置文件不存在则保存一份
                if (HttpProtocol.ConfigFileStatus.NOT_FIND == AutoloadConfig())
                {
                    // Only when no XML existed: the file just written is rewritten with one entry
                    // per ParamModel property and its current value.
                    ParamModel2PluginParams(BussinessParam,ref m_cPluginInfo.PlguinConfig.PluginParams);
                    m_cPluginConfig.LoadParamsByPluginInfo(m_cPluginInfo);
                    m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                }
                

                SingleInstance<logger>.GetInstance().log("PriteNexStandardHttpPlugin").Info("PluginInit Success");
            }
            catch (System.Exception error)
            {
                // Errors are only logged, so PluginInit continues and starts the worker even when
                // loading failed.
                SingleInstance<logger>.GetInstance().log("PriteNexStandardHttpPlugin").Error(error);
            }
        }
        
        /// <summary>
        /// 插件输出格式
        /// </summary>
        /// <returns></returns>
        private string FormatOutputStr(FusionResult tInfo)
        {
            // Maps a fusion result onto OutputMsgEntity: the index becomes uuid, FusionTime
            // becomes a second-precision string, and the package id is copied. Each code becomes
            // its own codeList entry, and weight and volume are filled only when present. A null
            // result serializes the entity as constructed.
            OutputMsgEntity msg = new OutputMsgEntity();
            if (tInfo != null)
            {
                msg.uuid = tInfo.FusionResultIndex;
                // Milliseconds are dropped by the format, e.g. FusionTime 1500 becomes "1970-01-01
                // 08:00:01".
                msg.time = GetDateTimeMilliseconds(tInfo.FusionTime).ToString("yyyy-MM-dd HH:mm:ss");
                msg.packageId = tInfo.PackageId;
                if (tInfo.CodeInfo != null)
                {
                    IList<string> codeList = tInfo.CodeInfo.GetAllCodeList();
                    foreach (string code in codeList)
                    {
                        CodeInfo tCode = new CodeInfo();
                        tCode.codeValue = code;
                        msg.codeList.Add(tCode);
                    }
                }

                if (tInfo.WeightInfo != null)
                {
                    msg.weightInfo = new WeightInfo();
                    msg.weightInfo.weightValue = tInfo.WeightInfo.WeightValue;
                }

                if (tInfo.VolumeInfo != null)
                {
                    msg.volumeInfo = new VolumeInfo();
                    msg.volumeInfo.length = tInfo.VolumeInfo.Length;
                    msg.volumeInfo.width = tInfo.VolumeInfo.Width;
                    msg.volumeInfo.height = tInfo.VolumeInfo.Height;
                    msg.volumeInfo.volumeValue = tInfo.VolumeInfo.VolumeValue;
                }
            }

            return JsonConvert.SerializeObject(msg);
        }

        /// <summary>
        /// 将时间戳强制转为日期，日期精度为毫秒
        /// </summary>
        /// <param name="timestamp">时间戳</param>
        /// <returns></returns>
        public static DateTime GetDateTimeMilliseconds(long timestamp)
        {
            #region 精确值
            // One millisecond is 10000 ticks, and the start point is the Unix epoch plus a fixed
            // eight hours, with no time zone lookup; e.g. 1000 gives 1970-01-01 08:00:01. A
            // timestamp outside DateTime's range makes the constructor throw.
            long timestampTicks = timestamp * 10000; //时间戳毫秒精度
            DateTime dtStart = new DateTime(1970, 1, 1, 8, 0, 0);
            long lTime = dtStart.Ticks + timestampTicks;
            return new DateTime(lTime);
            #endregion
        }
        
        /// <summary>
        /// For each stored parameter, finds the public ParamModel property whose name matches
        /// exactly, case included. String properties take the text as is, int properties go through
        /// int.Parse, and any other property type is only logged. Keys with no matching property
        /// are skipped without a log, and a null list leaves the model untouched.
        /// </summary>
        private void PluginParams2ParamModel(List<PluginParam> srcListPlugin, ref ParamModel dstParamModel)
        {
            try
            {
                if (srcListPlugin==null)
                {
                    return;
                }
                foreach (PluginParam item in srcListPlugin)
                {
                    foreach (System.Reflection.PropertyInfo prop in dstParamModel.GetType().GetProperties())
                    {
                        if (item.ParamKey.Equals(prop.Name))
                        {
                            if (prop.PropertyType == typeof(string))
                            {
                                prop.SetValue(dstParamModel, item.ParamValue);
                                SingleInstance<logger>.GetInstance().log("PriteNexStandardHttpPlugin").DebugFormat("[{0}={1}] Set string", prop.Name, item.ParamValue);
                                break;
                            }
                            else if (prop.PropertyType == typeof(int) || prop.GetType() == typeof(long))
                            {
                                //数值赋值
                                prop.SetValue(dstParamModel, int.Parse(item.ParamValue));
                                SingleInstance<logger>.GetInstance().log("PriteNexStandardHttpPlugin").DebugFormat("[{0}={1}] Set int", prop.Name, item.ParamValue);
                                break;
                            }
                            else
                            {
                                //无匹配类型
                                SingleInstance<logger>.GetInstance().log("PriteNexStandardHttpPlugin").ErrorFormat("[name={0},pType={1}] no match.", prop.Name, prop.PropertyType);
                                break;
                            }
                        }

                    }
                }
            }
            catch (System.Exception error)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexStandardHttpPlugin").Error(error);
                // int.Parse on non-numeric text throws FormatException; it is logged and rethrown
                // here, so the callers' own catch blocks receive it with the model only partly
                // filled.
                throw;
            }
        }

        private void ParamModel2PluginParams(ParamModel srcParamModel, ref List<PluginParam> dstListPlugin)
        {
            // Clears the caller's list and rebuilds it with one entry per public property, using
            // the ToString text, so string and int values read back the same way through
            // PluginParams2ParamModel.
            dstListPlugin.Clear();
            foreach (System.Reflection.PropertyInfo prop in srcParamModel.GetType().GetProperties())
            {
                PluginParam item = new PluginParam();
                item.ParamKey = prop.Name;
                item.ParamValue = prop.GetValue(srcParamModel).ToString();
                dstListPlugin.Add(item);
            }

        }


        /** 
        * 插件初始化
        *
        * @param	无
        * @return	无
        */
        private void InitOutputThread()
        {
            try
            {
                if (m_outputType == OutputTypeEnum.ASYNC_TYPE)
                {
                    //启动回传线程
                    m_threadOutput = new System.Threading.Thread(new ParameterizedThreadStart(OutputMsgThread));
                    // Started with a null argument, which OutputMsgThread does not use.
                    m_threadOutput.Start();
                }
            }
            catch (System.Exception error)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexStandardHttpPlugin").ErrorFormat("[err={0}] create async output thread error.",error.Message);
            }          
        }

        private void DeInitOutputThread()
        {
            try
            {
                if (m_threadOutput != null)
                {
                    // Interrupt breaks the worker out of Thread.Sleep or a lock wait, and Join
                    // blocks until the thread has ended; the field is then cleared, so a repeated
                    // call skips this block.
                    m_threadOutput.Interrupt();
                    m_threadOutput.Abort();
                    m_threadOutput.Join();
                    m_threadOutput = null;
                }
            }
            catch (System.Exception error)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexStandardHttpPlugin").ErrorFormat("[err={0}] free async output thread error.", error.Message);
            }
        }

        /// <summary>
        /// 回传异步消息
        /// </summary>
        /// <param name="param"></param>
        private void OutputMsgThread(Object param)
        {
            try
            {

                // Takes at most one message per pass and sleeps 20 ms between passes, so the queue
                // drains at no more than about 50 messages a second, and more slowly when sends
                // take time.
                while (!m_isExit)
                {
                    try
                    {
                        OutputMsgAsyncParams msg = null;
                        lock (m_lockAsync)
                        {
                            if (_listOutput.Count>0)
                            {
                                // The head of the queue is removed under the lock, but the send
                                // runs after the lock is released, so producers are not held up by
                                // the HTTP call.
                                KeyValuePair<string, OutputMsgAsyncParams> pair = _listOutput[0];
                                _listOutput.RemoveAt(0);
                                // An entry with an empty key is discarded; msg stays null and
                                // OutputMsgHandle returns at once.
                                if (!String.IsNullOrEmpty(pair.Key))
                                {
                                    msg = pair.Value;
                                }
                            }
                        }
                        OutputMsgHandle(msg);

                    }
                    catch (System.Exception error)
                    {
                        SingleInstance<logger>.GetInstance().log("PriteNexStandardHttpPlugin").ErrorFormat("[err={0}] take msg from list error", error.Message);
                    }
                    Thread.Sleep(20);
                }
                // Messages still queued at shutdown are discarded without a callback.
                lock (m_lockAsync)
                {
                    _listOutput.Clear();
                }
            }
            catch (System.Exception error)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexStandardHttpPlugin").Error(error);
            }
        }

        /// <summary>
        /// 异步回传线程
        /// </summary>
        /// <param name="state"></param>
        private void OutputMsgHandle(object state)
        {
            try
            {
                OutputMsgAsyncParams param = state as OutputMsgAsyncParams;
                if (param == null)
                {
                    return;
                }
                // Sends through the same path as synchronous callers and forwards the outcome
                // under the message's GUID; without a registered async callback, the result is
                // dropped.
                OutputResponseMsgSync respMsg = PluginDoOutputSync(param.Msg, param.RefreshStatus);
                if (m_cOutputAsync != null)
                {
                    OutputResponseMsgAsync respParams = new OutputResponseMsgAsync();
                    respParams.Guid = param.Guid;
                    respParams.Msg = respMsg.Msg;
                    respParams.ReUpload = respMsg.ReUpload;
                    respParams.UploadState = respMsg.UploadState;
                    m_cOutputAsync(respParams);
                }
            }
            catch (System.Exception error)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexStandardHttpPlugin").ErrorFormat("[err={0}] handle output msg error", error.Message);
            }

        }
    }

    //内部使用类型
    enum HTTP_PLUGIN_ERROR
    {
        /// <summary>
        /// These values match the codes that GetErrorMessage turns into text.
        /// </summary>
        HTTP_OK = 0,
        HTTP_SEND_ERROR = -1,
        HTTP_RES_ERROR = -2

    }

}
