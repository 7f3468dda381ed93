/*
 * Serial-port output plugin that turns JSON fusion results into text from a configured template
 * and writes it to a COM port, either on request or from a background queue. PluginInit loads or
 * creates the XML configuration, opens the port and starts the worker thread. PluginDoOutputAsync
 * queues messages under a lock, and OutputMsgThread drains them one per pass through
 * PluginDoOutputSync, which formats, sends and reports the result. The config window edits
 * _bussinessParam. SaveConfigs copies it into the working fields and stored parameters, reopens
 * the port and persists the file only when the port opens. PluginDeInit sets _exit, closes the
 * windows on the UI dispatcher, then releases the port and the thread.
 */
using PriteNex.Common;
using IPluginProtocol;
using Newtonsoft.Json;
using ProtocolStruct;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;

namespace SerialOutputPlugin
{
    /// <summary>
    /// Implements the host's plugin interfaces. The host is expected to call PluginInit before
    /// output calls and PluginDeInit at shutdown.
    /// </summary>
    public class SerialProtocol : PluginInterface, PluginInterfaceExtend, PluginConfigsInterface, PluginHandleMsgInterface, PluginInterfaceMsg
    {
        /// <summary>
        /// Result of AutoloadConfig. Only NOT_FIND leads InitConfig to write the default parameters
        /// back to the new file.
        /// </summary>
        public enum ConfigFileStatus
        {
            ALREADY_EXIST = 1,
            NOT_FIND = 2,
            ERROR = -1,
        }

        /// <summary>
        /// Upper bound on pending async messages. Once _listOutput holds 10000 entries, further
        /// messages are dropped with a warning and get no callback.
        /// </summary>
        private const int _maxCountMsg = 10000;
        private LanguageTypeEnum _language;
        private PluginInfoConfig m_cPluginConfig = null;  //插件配置信息
        private componentMsgCallback m_fComMsgCallback = null;
        private OutputAsyncCallback _outputAsyncCallback;

		/// <summary>
		/// Set once by PluginDeInit. It stops new async messages from being queued and ends the
		/// worker loop on its next check.
		/// </summary>
		private bool _exit = false;
		private Thread m_ThreadAsyUpload;
                
        private ShowStatusWindow _showStatusWindow;
        private ConfigWindow _configWindow;
        private int _configWindowHandle;
        private WindowActivedCallback _configActivedCallback;

        /// <summary>
        /// Selects how codes are joined in FormatOutputStr. 0 joins them with the middle delimiter;
        /// any other value wraps each code in the front and back delimiters.
        /// </summary>
        private int _splitType = 0;         //拼接类型
        private int _volumeUint;            //0：厘米   1：毫米
        private int _weightUnit;            //0：千克   1：克
        private int _delayTime = 0;         //延时
        
        /// <summary>
        /// Static, so every instance of this class shares one lock guarding its own _listOutput.
        /// </summary>
        private static object _lockAsync = new object();

        public string m_strGuid { get; set; }

        /// <summary>
        /// Reloads language resources and updates the open config window only when the value
        /// actually changes.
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

