/*
 * Turns fusion results into formatted text, sends it through a FocusOutput instance, and manages
 * the plugin's configuration, windows and optional background queue. At start-up, settings are
 * read from an XML file beside the assembly, or a default file is written, and loaded into the
 * ParamModel behind BussinessParam. SetParams copies them into private fields and into
 * FocusOutput. An output call parses the JSON into a FusionResult, builds the text from the code
 * list, unit conversion and wildcard templates, waits the configured delay, then sends it and
 * reports the result to the status window. In async mode, messages are queued by guid under a lock
 * and a worker thread drains them through the same sync path. PluginInit must run before any
 * output, and PluginDeInit stops the queue, saves the config and closes both windows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using ProtocolStruct;
using System.Windows;
using log4net;
using PriteNex.Common;

using IPluginProtocol;
using String = System.String;

namespace FocusOutputPlugin
{
    // 《插件生命周期管理规范》定义接口
    public class FocusProtocol : PluginInterface, PluginInterfaceExtend, PluginConfigsInterface, PluginHandleMsgInterface, PluginInterfaceMsg
    {
        #region <AutoLoadConfigXML Operations>

        /// <summary>
        /// Filled at the end of AutoloadConfig from the plugin info's GUID.
        /// </summary>
        public string m_strGuid { get; set; }

        /// <summary>
        /// AutoloadConfig only returns ALREADY_EXIST or NOT_FIND. ERROR is just the starting value
        /// of its local, and both branches overwrite it; exceptions propagate to InitConfig
        /// instead.
        /// </summary>
        public enum ConfigFileStatus
        {
            ALREADY_EXIST = 1,          //读取配置文件成功
            NOT_FIND = 2,               //未找到配置文件
            ERROR = -1                  //读取配置文件出错
        };

        /// <summary>
        /// The setter acts only when the value changes, so assigning the current language does not
        /// re-merge resources or touch the config window. PluginInit also passes this value to
        /// FocusOutput.Init as an int.
        /// </summary>
        public LanguageTypeEnum Language
        {
            get { return _language; }
            set
            {
                if (_language != value)
                {
                    _language = value;
                    SwitchLanguage(value);
                }
            }
        }

        /// <summary>
        /// Empty until AutoloadConfig computes it. PluginDeInit, SaveConfigs and InitConfig all
        /// save to this path.
        /// </summary>
        private string m_strConfigXml = "";

        /// <summary>
        /// Because of the change check in the setter, zh_CN is never pushed through SwitchLanguage
        /// at start. PluginInit merges its resources directly instead.
        /// </summary>
        private LanguageTypeEnum _language = LanguageTypeEnum.zh_CN;  

        // 插件信息
        public ProtocolStruct.PluginInfo m_cPluginInfo = new ProtocolStruct.PluginInfo();
        // 插件配置类
        private PluginInfoConfig m_cPluginConfig = null;

        /// <summary>
        /// The XML name is the module name plus "Config.xml". For "C:\p\Foo.dll", GetModuleName
        /// gives "Foo.", so the file is "Foo.Config.xml" in the folder
        /// PluginInfoConfig.GetPluginCfgPath picks. Values from the description file then override
        /// the names, type and GUID taken from the XML.
        /// </summary>
        public ConfigFileStatus AutoloadConfig()
        {
            m_strConfigXml = PluginInfoConfig.GetPluginCfgPath(string.Format("{0}Config.xml", GetModuleName()));

            //打开配置文件
            ConfigFileStatus eConfigFileStatus = ConfigFileStatus.ERROR;
            // If the file exists, its contents replace m_cPluginInfo and the working ParamModel is
            // filled from its parameter list.
            if (File.Exists(m_strConfigXml))
            {
                m_cPluginConfig = new PluginInfoConfig(m_strConfigXml);
                m_cPluginInfo = m_cPluginConfig.CopyToPluginInfo();
                eConfigFileStatus = ConfigFileStatus.ALREADY_EXIST;
                PluginParams2ParamModel(m_cPluginInfo.PlguinConfig.PluginParams, ref _bussinessParam);
            }
            else
            {
                //配置文件不存在
                m_cPluginConfig = new PluginInfoConfig();
                // Writes a default file right away. When InitConfig sees NOT_FIND, it then saves
                // again with the current BussinessParam values.
                m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                eConfigFileStatus = ConfigFileStatus.NOT_FIND;
            }

            //获取插件描述文件
            string strConfigBinFile = GetCurrentPath() + ".bin";
            PluginDescriptionConfig cPluginDescriptionConfig = new PluginDescriptionConfig();
            // A return of 0 means the description loaded, and only then are the name, English
            // name, type and GUID overwritten.
            if (0 == cPluginDescriptionConfig.LoadPluginDesConfig(GetModuleName(), strConfigBinFile))
            {
                m_cPluginInfo.PluginName = cPluginDescriptionConfig.m_xnConfigNameCh.InnerText;
                m_cPluginInfo.PluginNameEn = cPluginDescriptionConfig.m_xnConfigNameEn.InnerText;
                m_cPluginInfo.PluginType = cPluginDescriptionConfig.m_xnConfigPluginType.InnerText;
                m_cPluginInfo.PluginGuid = cPluginDescriptionConfig.m_xnConfigSerialNum.InnerText;
            }
            // Runs even when the description failed to load, in which case the GUID from the XML
            // (or the default) is kept.
            m_strGuid = m_cPluginInfo.PluginGuid;

            return eConfigFileStatus;
        }

        //获取插件路径
        private string GetCurrentPath()
        {
            string currectPath = Assembly.GetExecutingAssembly().Location;
            // Cuts at the last '.', so only the final extension is removed.
            currectPath = currectPath.Substring(0, currectPath.LastIndexOf('.'));
            return currectPath;
        }
        //获取插件DLL的文件路径
        private string GetCurrentDllFullPath()
        {
            return Assembly.GetExecutingAssembly().Location;
        }
        //获取插件名称
        private string GetModuleName()
        {
            string currectDllFullPath = Assembly.GetExecutingAssembly().Location;
            // Start is one past the last backslash, and length is lastDot minus lastBackslash, so
            // the trailing dot is kept. For "C:\p\Foo.dll" (backslash at 4, dot at 8) the result
            // is the four characters "Foo.".
            return currectDllFullPath.Substring(currectDllFullPath.LastIndexOf('\\') + 1, currectDllFullPath.LastIndexOf('.') - currectDllFullPath.LastIndexOf('\\'));
        }

        #endregion

        private componentMsgCallback m_fComMsgCallback;
        /// <summary>
        /// Invoked by OutputMsgHandle on the worker thread, not on the UI thread.
        /// </summary>
        private OutputAsyncCallback _outputAsyncCallback;
        /// <summary>
        /// Upper bound on queued async messages. PluginDoOutputAsync drops and logs anything past
        /// this count.
        /// </summary>
        const int _maxCountMsg = 10000;
        private Thread _asyncOutputThread = null; 
        /// <summary>
        /// Static, so a single lock guards the queue of every FocusProtocol instance in the
        /// process.
        /// </summary>
        private static object _lockAsync = new object();
        /// <summary>
        /// Set by PluginDeInit. It ends the worker loop and makes PluginDoOutputAsync ignore new
        /// messages.
        /// </summary>
        private bool _exit = false;
        /// <summary>
        /// FIFO queue: the worker always takes index 0. Keeping the guid as the key lets
        /// PluginDoOutputAsync reject a guid that is still waiting.
        /// </summary>
        List<KeyValuePair<string, OutputMsgAsyncParams>> _listOutput = new List<KeyValuePair<string, OutputMsgAsyncParams>>();

        // 界面
        private ShowStatusWindow _showStatusWindow = null;
        private ConfigWindow _configWindow = null;
        /// <summary>
        /// Remembers the host handle the current config window was built for, so SetConfigHandle
        /// can detect a changed handle.
        /// </summary>
        private int _configWindowHandle = 0;
        /// <summary>
        /// Cached so that config windows created later receive the callback too.
        /// </summary>
        private WindowActivedCallback _configActivedCallback = null;
        /// <summary>
        /// InitThread starts the worker only when this is ASYNC_TYPE, and GetOutputType reports it.
        /// </summary>
        private OutputTypeEnum _outputType = OutputTypeEnum.SYNC_TYPE;
        
        //输出类
        private FocusOutput _focusOutput = new FocusOutput();

        //界面配置参数
        private ParamModel _bussinessParam = new ParamModel();
        /// <summary>
        /// Working copy of the settings. It is refreshed from the saved parameters when the config
        /// window is created, compared with them in IsConfigsChanged, and written back by
        /// SaveConfigs.
        /// </summary>
        public ParamModel BussinessParam { get { return _bussinessParam; } }
        //保存配置参数
        private String _dataTemplate = "";
        /// <summary>
        /// These cached settings change only when SetParams runs, from SetPluginConfig or
        /// SaveConfigs. Until then the output path uses these defaults.
        /// </summary>
        private int _splitType = 0;
        private String _frontDelimiter = "";
        private String _backDelimiter = "";
        private String _middleDelimiter = "";
        private String _customNoread = "";
        private int _weightUnit = 0;
        private int _volumeUint = 0;
        private int _delayTime = 0;
        /// <summary>
        /// Expands the data template and key wildcards for FormatOutputStr.
        /// </summary>
        private FusionDataFormat _dataFormat = new FusionDataFormat();
        public FocusProtocol()
        {
        }

        // 插件初始化函数
        public int PluginInit()
        {
            // Order matters: settings must be loaded before FocusOutput and the language resources
            // are initialised. InitConfig and InitThread catch their own errors, so failures
            // inside them still end in a return of 0.
            try
            {
                InitConfig();
                InitThread();
                _focusOutput.Init((int)Language);
                SingleInstance<LanguageResources>.GetInstance().MergeResource(_language);

                return 0;
            }
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").ErrorFormat("[err={0}] plugin init error.", e.Message);
                return -1;
            }
        }

        // 插件释放函数
        public int PluginDeInit()
        {
            try
            {
                // Set first so no new async messages are queued while shutdown proceeds, and so
                // the worker loop exits.
                _exit = true;
                // The disabled flag is written into the XML, so the saved file records the plugin
                // as disabled after shutdown.
                m_cPluginInfo.PluginEnable = false;
                if (null != m_cPluginConfig)
                {
                    m_cPluginConfig.LoadParamsByPluginInfo(m_cPluginInfo);
                    m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                }
                if (null != _configWindow)
                {
                    // The windows are WPF objects, so they are closed on the UI thread. Invoke
                    // blocks until the close has finished.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            _configWindow.Close();
                            _configWindow = null;
                        }));
                }

                if (null != _showStatusWindow)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            _showStatusWindow.Close();
                            _showStatusWindow = null;
                        }));
                }
                // Stops the worker before FocusOutput is released, since the worker calls into it.
                DeinitThread();
                _focusOutput.DeInit();

                return 0;
            }
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").ErrorFormat("[err={0}] plugin deinit error.", e.Message);
                return -1;
            }
        }

        #region <Encoder base Methods>
  
        // 获取错误信息
        public string GetErrorMessage(int nErrorType)
        {
            // Only 0 and -1 have text; any other code yields an empty string, which
            // PluginDoOutputSync then uses as the response message.
            string strMsg = "";
            switch (nErrorType)
            {
                case 0:
                    strMsg = "Succeed";
                    break;
                case -1:
                    strMsg = "Fail";
                    break;
            }
            return strMsg;
        }

        public int SetUpdateHandle(int handle)
        {
            try
            {
                SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").DebugFormat("[showStatusWindowHandle={0}]", handle);

                // The first call creates and shows the window; later calls only pass the new
                // handle to the existing window.
                if (null == _showStatusWindow)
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
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").ErrorFormat("[err={0}] set show status window handle error.", e.Message);
                return -1;
            }
        }

        public int SetConfigHandle(int handle, ShowSaveResultDialogCallback showResult)
        {
            SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").DebugFormat("[configWindowHandle={0}]", handle);

            int nResult = 0;
            try
            {
                // A different host handle closes the old window so that a new one is built for
                // that handle. Note this close is not marshalled through the Dispatcher.
                if (_configWindowHandle != handle)
                {
                    if (null != _configWindow)
                    {
                        _configWindow.Close();
                        _configWindow = null;
                    }
                    _configWindowHandle = handle;
                }

                if (null == _configWindow)
                {
                    // Reloads the working model from the saved parameters, so edits never saved by
                    // SaveConfigs are dropped when a new window is built.
                    PluginParams2ParamModel(m_cPluginInfo.PlguinConfig.PluginParams, ref _bussinessParam);
                    _configWindow = new ConfigWindow(this, handle, showResult);
                }
                _configWindow.SetActivedCallback(_configActivedCallback);
                _configWindow.Show();
            }
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").ErrorFormat("[err={0}] set config window handle error.", e.Message);
            }
            // Stays 0 even when an exception was caught and logged above.
            return nResult;
        }

        // 配置插件具体参数信息
        public int SetPluginConfig(string strConfig)
        {
            // The string argument is not read. This applies the current BussinessParam to the
            // cached fields and FocusOutput, returning 0 or -1.
            return SetParams();
        }

        // 注册组件消息回调函数
        public int PluginSetComponentMsgCallback(componentMsgCallback callBackFunc)
        {
            m_fComMsgCallback = callBackFunc;
            return 0;
        }

        // 获取插件具体配置信息  
        public string GetPluginConfig()
        {
            // Returns an empty string; settings are carried in the XML file and BussinessParam
            // instead.
            return "";
        }

        public int PluginDoOutput(string strMsg)
        {
            return 0;
        }

        public int PluginSetCallback(messageCallback callBackFunc)
        {
            return 0;
        }

        #endregion

        #region <Output interface>

        public OutputTypeEnum GetOutputType()
        {
            return _outputType;
        }
        /// <summary>
        /// Flow: JSON to FusionResult, then formatted text, then the delay, then
        /// FocusOutput.DoOutput, then the status view. Success (0) gives "Succeed"/"OK". A -1 gives
        /// "Fail"/"NG" with ReUpload true and Msg "Fail". Parse or format exceptions only set
        /// UploadState to -1, leaving ReUpload unset and the view unchanged.
        /// </summary>
        public OutputResponseMsgSync PluginDoOutputSync(string strMsg, bool refreshStatus)
        {
            OutputResponseMsgSync cOutputResponse = new OutputResponseMsgSync();
            try
            {
                ProtocolStruct.FusionResult fusionInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<ProtocolStruct.FusionResult>(strMsg);
                String outputStr = FormatOutputStr(fusionInfo);
                // Blocks the calling thread (the worker thread in async mode) for _delayTime
                // milliseconds; 0 means no wait.
                Thread.Sleep(_delayTime);
                cOutputResponse.UploadState = _focusOutput.DoOutput(outputStr);

                //更新显示状态
                string outputRespons = GetErrorMessage(cOutputResponse.UploadState);
                ProtocolStruct.CUpdatePreview paramTable = new ProtocolStruct.CUpdatePreview();
                paramTable.PreviewArray.Add(new ProtocolStruct.CUpdatePreview.CPreviewParam("uploadResponse", outputRespons));
                if (0 == cOutputResponse.UploadState)
                {
                    paramTable.PreviewArray.Add(new ProtocolStruct.CUpdatePreview.CPreviewParam("uploadStatus", "OK"));
                }
                else
                {
                    paramTable.PreviewArray.Add(new ProtocolStruct.CUpdatePreview.CPreviewParam("uploadStatus", "NG"));
                    cOutputResponse.ReUpload = true;
                    cOutputResponse.Msg = outputRespons;
                }
                // The view is updated only when the caller asks for it and the window exists.
                // UpdateView runs on the caller's thread.
                if (refreshStatus &&
                    null != _showStatusWindow)
                {
                    _showStatusWindow.UpdateView(paramTable);
                }

            }
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").ErrorFormat("[err={0}] synchronous output error.", e.Message);
                cOutputResponse.UploadState = -1;
            }
            return cOutputResponse;
        }

        /// <summary>
        /// Only enqueues the message; sending happens later on the worker thread. A guid is
        /// rejected while still queued, but can be queued again once the worker has taken it.
        /// Nothing is queued after PluginDeInit has set _exit.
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
                    // Linear scan, so each call costs up to one comparison per queued entry, at
                    // most 10000.
                    if (_listOutput.Exists(t => t.Key == guid))
                    {
                        SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").InfoFormat("[guid={0}] The guid has existed", guid);
                        return;
                    }
                    if (_listOutput.Count < _maxCountMsg)
                    {
                        OutputMsgAsyncParams asyncParam = new OutputMsgAsyncParams();
                        asyncParam.Guid = guid;
                        asyncParam.Msg = strMsg;
                        asyncParam.RefreshStatus = refreshStatus;
                        KeyValuePair<string, OutputMsgAsyncParams> kv = new KeyValuePair<string, OutputMsgAsyncParams>(guid, asyncParam);
                        _listOutput.Add(kv);
                    } else {
                        SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").WarnFormat("[guid={0}] Msg is abandaned", guid);
                    }
                }
            }
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").ErrorFormat("[err={0}] asynchronous output error.", e.Message);
            }
        }
        public void SetOutputAsyncCallback(OutputAsyncCallback callbackFunc)
        {
            _outputAsyncCallback = callbackFunc;
        }

        #endregion

        #region <std approach>

        public void SetDebugInfoCallback(DebugInfoCallback callback)
        {
        }

        /// <summary>
        /// Rebuilds the saved settings from the plugin info parameters and compares them with the
        /// working copy. Any exception yields false, meaning unchanged.
        /// </summary>
        public bool IsConfigsChanged()
        {
            try
            {
                ParamModel savedParamModel = new ParamModel();
                PluginParams2ParamModel(m_cPluginInfo.PlguinConfig.PluginParams, ref savedParamModel);
                return IsConfigsChanged(savedParamModel, _bussinessParam);
            }
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").Error(e);
                return false;
            }
        }

        public bool SaveConfigs()
        {
            try
            {
                // SetParams reports failure only through its return value, which is not checked.
                // The true below therefore covers only the conversion and the file save.
                SetParams();
                // Replaces the saved parameter list with one entry per ParamModel property before
                // the XML is written.
                ParamModel2PluginParams(BussinessParam, ref m_cPluginInfo.PlguinConfig.PluginParams);
                if (null != m_cPluginConfig)
                {
                    m_cPluginConfig.LoadParamsByPluginInfo(m_cPluginInfo);
                    m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                }

                return true;
            }
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").ErrorFormat("[err={0}] save configs error.", e.Message);
                return false;
            }
        }

        public void SetActivedCallback(WindowActivedCallback func)
        {
            try
            {
                // Stored even when no window exists yet, so SetConfigHandle can apply it to the
                // next window.
                _configActivedCallback = func;
                if (null != _configWindow)
                {
                    _configWindow.SetActivedCallback(func);
                }
            }
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").Error(e);
            }
        }

        public bool HandleComponentMsg(int nMsgType, string strMsg)
        {
            // Accepts every message without acting on it.
            return true;
        }

        #endregion

        #region <private Methods>

        //将字段转换为ParamModel
        void PluginParams2ParamModel(List<PluginParam> srcListPlugin, ref ParamModel dstParamModel)
        {
            try
            {
                if (srcListPlugin == null)
                {
                    return;
                }

                foreach (PluginParam sParam in srcListPlugin)
                {
                    foreach (PropertyInfo property in dstParamModel.GetType().GetProperties())
                    {
                        if (sParam.ParamKey.Equals(property.Name))
                        {
                            if (property.PropertyType == typeof(string))
                            {
                                property.SetValue(dstParamModel, sParam.ParamValue);
                                SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").DebugFormat("[{0}={1}] Set string", property.Name, sParam.ParamValue);
                            }
                            else if (property.PropertyType == typeof(int) || property.GetType() == typeof(long))
                            {
                                property.SetValue(dstParamModel, int.Parse(sParam.ParamValue));
                                SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").DebugFormat("[{0}={1}] Set int", property.Name, sParam.ParamValue);
                            }
                            else
                            {
                                SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").ErrorFormat("[name={0},pType={1}] no match.", property.Name, property.PropertyType);
                            }
                            // Stops after the first property matching this key.
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").Error(e);
                throw;
            }
        }

        //将ParamModel转换为字段
        void ParamModel2PluginParams(ParamModel srcParamModel, ref List<PluginParam> dstListPlugin)
        {
            dstListPlugin.Clear();

            foreach (PropertyInfo property in srcParamModel.GetType().GetProperties())
            {
                PluginParam pParam = new PluginParam();
                pParam.ParamKey = property.Name;
                pParam.ParamValue = property.GetValue(srcParamModel).ToString();
                dstListPlugin.Add(pParam);
            }
        }
        /// <summary>
        /// Configures log4net from log4net.config beside the assembly before anything else logs. It
        /// then loads or creates the XML. Errors are logged and swallowed, so PluginInit still
        /// continues.
        /// </summary>
        void InitConfig()
        {
            try
            {
                log4net.Config.XmlConfigurator.Configure(new System.IO.FileInfo(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\log4net.config"));//初始化日志管理器  
                m_cPluginInfo.PluginEnable = true;
                if (ConfigFileStatus.NOT_FIND == AutoloadConfig())
                {
                    // The file was just created empty, so the defaults held in BussinessParam are
                    // written into it.
                    ParamModel2PluginParams(BussinessParam, ref m_cPluginInfo.PlguinConfig.PluginParams);
                    m_cPluginConfig.LoadParamsByPluginInfo(m_cPluginInfo);
                    m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                }
                SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").Info("PluginInit Success");
            }
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").ErrorFormat("[err={0}] init config error.", e.Message);
            }
        }

        /// <summary>
        /// Pushes the character interval, output mode and enter delay into FocusOutput, then caches
        /// the formatting, unit and delay settings read on every output.
        /// </summary>
        int SetParams()
        {
            try
            {
                _focusOutput.SetTimeandMode(BussinessParam.CharacterInterval, BussinessParam.OutputMode, BussinessParam.EnterDelayTime);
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
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").ErrorFormat("[err={0}] set params error.", e.Message);
                return -1;
            }
        }

        //判断配置是否改变
        bool IsConfigsChanged(ParamModel oldParamModel, ParamModel newParamModel)
        {
            if (oldParamModel.CharacterInterval.Equals(newParamModel.CharacterInterval) &&
                oldParamModel.OutputMode.Equals(newParamModel.OutputMode) &&
                    oldParamModel.EnterDelayTime.Equals(newParamModel.EnterDelayTime) &&
                        oldParamModel.DataTemplate.Equals(newParamModel.DataTemplate) &&
                            oldParamModel.SplitType.Equals(newParamModel.SplitType) &&
                                oldParamModel.FrontDelimiter.Equals(newParamModel.FrontDelimiter) &&
                                    oldParamModel.BackDelimiter.Equals(newParamModel.BackDelimiter) &&
                                        oldParamModel.MiddleDelimiter.Equals(newParamModel.MiddleDelimiter) &&
                                            oldParamModel.CustomNoread.Equals(newParamModel.CustomNoread) &&
                                                oldParamModel.VolumeUnit.Equals(newParamModel.VolumeUnit) &&
                                                    oldParamModel.WeightUnit.Equals(newParamModel.WeightUnit) &&
                                                    oldParamModel.DelayTime.Equals(newParamModel.DelayTime))
            {
                return false;
            }
            return true;
        }
        //初始化线程
        void InitThread()
        {
            try
            {
                // In SYNC_TYPE no thread is created, and DeinitThread then has nothing to stop.
                if (OutputTypeEnum.ASYNC_TYPE == _outputType)
                {
                    _asyncOutputThread = new Thread(OutputMsgThread);
                    _asyncOutputThread.Start();
                }
            }
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").ErrorFormat("[err={0}] create async output thread error.", e.Message);
            }
        }

        void DeinitThread()
        {
            try
            {
                if (null != _asyncOutputThread)
                {
                    // Interrupt wakes the worker out of Thread.Sleep; the exception that raises
                    // lands in the worker's outer catch, ending the loop. Join then waits for the
                    // thread to finish before the field is cleared.
                    _asyncOutputThread.Interrupt();
                    _asyncOutputThread.Abort();
                    _asyncOutputThread.Join();
                    _asyncOutputThread = null;
                }
            }
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").ErrorFormat("[err={0}] free async output thread error.", e.Message);
            }
        }

        //处理消息线程//
        void OutputMsgThread(object param)
        {
            try
            {
                while (!_exit)
                {
                    try
                    {
                        OutputMsgAsyncParams asyncParam = null;
                        lock (_lockAsync)
                        {
                            if (_listOutput.Count > 0)
                            {
                                KeyValuePair<string, OutputMsgAsyncParams> kv = _listOutput[0];
                                _listOutput.RemoveAt(0);
                                // Entries with a null or empty guid are dequeued but not sent.
                                if (!string.IsNullOrEmpty(kv.Key))
                                {
                                    asyncParam = kv.Value;
                                }
                            }
                        }
                        // Called with null when nothing was taken, in which case OutputMsgHandle
                        // returns at once.
                        OutputMsgHandle(asyncParam);
                    }
                    catch (Exception e)
                    {
                        SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").ErrorFormat("[err={0}] take msg from list error", e.Message);
                    }
                    Thread.Sleep(20);
                }
                // Reached only when the loop ends through _exit; leftover messages are discarded,
                // not sent.
                lock (_lockAsync)
                {
                    _listOutput.Clear();
                }
            }
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").ErrorFormat("[err={0}] output msg thread error.", e.Message);
            }
        }

        /// <summary>
        /// Runs the sync output path, then reports the result under the original guid. Exceptions
        /// thrown by the callback are caught and logged here.
        /// </summary>
        void OutputMsgHandle(object obj)
        {
            try
            {
                OutputMsgAsyncParams asyncParam = obj as OutputMsgAsyncParams;
                if (null == asyncParam)
                {
                    return;
                }

                OutputResponseMsgSync cResponse = PluginDoOutputSync(asyncParam.Msg, asyncParam.RefreshStatus);
                if (null != _outputAsyncCallback)
                {
                    OutputResponseMsgAsync asyncResponse = new OutputResponseMsgAsync();
                    asyncResponse.Guid = asyncParam.Guid;
                    asyncResponse.Msg = cResponse.Msg;
                    asyncResponse.ReUpload = cResponse.ReUpload;
                    asyncResponse.UploadState = cResponse.UploadState;
                    _outputAsyncCallback(asyncResponse);
                }
            }
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").ErrorFormat("[err={0}] handle output msg error", e.Message);
            }
        }

        String FormatOutputStr(ProtocolStruct.FusionResult fusionInfo)
        {
            try
            {
                //组合码格式化
                String fusionCodeString = "";
                // With no codes, the custom no-read text is used, wrapped in the front and back
                // delimiters when _splitType is not 0. For example, "[", "]" and "NoRead" give
                // "[NoRead]".
                if (null == fusionInfo.CodeInfo)
                {
                    fusionCodeString = _splitType == 0 ? _customNoread : (_frontDelimiter + _customNoread + _backDelimiter);
                }
                else
                {
                    if (0 == fusionInfo.CodeInfo.GetAllCodeList().Count)
                    {
                        fusionCodeString = _splitType == 0 ? _customNoread : (_frontDelimiter + _customNoread + _backDelimiter);
                    }
                    else
                    {
                        // With codes, split type 0 joins them using the middle delimiter; any
                        // other type uses the front and back delimiters instead.
                        fusionCodeString = _splitType == 0 ? fusionInfo.CodeInfo.GetAllCodeString("","",_middleDelimiter) : fusionInfo.CodeInfo.GetAllCodeString(_frontDelimiter, _backDelimiter,"");
                    }
                }

                //单位转换
                UnitTurn(ref fusionInfo);

                //数据通配符格式化
                String dataWildcard = FormatDataWildcard(fusionInfo, fusionCodeString, _dataTemplate);

                //掺杂通配符格式化
                return FormatKeyWildcard(dataWildcard);
            }
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").ErrorFormat("[err={0}] format output msg error.", e.Message);
                // Rethrown so that PluginDoOutputSync reports the failure as UploadState -1.
                throw;
            }
        }

        String FormatDataWildcard(ProtocolStruct.FusionResult fusionResult, String code, string strDataTemplate)
        {
            try
            {
                // The middle delimiter, code template and no-read text come from the live
                // BussinessParam rather than the cached fields, so they follow edits before
                // SetParams runs. An error yields an empty string, which is still sent.
                return _dataFormat.FormatData(fusionResult, code, strDataTemplate, BussinessParam.MiddleDelimiter, BussinessParam.CodeTemplate, BussinessParam.CustomNoread);
            }
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").ErrorFormat("[err={0}] format data wildcard error.", e.Message);
                return "";
            }
        }

        String FormatKeyWildcard(String data)
        {
            try
            {
                // An error yields an empty string, so an empty message is sent instead of a
                // failure being reported.
                return _dataFormat.FormatKey(data);
            }
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexFocusPlugin").ErrorFormat("[err={0}] format key wildcard error.", e.Message);
                return "";
            }
        }

        /// <summary>
        /// Volume unit 1 divides the three dimensions by 10 and the volume by 1000; for example,
        /// length 1234 becomes 123.4 and volume 1500000 becomes 1500. Weight unit 1 multiplies by
        /// 1000, so 1.25 becomes 1250. Other values leave the data unchanged.
        /// </summary>
        void UnitTurn(ref FusionResult fusionInfo)
        {
            //体积转换
            if (1 == _volumeUint)
            {
                fusionInfo.VolumeInfo.Length = fusionInfo.VolumeInfo.Length / 10d;
                fusionInfo.VolumeInfo.Width = fusionInfo.VolumeInfo.Width / 10d;
                fusionInfo.VolumeInfo.Height = fusionInfo.VolumeInfo.Height / 10d;
                fusionInfo.VolumeInfo.VolumeValue = fusionInfo.VolumeInfo.VolumeValue / 1000d;
            }
            //重量转换
            if (1 == _weightUnit)
            {
                fusionInfo.WeightInfo.WeightValue = fusionInfo.WeightInfo.WeightValue * 1000f;
            }
        }
        private void SwitchLanguage(LanguageTypeEnum language)
        {
            // Merges the resources for the new language, then refreshes the config window if one
            // is open.
            SingleInstance<LanguageResources>.GetInstance().MergeResource(language);
            if (_configWindow != null)
            {
                _configWindow.SwitchLanguage(language);
            }
        }

        #endregion
    }
}
