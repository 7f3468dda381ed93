/*
 * Turns JSON fusion results into formatted text and sends them over UDP, either at once or through
 * a background queue. Settings live in an XML file beside the DLL: AutoloadConfig reads it into
 * m_cPluginInfo, PluginParams2ParamModel copies its key/value pairs onto ParamModel properties by
 * reflection, and SetParams copies the model into the fields that FormatOutputStr and the
 * UdpOutput sender read. Async calls add messages to a locked list, and a worker thread started by
 * PluginInit takes them one at a time. The worker runs the same synchronous output path and
 * reports each result through the async callback. PluginDeInit saves the settings, closes both
 * windows on the WPF dispatcher, stops the worker and releases the sender.
 */
using PriteNex.Common;
using IPluginProtocol;
using Newtonsoft.Json;
using log4net;
using log4net.Config;
using Newtonsoft.Json.Linq;
using ProtocolStruct;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UdpOutputPlugin
{
    /// <summary>
    /// Implements every plugin interface on one object, so the host's init, configuration, window
    /// and output calls all share the fields below.
    /// </summary>
    public class UdpProtocol : PluginInterface, PluginInterfaceExtend, PluginConfigsInterface, PluginHandleMsgInterface, PluginInterfaceMsg
    {
        private string m_strConfigXml = string.Empty;//配置文件路径
        public PluginInfo m_cPluginInfo = new PluginInfo();//结构体参数
        /// <summary>
        /// Static, so every instance of this class takes the same lock, even though each instance
        /// has its own queue.
        /// </summary>
        private static object _lockAsync = new object();
        /// <summary>
        /// FIFO queue of pending async messages keyed by guid; the producer and the worker thread
        /// touch it only while holding _lockAsync.
        /// </summary>
        private List<KeyValuePair<string, OutputMsgAsyncParams>> _listOutput = new List<KeyValuePair<string, OutputMsgAsyncParams>>();
        private Thread _asyncOutputThread = null;
        /// <summary>
        /// Set by PluginDeInit; it stops new async messages from being queued and ends the worker
        /// loop.
        /// </summary>
        private bool _exit = false;
        /// <summary>
        /// Cap on queued async messages; once 10000 are waiting, each new message is logged and
        /// dropped.
        /// </summary>
        private const int _maxCountMsg = 10000;

        /// <summary>
        /// In this class it is set only here, so InitThread always starts the worker thread.
        /// </summary>
        private OutputTypeEnum _outputType = OutputTypeEnum.ASYNC_TYPE;//同步或异步输出
        private UdpOutput _udpOutput = new UdpOutput();
        private ParamModel _bussinessParam = new ParamModel();
        private string _dataTemplate = "";
        private string _frontDelimiter = "";
        private string _backDelimiter = "";
        private string _middleDelimiter = "";
        private string _customNoread = "";

        private LanguageTypeEnum _language = LanguageTypeEnum.zh_CN;
        /// <summary>
        /// Stays null until AutoloadConfig runs, so PluginDeInit checks it before saving.
        /// </summary>
        private PluginInfoConfig m_cPluginConfig = null;
        /// <summary>
        /// 插件回调函数
        /// </summary>
        private componentMsgCallback m_fComMsgCallback = null;
        /// <summary>
        /// Called once for each message the worker thread handles; it stays null until
        /// SetOutputAsyncCallback is called, and then no results are reported.
        /// </summary>
        private OutputAsyncCallback _outputAsyncCallback = null;

        /// <summary>
        /// Expands the data template and the binary wildcards in outgoing text; used by
        /// FormatDataWildcard and FormatBinaryWildcard.
        /// </summary>
        private FusionDataFormat _dataFormat = new FusionDataFormat();
        public string m_strGuid { get; set; }

        private ShowStatusWindow _showStatusWindow = null;
        private ConfigWindow _configWindow = null;
        private int _configWindowHandle;

        private WindowActivedCallback _configActivedCallback = null;

        /// <summary>
        /// 0 joins several codes with the middle delimiter; any other value wraps the codes in the
        /// front and back delimiters instead.
        /// </summary>
        private int _splitType = 0;
        private int _volumeUint = 0;
        private int _weightUnit = 0;
        private int _delayTime = 0;
       
        public LanguageTypeEnum Language
        {
            get
            {
                return this._language;
            }
            set
            {
                // Resources are merged again and the config window is relabelled only when the
                // value really changes.
                if (this._language != value)
                {
                    this._language = value;
                    this.SwitchLanguage(value);
                }
            }
        }
        /// <summary>
        /// 配置文件加载结果：1=存在配置文件 ，2=没有找到配置文件  ，-1=出错
        /// </summary>
        public enum ConfigFileStatus
        {
            ALREADY_EXIST = 1,//存在配置文件
            NOT_FIND = 2,//没有找到配置文件
            ERROR = -1,  //出错
        }
        /// <summary>
        /// Loads or creates the XML config and fills m_cPluginInfo and m_strGuid; InitConfig relies
        /// on the NOT_FIND result to write the default parameters.
        /// </summary>
        public ConfigFileStatus AutoloadConfig()
        {
            // The module name keeps its trailing dot, so a DLL at C:\p\Udp.dll gives the name
            // "Udp." and the file "Udp.Config.xml" in the plugin config folder.
            m_strConfigXml = PluginInfoConfig.GetPluginCfgPath(string.Format("{0}Config.xml", GetModuleName()));
            ConfigFileStatus result = ConfigFileStatus.ERROR;
            // Only when the file exists are the saved parameters copied into _bussinessParam;
            // otherwise the model keeps its defaults.
            if (File.Exists(m_strConfigXml))
            {

                //不是有效的xml文件会出错
                m_cPluginConfig = new PluginInfoConfig(m_strConfigXml);
                m_cPluginInfo = m_cPluginConfig.CopyToPluginInfo();
                result = ConfigFileStatus.ALREADY_EXIST;
                PluginParams2ParamModel(m_cPluginInfo.PlguinConfig.PluginParams, ref _bussinessParam);



            }
            else
            {
                // A new, empty config is written at once, so the next start takes the
                // ALREADY_EXIST branch.
                m_cPluginConfig = new PluginInfoConfig();

                m_cPluginConfig.DoSaveTofile(m_strConfigXml);//创建Xml文件

                result = ConfigFileStatus.NOT_FIND;
            }

            // Strips the extension and adds ".bin", so C:\p\Udp.dll gives C:\p\Udp.bin as the
            // description file.
            string strXmlDespPath = GetCurrentPath() + ".bin";
            PluginDescriptionConfig PluginConfig = new PluginDescriptionConfig();

            //获取插件描述信息
            if (0 == PluginConfig.LoadPluginDesConfig(GetModuleName(), strXmlDespPath))
            {
                m_cPluginInfo.PluginName = PluginConfig.m_xnConfigNameCh.InnerText;
                m_cPluginInfo.PluginNameEn = PluginConfig.m_xnConfigNameEn.InnerText;
                m_cPluginInfo.PluginType = PluginConfig.m_xnConfigPluginType.InnerText;
                m_cPluginInfo.PluginGuid = PluginConfig.m_xnConfigSerialNum.InnerText;
            }

            // Public copy of the guid, set on both branches, including when it came from the
            // description file.
            m_strGuid = m_cPluginInfo.PluginGuid;
            return result;
        }
        /// <summary>
        /// 获取配置文件不带插件后缀全路径
        /// </summary>
        /// <returns></returns>
        private string GetCurrentPath()
        {
            // Location is the full path of this DLL; the text after the last dot is cut off.
            string path = System.Reflection.Assembly.GetExecutingAssembly().Location;//Dll全路径
            path = path.Substring(0, path.LastIndexOf('.'));

            return path;
        }
        private string GetCurrentDllFullPath()
        {
            return System.Reflection.Assembly.GetExecutingAssembly().Location;//Dll全路径
        }

        private string GetModuleName()
        {
            string path = System.Reflection.Assembly.GetExecutingAssembly().Location;//Dll全路径
            // Length is lastDot minus lastBackslash, which is one character more than the bare
            // name, so the dot is kept.
            return path.Substring(path.LastIndexOf('\\') + 1, path.LastIndexOf('.') - path.LastIndexOf('\\'));
        }

        public ParamModel BussinessParam
        {
            get { return _bussinessParam; }
        }

        #region 插件接口实现

        /// <summary>
        /// PlguinInit
        /// </summary>
        /// <returns></returns>
        public int PluginInit()
        {
            try
            {
                // Loads config and starts the worker, but does not call SetParams, so the UDP
                // destination and format fields keep their initial values until SetPluginConfig or
                // SaveConfigs runs.
                this.InitConfig();
                this.InitThread();
                // Uses the current _language; later changes go through the Language setter.
                SingleInstance<LanguageResources>.GetInstance().MergeResource(this._language);//载入语言文件
                return 0;
            }
            catch (Exception ex)
            {

                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").ErrorFormat("[err={0}] plugin init error.", ex.Message);
                return -1;
            }
        }
        #endregion
        /// <summary>
        /// PlguinDeiniti
        /// </summary>
        /// <returns></returns>
        public int PluginDeInit()
        {
            try
            {
                // Set first, so no new async messages are queued and the worker loop ends on its
                // next check.
                this._exit = true;

                this.m_cPluginInfo.PluginEnable = false;

                // Saves the config with PluginEnable false, so the saved file records the plugin
                // as disabled.
                if (null != this.m_cPluginConfig)
                {
                    this.m_cPluginConfig.LoadParamsByPluginInfo(this.m_cPluginInfo);
                    this.m_cPluginConfig.DoSaveTofile(this.m_strConfigXml);
                }

                if (null != this._configWindow)
                {
                    // The windows belong to the UI thread, so they are closed through the
                    // application dispatcher rather than from the calling thread.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        this._configWindow.Close();
                        this._configWindow = null;
                    });
                }

                if (null != this._showStatusWindow)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        this._showStatusWindow.Close();
                        this._showStatusWindow = null;
                    });
                }

                // The worker is stopped before the sender is released, so no queued message
                // reaches a released UdpOutput.
                this.DeinitThread();
                this._udpOutput.DeInit();

                return 0;
            }
            catch (Exception ex)
            {

                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").ErrorFormat("[err={0}] plugin deinit error.", ex.Message);
                return -1;
            }
        }

        #region 后加接口
        /// <summary>
        /// 获取错误信息
        /// </summary>
        /// <param name="nErrorType"></param>
        /// <returns></returns>
        public string GetErrorMessage(int nErrorType)
        {
            string szErrorInfo = "";
            // Only 0 and -1 have text; any other code gives an empty string, and that string is
            // what PluginDoOutputSync shows as the upload response.
            switch (nErrorType)
            {
                case 0:
                    szErrorInfo = "Succeed";
                    break;
                case -1:
                    szErrorInfo = "Fail";
                    break;
            }
            return szErrorInfo;
        }

        /// <summary>
        /// 设置callback
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        public int SetUpdateHandle(int handle)
        {
            try
            {
                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").DebugFormat("[showStatusWindowHandle={0}]", handle);

                // The status window is created once and later handles only update it, so repeated
                // calls never open a second window.
                if (null == this._showStatusWindow)
                {
                    this._showStatusWindow = new ShowStatusWindow(handle);
                    this._showStatusWindow.Show();
                }
                else
                {
                    this._showStatusWindow.UpdateWindowState(handle);
                }

                return 0;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").ErrorFormat("[err={0}] set show status window handle error.", ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// 设置配置窗口句柄
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        public int SetConfigHandle(int handle, ShowSaveResultDialogCallback showResult)
        {
            SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").DebugFormat("[configWindowHandle={0}]", handle);
            int result = 0;
            try
            {
                // A new host handle closes the old config window, so the window is rebuilt for the
                // new parent below.
                if (this._configWindowHandle != handle)
                {
                    if (null != this._configWindow)
                    {
                        this._configWindow.Close();
                        this._configWindow = null;
                    }
                    this._configWindowHandle = handle;
                }

                // A new window reloads the model from the saved params, so model edits made before
                // the window closed and not saved are lost.
                if (null == this._configWindow)
                {
                    //界面打开时将文件中的参数值更新到界面
                    PluginParams2ParamModel(m_cPluginInfo.PlguinConfig.PluginParams, ref _bussinessParam);
                    this._configWindow = new ConfigWindow(this, handle, showResult);
                }

                // Passes on any callback set by an earlier SetActivedCallback, so a rebuilt window
                // gets it too.
                this._configWindow.SetActivedCallback(this._configActivedCallback);
                this._configWindow.Show();
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").ErrorFormat("[err={0}] set config window handle error.", ex.Message);
            }

            return result;
        }

        /// <summary>
        /// 设置插件的参数
        /// </summary>
        /// <param name="strConfig">配置参数，XmlString字符串</param>
        /// <returns>0=成功，非0=失败</returns>
        public int SetPluginConfig(string strConfig)
        {
            // strConfig is ignored; the current BussinessParam is applied to the runtime fields
            // instead.
            return this.SetParams();
        }
        /// <summary>
        /// 设置回调函数
        /// </summary>
        /// <param name="callBackFunc"></param>
        /// <returns></returns>
        public int PluginSetComponentMsgCallback(componentMsgCallback callBackFunc)
        {
            m_fComMsgCallback = callBackFunc;
            return 0;
        }
        /// <summary>
        /// GetPluginConfig
        /// </summary>
        /// <returns></returns>
        public string GetPluginConfig()
        {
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

        #region 接口3.3
        public OutputTypeEnum GetOutputType()
        {
            return this._outputType;
        }

        public OutputResponseMsgSync PluginDoOutputSync(string strMsg, bool refreshStatus)
        {
            // UploadState 0 means the send succeeded; any other value marks the message for
            // resending.
            OutputResponseMsgSync result = new OutputResponseMsgSync();
            
            try
            {
                // The message must be a JSON FusionResult; a parse error goes to the catch and
                // gives UploadState -1.
                FusionResult fusionResult = JsonConvert.DeserializeObject<FusionResult>(strMsg);

                string formatStr = FormatOutputStr(fusionResult);
                // Waits DelayTime milliseconds before every send; the async worker also pays this
                // delay for each queued message.
                Thread.Sleep(this._delayTime);
                result.UploadState = this._udpOutput.DoOutput(formatStr);

                string responseMsg = GetErrorMessage(result.UploadState);

                CUpdatePreview updateParam = new CUpdatePreview();
                updateParam.PreviewArray.Add(new CUpdatePreview.CPreviewParam("uploadResponse", responseMsg));
                // Only code 0 counts as OK; any other return sets ReUpload and carries the error
                // text in Msg.
                if (result.UploadState == 0)
                {
                    updateParam.PreviewArray.Add(new CUpdatePreview.CPreviewParam("uploadStatus", "OK"));
                }
                else
                {
                    updateParam.PreviewArray.Add(new CUpdatePreview.CPreviewParam("uploadStatus", "NG"));
                    result.ReUpload = true;
                    result.Msg = responseMsg;
                }

                // The status window is updated only when the caller asks and the window exists.
                if (refreshStatus && null != this._showStatusWindow)
                {
                    this._showStatusWindow.UpdateView(updateParam);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").ErrorFormat("[err={0}] synchronous output error.", ex.Message);
                // On a parse, format or send exception, only UploadState is set; Msg and ReUpload
                // are not filled.
                result.UploadState = -1;
            }

            return result;
        }

        public void PluginDoOutputAsync(string guid, string strMsg, bool refreshStatus)
        {
            try
            {
                // After PluginDeInit, messages are dropped without logging or callback.
                if (this._exit)
                {
                    return;
                }

                bool lockTaken = false;
                try
                {
                    // The lockTaken form makes sure the finally block releases the lock only if it
                    // was really taken.
                    Monitor.Enter(_lockAsync, ref lockTaken);

                    // A guid that is already queued is ignored, so the first message with that
                    // guid is the one sent.
                    if (this._listOutput.Exists((t) =>
                    {
                        return t.Key == guid;
                    }))
                    {

                        SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").InfoFormat("[guid={0}] The guid has existed", guid);
                        return;
                    }

                    // When the list holds 10000 entries, a new message is dropped and only a
                    // warning is logged; the caller gets no failure.
                    if (this._listOutput.Count < _maxCountMsg)
                    {
                        OutputMsgAsyncParams param = new OutputMsgAsyncParams();
                        param.Guid = guid;
                        param.Msg = strMsg;
                        param.RefreshStatus = refreshStatus;
                        this._listOutput.Add(new KeyValuePair<string, OutputMsgAsyncParams>(guid, param));
                    }
                    else
                    {
                        SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").WarnFormat("[guid={0}] Msg is abandaned", guid);
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(_lockAsync);
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").ErrorFormat("[err={0}] asynchronous output error.", ex.Message);
            }
        }

        public void SetOutputAsyncCallback(OutputAsyncCallback callbackFunc)
        {
            this._outputAsyncCallback = callbackFunc;
        }

        public void SetDebugInfoCallback(DebugInfoCallback callback)
        {

        }

        public bool IsConfigsChanged()
        {
            try
            {
                // Reads the saved params into a fresh model, so the check compares the file state
                // with the live model the config window edits.
                ParamModel savedParamModel = new ParamModel();
                this.PluginParams2ParamModel(this.m_cPluginInfo.PlguinConfig.PluginParams, ref savedParamModel);

                // A null string field makes Equals throw; the catch logs it and the method returns
                // false.
                return IsConfigsChanged(savedParamModel, this._bussinessParam);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").Error(ex);
            }

            return false;
        }

        public bool SaveConfigs()
        {
            try
            {
                // Applies the model to the sender and the format fields before saving, so new
                // settings take effect at once.
                this.SetParams();

                // Rebuilds the saved param list from the model, then writes it to the XML file.
                this.ParamModel2PluginParams(this.BussinessParam, ref this.m_cPluginInfo.PlguinConfig.PluginParams);
                if (null != this.m_cPluginConfig)
                {
                    this.m_cPluginConfig.LoadParamsByPluginInfo(this.m_cPluginInfo);
                    this.m_cPluginConfig.DoSaveTofile(this.m_strConfigXml);
                }

                return true;
            }
            catch (Exception ex)
            {

                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").ErrorFormat("[err={0}] save configs error.", ex.Message);
            }

            return false;
        }

        public void SetActivedCallback(WindowActivedCallback func)
        {
            try
            {
                this._configActivedCallback = func;
                // Stored even when no window exists, so SetConfigHandle can pass it to a window
                // created later.
                if (null != this._configWindow)
                {
                    this._configWindow.SetActivedCallback(func);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").Error(ex);
            }
        }

        public bool HandleComponentMsg(int nMsgType, string strMsg)
        {
            //业务暂不用管
            return true;
        }
        #endregion

        #region 私有函数
        private void PluginParams2ParamModel(List<PluginParam> srcListPlugin, ref ParamModel dstParamModel)
        {
            try
            {
                if (null == srcListPlugin)
                {
                    return;
                }

                // Keys with no matching property are skipped; the first property with the same
                // name gets the value.
                foreach (PluginParam param in srcListPlugin)
                {
                    foreach (System.Reflection.PropertyInfo info in dstParamModel.GetType().GetProperties())
                    {
                        // Names match case-sensitively with string.Equals.
                        if (param.ParamKey.Equals(info.Name))
                        {
                            if (info.PropertyType == typeof(string))
                            {
                                info.SetValue(dstParamModel, param.ParamValue);
                                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").DebugFormat("[{0}={1}] Set string", info.Name, param.ParamValue);
                            }
                            else if (info.PropertyType == typeof(int) || info.GetType() == typeof(long))
                            {
                                // int properties are parsed with Int32.Parse; text such as "abc"
                                // throws FormatException, which is logged and rethrown.
                                info.SetValue(dstParamModel, Int32.Parse(param.ParamValue));
                                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").DebugFormat("[{0}={1}] Set int", info.Name, param.ParamValue);
                            }
                            else
                            {
                                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").ErrorFormat("[name={0},pType={1}] no match.", info.Name, info.PropertyType);
                            }
                            // Stops looking at properties after the first name match, whatever the
                            // type branch did.
                            break;
                        }
                    }
                }
            }catch(Exception err)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").Error(err);
                // Rethrown so callers such as AutoloadConfig and IsConfigsChanged see the failure.
                throw;
            }
        }

        private void ParamModel2PluginParams(ParamModel srcParamModel, ref List<PluginParam> dstListPlugin)
        {
            // Clears the target list first, so the result holds exactly one entry for each public
            // ParamModel property.
            dstListPlugin.Clear();

            foreach (System.Reflection.PropertyInfo info in srcParamModel.GetType().GetProperties())
            {
                PluginParam param = new PluginParam();
                param.ParamKey = info.Name;
                // Every value is saved as its ToString text, e.g. Port 8080 becomes "8080";
                // PluginParams2ParamModel parses it back.
                param.ParamValue = info.GetValue(srcParamModel).ToString();
                dstListPlugin.Add(param);
            }
        }
        private void InitConfig()
        {
            try
            {
                XmlConfigurator.Configure(new FileInfo(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\log4net.config"));

                m_cPluginInfo.PluginEnable = true;
                // When the config file was missing, the model's defaults are written to it, so the
                // file lists every parameter.
                if (ConfigFileStatus.NOT_FIND == this.AutoloadConfig())
                {
                    // Fills the param list by reflection before LoadParamsByPluginInfo copies it
                    // into the config object for saving.
                    this.ParamModel2PluginParams(BussinessParam, ref m_cPluginInfo.PlguinConfig.PluginParams);
                    this.m_cPluginConfig.LoadParamsByPluginInfo(m_cPluginInfo);
                    this.m_cPluginConfig.DoSaveTofile(this.m_strConfigXml);
                }

                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").Info("PluginInit Success");
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").ErrorFormat("[err={0}] init config error.", ex.Message);
            }
        }

        private int SetParams()
        {
            try
            {
                // Copies each model value into a runtime field; later edits to BussinessParam have
                // no effect on output until this runs again.
                this._udpOutput.SetDstIpAndPort(this.BussinessParam.IP, this.BussinessParam.Port);
                this._dataTemplate = this.BussinessParam.DataTemplate;
                this._splitType = this.BussinessParam.SplitType;
                this._frontDelimiter = this.BussinessParam.FrontDelimiter;
                this._backDelimiter = this.BussinessParam.BackDelimiter;
                this._middleDelimiter = this.BussinessParam.MiddleDelimiter;
                this._customNoread = this.BussinessParam.CustomNoread;

                this._volumeUint = this.BussinessParam.VolumeUnit;
                this._weightUnit = this.BussinessParam.WeightUnit;
                this._delayTime = this.BussinessParam.DelayTime;

                return 0;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").ErrorFormat("[err={0}] set params error.", ex.Message);
                return -1;
            }
        }
        private bool IsConfigsChanged(ParamModel oldParamModel, ParamModel newParamModel)
        {
            // Compares the eleven fields that SetParams applies; CodeTemplate is not among them,
            // so a change there alone returns false.
            if (!oldParamModel.IP.Equals(newParamModel.IP) ||
                !oldParamModel.Port.Equals(newParamModel.Port) ||
                !oldParamModel.DataTemplate.Equals(newParamModel.DataTemplate) ||
                !oldParamModel.SplitType.Equals(newParamModel.SplitType) ||
                !oldParamModel.FrontDelimiter.Equals(newParamModel.FrontDelimiter) ||
                !oldParamModel.BackDelimiter.Equals(newParamModel.BackDelimiter) ||
                !oldParamModel.MiddleDelimiter.Equals(newParamModel.MiddleDelimiter) ||
                !oldParamModel.CustomNoread.Equals(newParamModel.CustomNoread) ||
                !oldParamModel.VolumeUnit.Equals(newParamModel.VolumeUnit) ||
                !oldParamModel.WeightUnit.Equals(newParamModel.WeightUnit) ||
                !oldParamModel.DelayTime.Equals(newParamModel.DelayTime)
                )
            {
                return true;
            }

            return false;
        }
        private void InitThread()
        {
            try
            {
                // Only the async mode gets a worker thread; in sync mode PluginDoOutputAsync would
                // queue messages with no consumer.
                if (OutputTypeEnum.ASYNC_TYPE == this._outputType)
                {
                    this._asyncOutputThread = new Thread(this.OutputMsgThread);
                    this._asyncOutputThread.Start();
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").ErrorFormat("[err={0}] create async output thread error.", ex.Message);
            }
        }

        private void DeinitThread()
        {
            try
            {
                if (null != this._asyncOutputThread)
                {
                    // Interrupt wakes the worker from its 20 ms sleep, then Abort and Join wait
                    // for it to end.
                    this._asyncOutputThread.Interrupt();
                    this._asyncOutputThread.Abort();
                    this._asyncOutputThread.Join();
                    this._asyncOutputThread = null;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").ErrorFormat("[err={0}] free async output thread error.", ex.Message);
            }
        }
        private void OutputMsgThread(object param)
        {
            try
            {
                // Reads _exit once per pass, so the loop ends within about one sleep after
                // PluginDeInit sets it.
                while (!this._exit)
                {
                    try
                    {
                        OutputMsgAsyncParams param2 = null;
                        bool lockTaken = false;
                        try
                        {
                            Monitor.Enter(_lockAsync, ref lockTaken);

                            // Takes only the oldest entry under the lock; the send happens after
                            // the lock is released, so producers are not blocked during UDP
                            // output.
                            if (this._listOutput.Count > 0)
                            {
                                KeyValuePair<string, OutputMsgAsyncParams> keyvalue = this._listOutput[0];
                                this._listOutput.RemoveAt(0);

                                // An entry with an empty guid is removed but never sent.
                                if (!string.IsNullOrEmpty(keyvalue.Key))
                                {
                                    param2 = keyvalue.Value;
                                }
                            }
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                Monitor.Exit(_lockAsync);
                            }
                        }
                        // Given null when the queue was empty; OutputMsgHandle returns at once in
                        // that case.
                        this.OutputMsgHandle(param2);
                    }
                    catch (Exception ex)
                    {
                        SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").ErrorFormat("[err={0}] take msg from list error", ex.Message);
                    }

                    // One message per pass with a 20 ms pause, so at most about 50 messages per
                    // second leave the queue, fewer when DelayTime is set.
                    Thread.Sleep(20);
                }

                // After the loop, any messages still queued are discarded without callbacks.
                bool lockTaken2 = false;
                try
                {
                    Monitor.Enter(_lockAsync, ref lockTaken2);

                    this._listOutput.Clear();
                }
                finally
                {
                    if (lockTaken2)
                    {
                        Monitor.Exit(_lockAsync);
                    }
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").ErrorFormat("[err={0}] output msg thread error.", ex.Message);
            }
        }

        private void OutputMsgHandle(object obj)
        {
            try
            {
                // Returns at once for null, which is what the worker passes on an empty pass.
                OutputMsgAsyncParams param = obj as OutputMsgAsyncParams;
                if (null == param)
                {
                    return;
                }

                // Uses the same path as the synchronous API, including DelayTime and the status
                // window update.
                OutputResponseMsgSync result = PluginDoOutputSync(param.Msg, param.RefreshStatus);

                // Copies the sync result under the message's guid, so the host can match the reply
                // to its request.
                if (null != this._outputAsyncCallback)
                {
                    OutputResponseMsgAsync asyncResult = new OutputResponseMsgAsync();
                    asyncResult.Guid = param.Guid;
                    asyncResult.Msg = result.Msg;
                    asyncResult.ReUpload = result.ReUpload;
                    asyncResult.UploadState = result.UploadState;

                    this._outputAsyncCallback(asyncResult);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").ErrorFormat("[err={0}] handle output msg error", ex.Message);
            }
        }

        private string FormatOutputStr(FusionResult fusionInfo)
        {
            try
            {
                string code = "";

                // A result with no code info, or one with no codes, is sent as the custom no-read
                // text, wrapped in the front and back delimiters when SplitType is not 0.
                if(null == fusionInfo.CodeInfo)
                {
                    code = this._splitType == 0 ? this._customNoread : this.FormatBinaryWildcard(this._frontDelimiter) + this._customNoread + this.FormatBinaryWildcard(this._backDelimiter);
                }
                else if (fusionInfo.CodeInfo .GetAllCodeList().Count == 0)
                {
                    code = this._splitType == 0 ? this._customNoread : this.FormatBinaryWildcard(this._frontDelimiter) + this._customNoread + this.FormatBinaryWildcard(this._backDelimiter);
                } else
                {
                    // With SplitType 0 the codes are joined by the middle delimiter; otherwise
                    // each code is wrapped in the front and back delimiters with nothing between.
                    code = this._splitType == 0 ? fusionInfo.CodeInfo.GetAllCodeString("", "", this.FormatBinaryWildcard(this._middleDelimiter)) :  fusionInfo.CodeInfo.GetAllCodeString(this.FormatBinaryWildcard(this._frontDelimiter), this.FormatBinaryWildcard(this._backDelimiter), "");
                }
                    
                // Units are converted before the template is filled, so the template gets the
                // converted lengths, volume and weight.
                this.UnitTurn(ref fusionInfo);
                string strInfo = this.FormatDataWildcard(fusionInfo, code, this._dataTemplate);
                // Binary wildcards in the filled template are expanded last, after the delimiters
                // were already expanded one by one above.
                return this.FormatBinaryWildcard(strInfo);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").ErrorFormat("[err={0}] format output msg error.", ex.Message);
                // Nothing is sent: the caller reports the failure.
                throw;
            }
        }

        private string FormatDataWildcard(ProtocolStruct.FusionResult fusionResult, string code, string strInfo)
        {
            try
            {
                // Passes the model's raw MiddleDelimiter and CustomNoread, not the runtime copies
                // set by SetParams.
                return this._dataFormat.FormatData(fusionResult, code, strInfo, this.BussinessParam.MiddleDelimiter, this.BussinessParam.CodeTemplate, this.BussinessParam.CustomNoread);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexUdpPlugin").ErrorFormat("[err={0}] format data wildcard error.", ex.Message);
                // A template error gives an empty string, so an empty payload is sent rather than
                // an exception.
                return "";
            }
        }

        private string FormatBinaryWildcard(string strInfo)
        {
            // Thin wrapper over FusionDataFormat.FormatBinary, used on the delimiters and on the
            // final string.
            return this._dataFormat.FormatBinary(strInfo);
        }

        private void UnitTurn(ref FusionResult fusionInfo)
        {
            //体积单位
            if ((int)VOLUME_UNIT.VOLUME_CM == this._volumeUint)
            {
                // Lengths come in millimetres; dividing by 10 gives centimetres, so 250 becomes
                // 25.
                fusionInfo.VolumeInfo.Length = fusionInfo.VolumeInfo.Length / 10;
                fusionInfo.VolumeInfo.Width = fusionInfo.VolumeInfo.Width / 10;
                fusionInfo.VolumeInfo.Height = fusionInfo.VolumeInfo.Height / 10;

                // Volume is divided by 1000 for cubic centimetres, so 1000000 becomes 1000.
                fusionInfo.VolumeInfo.VolumeValue = fusionInfo.VolumeInfo.VolumeValue / 1000;
            }

            //重量单位 kg->g
            if ((int)WEIGHT_UNIT.WEIGHT_G == this._weightUnit)
            {
                // Weight comes in kilograms and is multiplied by 1000 for grams, so 1.5 becomes
                // 1500.
                fusionInfo.WeightInfo.WeightValue *= 1000;
            }
        }
        #endregion
        /// <summary>
        /// SwitchLanguage
        /// </summary>
        /// <param name="language"></param>
        private void SwitchLanguage(LanguageTypeEnum language)
        {
            SingleInstance<LanguageResources>.GetInstance().MergeResource(language);
            // Resources are merged even when no config window is open.
            if (this._configWindow != null)
            {
                this._configWindow.SwitchLanguage(language);
            }
        }
    }

    /// <summary>
    /// UDP输出错误码
    /// </summary>
    internal enum UDP_OUTPUT_ERROR
    {
        /// <summary>
        /// 0 for success and -1 for a failed send, the same two codes GetErrorMessage names.
        /// </summary>
        UDP_OK = 0,
        UDP_SEND_ERROR = -1
    }

    /// <summary>
    /// 体积单位
    /// </summary>
    internal enum VOLUME_UNIT
    {
        /// <summary>
        /// VolumeUnit 0 keeps millimetres and 1 makes UnitTurn convert to centimetres.
        /// </summary>
        VOLUME_MM = 0,
        VOLUME_CM
    }

    /// <summary>
    /// 重量单位
    /// </summary>
    internal enum WEIGHT_UNIT
    {
        /// <summary>
        /// WeightUnit 0 keeps kilograms and 1 makes UnitTurn convert to grams.
        /// </summary>
        WEIGHT_KG = 0,
        WEIGHT_G
    }
}