        //加载配置文件（不需要关心绝对路径，在xml中相对配置）
        public ConfigFileStatus AutoloadConfig()
        {
            // The name from GetModuleName keeps its trailing dot. For "...\Serial.dll" the file
            // asked for is therefore "Serial.Config.xml". ERROR is only the starting status; each
            // branch below replaces it, and exceptions propagate to InitConfig.
            m_strConfigXml = PluginInfoConfig.GetPluginCfgPath(String.Format("{0}Config.xml", GetModuleName()));
            ConfigFileStatus status = ConfigFileStatus.ERROR;
            if (File.Exists(m_strConfigXml))
            {
                //加载配置
                m_cPluginConfig = new PluginInfoConfig(m_strConfigXml);
                m_cPluginInfo = m_cPluginConfig.CopyToPluginInfo();
                status = ConfigFileStatus.ALREADY_EXIST;

                PluginParams2ParamModel(m_cPluginInfo.PlguinConfig.PluginParams, ref _bussinessParam);
            }
            else
            {
                m_cPluginConfig = new PluginInfoConfig();
                m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                status = ConfigFileStatus.NOT_FIND;
            }

            // The description file sits beside the assembly with ".bin" in place of its extension,
            // e.g. "C:\p\Serial.dll" becomes "C:\p\Serial.bin".
            string strBinPath = GetCurrentPath() + ".bin";

            //加载描述信息文件
            PluginDescriptionConfig cPlguinDesCfg = new PluginDescriptionConfig();
            // The plugin names, type and GUID are overwritten only when the description loader
            // returns 0. m_strGuid is taken from m_cPluginInfo either way.
            if (0 == cPlguinDesCfg.LoadPluginDesConfig(GetModuleName(), strBinPath))
            {
                //赋值给插件
                m_cPluginInfo.PluginName = cPlguinDesCfg.m_xnConfigNameCh.InnerText;
                m_cPluginInfo.PluginNameEn = cPlguinDesCfg.m_xnConfigNameEn.InnerText;
                m_cPluginInfo.PluginType = cPlguinDesCfg.m_xnConfigPluginType.InnerText;
                m_cPluginInfo.PluginGuid = cPlguinDesCfg.m_xnConfigSerialNum.InnerText;
            }

            m_strGuid = m_cPluginInfo.PluginGuid;

            return status;
        }

        //获取去掉拓展名的全路径
        private string GetCurrentPath()
        {
            // Cuts at the last dot of the assembly path, so only the final extension is removed.
            string strLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
            return strLocation.Substring(0, strLocation.LastIndexOf('.'));
        }

        private string GetCurrentDllFullPath()
        {
            return System.Reflection.Assembly.GetExecutingAssembly().Location;
        }

        

        /// <summary>
        /// Takes the text after the last backslash up to and including the last dot. For
        /// "C:\p\Serial.dll" the start is 5, the length is 11 - 4 = 7, and the result is "Serial.".
        /// </summary>
        private string GetModuleName()
        {
            string strSzLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
            return strSzLocation.Substring(strSzLocation.LastIndexOf('\\') + 1, strSzLocation.LastIndexOf('.') - strSzLocation.LastIndexOf('\\'));
        }

        public ParamModel BussinessParam
        {
            get
            {
                return _bussinessParam;
            }
        }
        
        //插件初始化
        public int PluginInit()
        {
            // InitConfig logs and swallows its own exceptions, so a configuration or port failure
            // there still lets this return 0. The port outcome is kept in m_nIsOpenSerialSuc
            // instead.
            try
            {
                InitConfig();
                InitThread();
                SingleInstance<LanguageResources>.GetInstance().MergeResource(_language);

                return 0;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").ErrorFormat("[err={0}] plugin init error.", ex.Message);
                return -1;
            }
        }

        //去初始化
        public int PluginDeInit()
        {
            try
            {
                // Set before anything is released so that PluginDoOutputAsync rejects new work and
                // OutputMsgThread leaves its loop.
                _exit = true;
                m_cPluginInfo.PluginEnable = false;
                //保存配置
                if (m_cPluginConfig != null && m_nIsOpenSerialSuc == 0)
                {
                    m_cPluginConfig.LoadParamsByPluginInfo(this.m_cPluginInfo);
                    m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                }

                if (_configWindow != null)
                {
                    // The windows are WPF objects, so they are closed and cleared through the
                    // application dispatcher rather than on the calling thread.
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

                _SerialOutput.DeInit();
                DeinitThread();

                return 0;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").ErrorFormat("[err={0}] plugin deinit error.", ex.Message);
                return -1;
            }
        }

        //根据错误码获取错误信息
        public string GetErrorMessage(int nErrorType)
        {
            // Maps 0 to "Succeed" and -1 to "Fail". Any other code, including other non-zero
            // results from SendData, yields an empty string.
            string strErrorInfo = "";
            switch (nErrorType)
            {
                case 0:
                    strErrorInfo = "Succeed";
                    break;
                case -1:
                    strErrorInfo = "Fail";
                    break;
                default:
                    break;
            }

            return strErrorInfo;
        }
        
        //设置刷新列表回调
        public int SetUpdateHandle(int handle)
        {
            try
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").DebugFormat("[showStatusWindowHandle={0}]", handle);
                // The status window is created on the first call with the current language. Later
                // calls only pass it the new handle.
                if (_showStatusWindow == null)
                {
                    _showStatusWindow = new ShowStatusWindow(handle, Language);
                    _showStatusWindow.Show();
                }
                else
                {
                    _showStatusWindow.UpdateWindowState(handle);
                }

                // Pushes the current port state so a freshly shown window immediately displays OK
                // or NG.
                UpdateSerialStatus(m_nIsOpenSerialSuc);

                return 0;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").ErrorFormat("[err={0}] set show status window handle error.", ex.Message);
                return -1;
            }
        }

        //设置配置面板回调
        public int SetConfigHandle(int handle, ShowSaveResultDialogCallback showResult)
        {
            SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").DebugFormat("[configWindowHandle={0}]", handle);

            int ret = 0;
            try
            {

                // A different host handle discards the existing window, so a new one is built for
                // it.
                if (_configWindowHandle != handle && _configWindow != null)
                {
                    _configWindow.Close();
                    _configWindow = null;
                }
                if (_configWindow == null)
                {
                    // Reloads _bussinessParam from the stored plugin parameters before the new
                    // window is built. This happens only when a window is created, not when an
                    // existing one is re-shown.
                    PluginParams2ParamModel(m_cPluginInfo.PlguinConfig.PluginParams, ref _bussinessParam);
                    _configWindow = new ConfigWindow(this, handle, showResult);
                    _configWindowHandle = handle;
                }
                _configWindow.SetActivedCallback(_configActivedCallback);
                _configWindow.Show();
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").ErrorFormat("[err={0}] set config window handle error.", ex.Message);
            }

            // Always 0. Exceptions are only logged.
            return ret;
        }

        //set config
        public int SetPluginConfig(string strConfig)
        {
            // The string argument is not read. This only copies the current _bussinessParam values
            // into the working fields used for formatting.
            return SetParams();
        }

        //绑定插件回传数据接口
        public int PluginSetComponentMsgCallback(componentMsgCallback callBackFunc)
        {
            m_fComMsgCallback = callBackFunc;
            return 0;
        }

        public string GetPluginConfig()
        {
            return "";
        }

        //output msg
        public int PluginDoOutput(string strMsg)
        {
            return 0;
        }

        //装置处理信息回调
        public int PluginSetCallback(messageCallback callBackFunc)
        {
            return 0;
        }

        //获取插件输出类型
        public OutputTypeEnum GetOutputType()
        {
            return _outputType;
        }

        //同步输出内容
        public OutputResponseMsgSync PluginDoOutputSync(string strMsg, bool refreshStatus)
        {
            OutputResponseMsgSync result = new OutputResponseMsgSync();
            try
            {
                // FormatOutputStr rethrows on failure, so a bad JSON message or template ends in
                // the catch below with UploadState -1.
                FusionResult fusionInfo = JsonConvert.DeserializeObject<FusionResult>(strMsg);
                string outputStr = FormatOutputStr(fusionInfo);

                // Waits _delayTime milliseconds before every send. On the async path this adds to
                // the worker's fixed 20 ms pause per message.
                Thread.Sleep(_delayTime);
                // The formatted text is encoded with Encoding.Default before being handed to the
                // serial port. The send result code becomes UploadState.
                result.UploadState = _SerialOutput.SendData(Encoding.Default.GetBytes(outputStr));
                string strErrorInfo = GetErrorMessage(result.UploadState);

                //界面赋值
                CUpdatePreview previewInfo = new CUpdatePreview();
                previewInfo.PreviewArray.Add(new CUpdatePreview.CPreviewParam("uploadResponse", strErrorInfo));
                // A non-zero send result marks the message for re-upload and carries the error
                // text, which is empty for codes other than -1.
                if (result.UploadState == 0)
                {
                    previewInfo.PreviewArray.Add(new CUpdatePreview.CPreviewParam("uploadStatus", "OK"));
                }
                else
                {
                    previewInfo.PreviewArray.Add(new CUpdatePreview.CPreviewParam("uploadStatus", "NG"));
                    result.ReUpload = true;
                    result.Msg = strErrorInfo;
                }

                if (refreshStatus && _showStatusWindow != null)
                {
                    _showStatusWindow.UpdateView(previewInfo);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").ErrorFormat("[err={0}] synchronous output error.", ex.Message);
                // On an exception, ReUpload and Msg are left as the constructor set them, and no
                // preview update is sent.
                result.UploadState = -1;
            }

            return result;
        }

        //异步输出内容
        public void PluginDoOutputAsync(string guid, string strMsg, bool refreshStatus)
        {
            try
            {
                // Calls made after PluginDeInit return without queuing and without invoking the
                // async callback.
                if (_exit)
                    return;

                lock (_lockAsync)
                {
                    // A GUID is rejected only while it is still waiting in the queue. After the
                    // worker removes it, the same GUID can be queued again. The check is a linear
                    // scan of up to 10000 entries under the lock.
                    if (_listOutput.Exists(t => t.Key == guid))
                    {
                        SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").InfoFormat("[guid={0}] The guid has existed", guid);
                        return;
                    }

                    if (_listOutput.Count < _maxCountMsg)
                    {
                        OutputMsgAsyncParams param = new OutputMsgAsyncParams();
                        param.Guid = guid;
                        param.Msg = strMsg;
                        param.RefreshStatus = refreshStatus;

                        _listOutput.Add(new KeyValuePair<string, OutputMsgAsyncParams>(guid, param));
                    }
                    else
                    {
                        SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").WarnFormat("[guid={0}] Msg is abandaned", guid);
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").ErrorFormat("[err={0}] asynchronous output error.", ex.Message);
            }
        }

        //设置异步输出的回调函数
        public void SetOutputAsyncCallback(OutputAsyncCallback callbackFunc)
        {
            _outputAsyncCallback = callbackFunc;
        }

        //信息打印接口回调
        public void SetDebugInfoCallback(DebugInfoCallback callback)
        {

        }

        //判断方案配置是否修改
        public bool IsConfigsChanged()
        {
            try
            {
                // Rebuilds a model from the stored parameters and compares it with the live
                // _bussinessParam. A null string field in the stored model makes Equals throw, and
                // the catch then reports no change.
                ParamModel modelTemp = new ParamModel();
                PluginParams2ParamModel(m_cPluginInfo.PlguinConfig.PluginParams, ref modelTemp);
                return IsConfigsChanged(modelTemp, _bussinessParam);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").Error(ex);
                return false;
            }
        }

        //保存配置信息
        public bool SaveConfigs()
        {
            try
            {
                // Order matters here. The working fields are refreshed first, the model is written
                // into the stored parameter list, and then the port is closed and reopened with
                // the new COM port and baud rate.
                int nIsOpenSerialSuc = 0;
                SetParams();
                ParamModel2PluginParams(BussinessParam, ref m_cPluginInfo.PlguinConfig.PluginParams);
                _SerialOutput.DeInit();
                // Rate is stored as a string. A non-numeric value makes int.Parse throw after the
                // port has already been closed, and the method returns false.
                nIsOpenSerialSuc = _SerialOutput.Init(BussinessParam.ComPort, int.Parse(BussinessParam.Rate));
                m_nIsOpenSerialSuc = nIsOpenSerialSuc;
                UpdateSerialStatus(nIsOpenSerialSuc);
                // The file is saved only when the port opened (0), and the return value reports
                // the same condition. A failed open keeps the in-memory parameters but not the
                // file.
                if (m_cPluginConfig != null && nIsOpenSerialSuc == 0)
                {
                    m_cPluginConfig.LoadParamsByPluginInfo(m_cPluginInfo);
                    m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                }
                return nIsOpenSerialSuc == 0;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").ErrorFormat("[err={0}] save configs error.", ex.Message);
                return false;
            }
        }

        //设置激活方法
        public void SetActivedCallback(WindowActivedCallback func)
        {
            try
            {
                // Stored so that windows created later in SetConfigHandle receive it too.
                _configActivedCallback = func;
                if (_configWindow != null)
                {
                    _configWindow.SetActivedCallback(func);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").Error(ex);
            }
        }

        //处理插件回调消息
        public bool HandleComponentMsg(int nMsgType, string strMsg)
        {
            return true;
        }

        /// <summary>
        /// Copies stored key/value parameters onto ParamModel properties with the same name, using
        /// a case-sensitive match. String properties take the value as is, int properties go
        /// through int.Parse, and any other type is only logged. Keys with no matching property are
        /// ignored. Parse errors are logged and rethrown.
        /// </summary>
        private void PluginParams2ParamModel(List<ProtocolStruct.PluginParam> srcListPlugin, ref ParamModel dstParamModel)
        {
            try
            {
                if (srcListPlugin == null)
                    return;

                foreach (var temp in srcListPlugin)
                {
                    foreach (var tempProperty in dstParamModel.GetType().GetProperties())
                    {
                        if (temp.ParamKey.Equals(tempProperty.Name))
                        {
                            if (tempProperty.PropertyType == typeof(string))
                            {
                                tempProperty.SetValue(dstParamModel, temp.ParamValue);
                                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").DebugFormat("[{0}={1}] Set string", tempProperty.Name, temp.ParamValue);
                                break;
                            }
                            else if (tempProperty.PropertyType == typeof(int) || tempProperty.GetType() == typeof(long))
                            {
                                tempProperty.SetValue(dstParamModel, int.Parse(temp.ParamValue));
                                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").DebugFormat("[{0}={1}] Set int", tempProperty.Name, temp.ParamValue);
                                break;
                            }
                            else
                            {
                                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").ErrorFormat("[name={0},pType={1}] no match.", tempProperty.Name, tempProperty.PropertyType);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").Error(exp);
                throw;
            }
        }

        /// <summary>
        /// Clears the destination list and adds one entry per public ParamModel property, with its
        /// value converted by ToString. A null property value throws here.
        /// </summary>
        private void ParamModel2PluginParams(ParamModel srcParamModel, ref List<ProtocolStruct.PluginParam> dstListPlugin)
        {
            dstListPlugin.Clear();

            foreach (var temp in srcParamModel.GetType().GetProperties())
            {
                ProtocolStruct.PluginParam tempPram = new ProtocolStruct.PluginParam();
                tempPram.ParamKey = temp.Name;
                tempPram.ParamValue = temp.GetValue(srcParamModel).ToString();
                dstListPlugin.Add(tempPram);
            }
        }

        /// <summary>
        /// Configures log4net from "log4net.config" next to the assembly. It then loads or creates
        /// the plugin configuration and opens the serial port. Exceptions are logged and not
        /// rethrown.
        /// </summary>
        private void InitConfig()
        {
            try
            {
                log4net.Config.XmlConfigurator.Configure(
                    new FileInfo(Path.GetDirectoryName(
                        System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\log4net.config"
                        ));
                m_cPluginInfo.PluginEnable = true;
                // On first run the default values held in _bussinessParam are written into the
                // plugin parameters and saved. The new file then contains every ParamModel
                // property.
                if (ConfigFileStatus.NOT_FIND == AutoloadConfig())
                {
                    ParamModel2PluginParams(BussinessParam, ref m_cPluginInfo.PlguinConfig.PluginParams);
                    m_cPluginConfig.LoadParamsByPluginInfo(this.m_cPluginInfo);
                    m_cPluginConfig.DoSaveTofile(m_strConfigXml);
                }

                // Stores the port open result. 0 means open; the initial -1 stays if an exception
                // occurs before this line.
                m_nIsOpenSerialSuc = _SerialOutput.Init(BussinessParam.ComPort, int.Parse(BussinessParam.Rate));
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").Info("PluginInit Success");
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").ErrorFormat("[err={0}] init config error.", ex.Message);
            }
        }

        /// <summary>
        /// Snapshots the model into the fields read by FormatOutputStr and PluginDoOutputSync.
        /// PluginInit does not call it, so those fields keep their initial values until
        /// SetPluginConfig or SaveConfigs runs.
        /// </summary>
        private int SetParams()
        {
            try
            {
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
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").ErrorFormat("[err={0}] set params error.", ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Returns true if any of the eleven compared fields differs. Strings use Equals, so a null
        /// on the old side throws to the caller.
        /// </summary>
        private bool IsConfigsChanged(ParamModel oldParamModel, ParamModel newParamModel)
        {
            if (!oldParamModel.ComPort.Equals(newParamModel.ComPort) ||
                !oldParamModel.Rate.Equals(newParamModel.Rate) ||
                !oldParamModel.DataTemplate.Equals(newParamModel.DataTemplate) ||
                !oldParamModel.SplitType.Equals(newParamModel.SplitType) ||
                !oldParamModel.FrontDelimiter.Equals(newParamModel.FrontDelimiter) || 
                !oldParamModel.BackDelimiter.Equals(newParamModel.BackDelimiter) ||
                !oldParamModel.MiddleDelimiter.Equals(newParamModel.MiddleDelimiter) || 
                !oldParamModel.CustomNoread.Equals(newParamModel.CustomNoread) ||
                !oldParamModel.VolumeUnit.Equals(newParamModel.VolumeUnit) ||
                !oldParamModel.WeightUnit.Equals(newParamModel.WeightUnit) ||
                !oldParamModel.DelayTime.Equals(newParamModel.DelayTime))
            {
                return true;
            }


            return false;
        }
        
        /// <summary>
        /// The worker is started only for ASYNC_TYPE. An existing thread is aborted and joined
        /// before a replacement starts, so at most one worker drains _listOutput.
        /// </summary>
        private void InitThread()
        {
            //开启异步输出线程
            if (OutputTypeEnum.ASYNC_TYPE == _outputType)
            {
                if (m_ThreadAsyUpload == null)
                {
                    m_ThreadAsyUpload = new Thread(new ParameterizedThreadStart(OutputMsgThread));
                    m_ThreadAsyUpload.Start();
                }
                else
                {
                    m_ThreadAsyUpload.Abort();
                    m_ThreadAsyUpload.Join();
                    m_ThreadAsyUpload = null;

                    m_ThreadAsyUpload = new Thread(new ParameterizedThreadStart(OutputMsgThread));
                    m_ThreadAsyUpload.Start();
                }
            }
        }

        /// <summary>
        /// Aborts and joins the worker. PluginDeInit has already set _exit, so the loop would also
        /// stop within about one 20 ms pause.
        /// </summary>
        private void DeinitThread()
        {
            try
            {
                if (m_ThreadAsyUpload != null)
                {
                    m_ThreadAsyUpload.Abort();
                    m_ThreadAsyUpload.Join();
                    m_ThreadAsyUpload = null;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").ErrorFormat("[err={0}] DeinitThread error.", ex.Message);
            }
        }

        /// <summary>
        /// Takes at most one message per pass and then sleeps 20 ms. With _delayTime at 100, each
        /// message needs at least 120 ms plus the send, so about 8 per second.
        /// </summary>
        private void OutputMsgThread(object param)
        {
            try
            {
                while (!_exit)
                {
                    try
                    {
                        OutputMsgAsyncParams item = null;
                        // Only the dequeue is done under the lock. Formatting, the delay and the
                        // serial write happen outside it, so producers are not blocked during a
                        // send.
                        lock (_lockAsync)
                        {
                            if (_listOutput.Count > 0)
                            {
                                var valuePair = _listOutput[0];
                                _listOutput.RemoveAt(0);

                                if (!string.IsNullOrEmpty(valuePair.Key))
                                {
                                    item = valuePair.Value;
                                }
                            }
                        }
                        // item is null when the queue was empty or the key was empty.
                        // OutputMsgHandle then returns without sending.
                        OutputMsgHandle(item);
                    }
                    catch (Exception ex)
                    {
                        SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").Error(ex);
                    }

                    Thread.Sleep(20);
                }

                // Messages still queued when the loop ends are discarded without a callback.
                lock (_lockAsync)
                {
                    _listOutput.Clear();
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").ErrorFormat("[err={0}] output msg thread error.", ex.Message);
            }
        }

        /// <summary>
        /// Runs one queued message through the synchronous path and reports the outcome, tagged
        /// with the message GUID, to the async callback. Without a callback the result is dropped.
        /// </summary>
        private void OutputMsgHandle(object obj)
        {
            try
            {
                OutputMsgAsyncParams param = obj as OutputMsgAsyncParams;
                if (param == null)
                    return;

                OutputResponseMsgSync outputResult = PluginDoOutputSync(param.Msg, param.RefreshStatus);
                if (_outputAsyncCallback != null)
                {
                    OutputResponseMsgAsync msgResult = new OutputResponseMsgAsync();
                    msgResult.Guid = param.Guid;
                    msgResult.Msg = outputResult.Msg;
                    msgResult.ReUpload = outputResult.ReUpload;
                    msgResult.UploadState = outputResult.UploadState;
                    _outputAsyncCallback(msgResult);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").Error(ex);
            }
        }

        /// <summary>
        /// Builds the code text first. A missing or empty code list becomes _customNoread, wrapped
        /// in the front and back delimiters when _splitType is non-zero. Real codes are joined by
        /// the middle delimiter for split type 0, or each wrapped in front and back delimiters
        /// otherwise.
        /// </summary>
        private string FormatOutputStr(FusionResult fusionInfo)
        {
            try
            {
                string strCode = "";
                if (fusionInfo.CodeInfo == null)
                {
                    strCode = _splitType == 0 ? _customNoread : FormatBinaryWildcard(_frontDelimiter) + _customNoread + FormatBinaryWildcard(_backDelimiter);
                }
                else if (fusionInfo.CodeInfo.GetAllCodeList().Count == 0)
                {
                    strCode = _splitType == 0 ? _customNoread : FormatBinaryWildcard(_frontDelimiter) + _customNoread + FormatBinaryWildcard(_backDelimiter);
                }
                else
                {
                    strCode = _splitType == 0 ? fusionInfo.CodeInfo.GetAllCodeString("", "", FormatBinaryWildcard(_middleDelimiter)) : fusionInfo.CodeInfo.GetAllCodeString(FormatBinaryWildcard(_frontDelimiter), FormatBinaryWildcard(_backDelimiter), "");
                }

                // Units are converted in place on the deserialized object before the template is
                // filled. The last FormatBinary pass runs over the whole filled string.
                UnitTurn(ref fusionInfo);
                string strInfo = FormatDataWildcard(fusionInfo, strCode, _dataTemplate);
                return FormatBinaryWildcard(strInfo);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").ErrorFormat("[err={0}] format output msg error.", ex.Message);
                // Nothing is sent: the caller reports the failure.
                throw;
            }
        }

        /// <summary>
        /// Takes the middle delimiter, code template and no-read text straight from the live
        /// BussinessParam, not from the fields copied by SetParams. On failure it returns an empty
        /// string, which the caller still sends.
        /// </summary>
        private string FormatDataWildcard(FusionResult fusionResult, string code, string strInfo)
        {
            try
            {
                return _dataFormat.FormatData(fusionResult, code, strInfo, BussinessParam.MiddleDelimiter, BussinessParam.CodeTemplate, BussinessParam.CustomNoread);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").ErrorFormat("[err={0}] format data wildcard error.", ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Every delimiter and the final output pass through this, so any escape syntax handled by
        /// FusionDataFormat.FormatBinary works in both.
        /// </summary>
        private string FormatBinaryWildcard(string strInfo)
        {
            return _dataFormat.FormatBinary(strInfo);
        }

        /// <summary>
        /// Changes the result in place according to the configured units.
        /// </summary>
        private void UnitTurn(ref FusionResult fusionInfo)
        {
            //体积
            if (1 == _volumeUint)   //毫米
            {
                // With _volumeUint set to 1, each dimension is divided by 10 and the volume by
                // 1000. For example, a length of 250 becomes 25 and a volume of 6000000 becomes
                // 6000.
                fusionInfo.VolumeInfo.Length = fusionInfo.VolumeInfo.Length / 10;
                fusionInfo.VolumeInfo.Width = fusionInfo.VolumeInfo.Width / 10;
                fusionInfo.VolumeInfo.Height = fusionInfo.VolumeInfo.Height / 10;
                fusionInfo.VolumeInfo.VolumeValue = fusionInfo.VolumeInfo.VolumeValue / 1000;
            }

            //重量
            if (1 == _weightUnit)   //克
            {
                // With _weightUnit set to 1, the weight is multiplied by 1000, so 1.5 becomes
                // 1500.
                fusionInfo.WeightInfo.WeightValue = fusionInfo.WeightInfo.WeightValue * 1000;
            }
        }

        private void SwitchLanguage(LanguageTypeEnum language)
        {
            SingleInstance<LanguageResources>.GetInstance().MergeResource(language);
            if (_configWindow != null)
            {
                _configWindow.SwitchLanguage(language);
            }
        }
        
        //插件信息
        public ProtocolStruct.PluginInfo m_cPluginInfo = new ProtocolStruct.PluginInfo();          //插件信息
        /// <summary>
        /// Full path of the plugin XML configuration, set by AutoloadConfig and reused by every
        /// save.
        /// </summary>
        private string m_strConfigXml = "";

        /// <summary>
        /// Pending async messages in arrival order, keyed by GUID. It is read and written only
        /// under _lockAsync.
        /// </summary>
        private List<KeyValuePair<string, OutputMsgAsyncParams>> _listOutput = new List<KeyValuePair<string, OutputMsgAsyncParams>>();
        /// <summary>
        /// Fixed to ASYNC_TYPE in this class. That value is what makes InitThread start the worker.
        /// </summary>
        private OutputTypeEnum _outputType = OutputTypeEnum.ASYNC_TYPE;   //输出类型

        private SerialOutput _SerialOutput = new SerialOutput();
        private ParamModel _bussinessParam = new ParamModel();

        private string _dataTemplate = "";          //数据格式化模板
        private string _frontDelimiter = "";        //前置分隔符
        private string _backDelimiter = "";         //后置分隔符
        private string _middleDelimiter = "";       //中间分隔符
        private string _customNoread = "";          //未读到条码时自定义内容
        private FusionDataFormat _dataFormat = new FusionDataFormat();
        /// <summary>
        /// Result of the last SerialOutput.Init call. 0 means the port is open, and -1 is the value
        /// before any attempt.
        /// </summary>
        private int m_nIsOpenSerialSuc = -1;

        /// <summary>
        /// Shows the port state as "activeStatus" OK for 0 and NG for any other value. Nothing is
        /// shown until SetUpdateHandle has created the status window.
        /// </summary>
        public void UpdateSerialStatus(int nFlag)
        {
            //更新界面
            CUpdatePreview previewInfo = new CUpdatePreview();
            if (nFlag == 0)
            {
                previewInfo.PreviewArray.Add(new CUpdatePreview.CPreviewParam("activeStatus", "OK"));
            }
            else
            {
                previewInfo.PreviewArray.Add(new CUpdatePreview.CPreviewParam("activeStatus", "NG"));
            }

            if (_showStatusWindow != null)
            {
                _showStatusWindow.UpdateView(previewInfo);
            }
        }
    }
}
