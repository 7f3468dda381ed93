/*
 * Turns each scanned package into output strings and delivers them to every enabled output channel
 * through a bounded queue drained by one background thread. Settings arrive through
 * InitOutputConfig, which rebuilds only the channels whose settings changed. It keeps the applied
 * config as the baseline for the next comparison and as the source of the split signs. DoOutput
 * builds the message on the caller's thread and enqueues it; the worker started in the constructor
 * dequeues it, waits the configured delay, sends it and reports the combined result to the UI and
 * through CMComponentSDKUtils. AutoUploadProcess sends directly and skips the Windows, focus,
 * position and roll weight channels. CloseOutput stops the worker and closes the TCP and WebSocket
 * channels.
 */
using CodeMasterCli.ComponentUtils;
using CodeMasterCli.Model.ComponentMsg;
using CodeMasterCli.Model.Configs;
using CodeMasterCli.Model.JsonDataStruct;
using CodeMasterCli.Model.Output;
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Model.WindowsModule;
using CodeMasterCli.Pages;
using CodeMasterCli.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace CodeMasterCli.Model
{
    public class OutputManger : SingleInstance<OutputManger>
    {
        /// <summary>
        /// Cap on queued messages. Once it is reached, DoOutput drops each new message with a
        /// warning rather than evicting older ones, so the queue keeps the oldest 100000.
        /// </summary>
        private const int _outputMaxCount = 100000;
        private HttpOutput m_cHttpOutput;
        private UdpOutput m_cUdpOutput;
        private WebSocketOutput m_cWebSocketOutput;
        private TcpOutput m_cTcpOutput;
        private PythonOutput m_cPyOutput;
        private SerialOutput m_cSerialOutput;
        private WindowsOutput m_cWindowsOutput;
        private FocusOutput m_cFocusOutput;
        private PositionOutput m_cPositionOutput;
        private TorteRio m_cTorteRio;
        private RollWeightOutput m_cRollWeightOutput;

        /// <summary>
        /// Pause in milliseconds before each queued message is sent, parsed from StrOutputDelay; it
        /// is 0 when that value is empty or not a number.
        /// </summary>
        private int _delayTime;
        private DataFormat m_cDataFormat = new DataFormat();
        /// <summary>
        /// Set by CloseOutput to end the worker loop; the loop reads it once per pass, so a message
        /// already being sent finishes first.
        /// </summary>
        private bool m_bExit = false;
        private Thread m_tOutputMessage;

        /// <summary>
        /// Shared by DoOutput (producer) and the worker thread (consumer); every access in this
        /// class goes through m_oOutputLock.
        /// </summary>
        private Queue<COutputMessage> _outputMsgQueue = new Queue<COutputMessage>();
        private object m_oOutputLock = new object();
        /// <summary>
        /// Last applied config: the baseline InitOutputConfig compares against and the source of
        /// the split signs and template check. It stays null until the first non-null config is
        /// applied, and DoOutput returns early while it is null.
        /// </summary>
        private OutputConfig _outputConfig;

        private RollWeightParas _rollWeightConfig;

        private ComponentGatewayUtils _gatewayUtils = new ComponentGatewayUtils();

        public AutoReuploadProgressChanged AutoReuploadProgressChangedEvent;

        /// <summary>
        /// Localized status texts loaded once in InitStatus; _tmpStatusLower is the lowercase
        /// uploaded text that OutputMsg matches against channel replies.
        /// </summary>
        private string _tmpStatusUploaded = "";
        private string _tmpStatusUploadFailed = "";
        private string _tmpStatusLower = "";

        public OutputManger()
        {
            // Status texts are loaded before the worker starts, so they are ready before any
            // message is processed; the thread is a background thread and does not keep the
            // process alive at exit.
            InitStatus();
            m_tOutputMessage = new Thread(new ThreadStart(DoProcessOutputMsg));
            m_tOutputMessage.IsBackground = true;
            m_tOutputMessage.Start();
        }

        public void InitOutputConfig(OutputConfig outputConfig)
        {
            if (outputConfig == null)
            {
                SingleInstance<Logger>.GetInstance().log.Warn("output config is null.");
                return;
            }
            // UpdateConfig must run before _outputConfig is replaced, because it compares the old
            // values with the new ones. On the first call the old value is null, so every enabled
            // channel is created. A null argument keeps the current channels and config unchanged.
            UpdateConfig(_outputConfig, outputConfig);
            _outputConfig = outputConfig.Copy();
        }

        public void InitRollWeightConfig(RollWeightParas rollWeightConfig)
        {
            try
            {
                // Any existing roll weight channel has its port closed first, so an enabling call
                // always rebuilds the channel even when its settings are unchanged, and a
                // disabling call just releases it. A null argument is stored, then throws on
                // IsEnable and is logged, so the old channel object stays in place.
                _rollWeightConfig = rollWeightConfig;
                if (_rollWeightConfig.IsEnable)
                {
                    if (m_cRollWeightOutput != null)
                    {
                        m_cRollWeightOutput.CloseSerialPort();
                        m_cRollWeightOutput = null;
                    }

                    m_cRollWeightOutput = new RollWeightOutput(_rollWeightConfig);
                }
                else
                {
                    if (m_cRollWeightOutput != null)
                    {
                        m_cRollWeightOutput.CloseSerialPort();
                        m_cRollWeightOutput = null;
                    }
                }
            }
            catch (Exception err)
            {
                SingleInstance<Logger>.GetInstance().log.Error(err);
            }
        }

        public void RefreshWeight()
        {
            try
            {
                // Does nothing when there is no roll weight channel; failures are logged, not
                // thrown.
                if (m_cRollWeightOutput != null)
                {
                    m_cRollWeightOutput.RefreshWeight();
                }
            }
            catch (Exception err)
            {
                SingleInstance<Logger>.GetInstance().log.Error(err);
            }
        }

        public void CloseOutput()
        {
            try
            {
                // The flag is set first, so the worker stops at its next loop check while the
                // channels are being closed. Only TCP and WebSocket are closed here.
                m_bExit = true;
                SingleInstance<Logger>.GetInstance().log.Debug("Deinit TCP.");
                if (m_cTcpOutput != null)
                {
                    m_cTcpOutput.CloseAll();
                }

                SingleInstance<Logger>.GetInstance().log.Debug("Deinit WebSocket.");
                if (m_cWebSocketOutput != null)
                {
                    m_cWebSocketOutput.CloseWebSocket();
                }

                SingleInstance<Logger>.GetInstance().log.Debug("Deinit Output.");
                if (m_tOutputMessage != null)
                {
                    // Waits at most 15 ms, then interrupts. A ThreadInterruptedException raised in
                    // the worker's Sleep is caught and logged by its own loop, and the next
                    // m_bExit check ends the loop.
                    m_tOutputMessage.Join(15);
                    m_tOutputMessage.Interrupt();
                }
            }
            catch (Exception err)
            {
                SingleInstance<Logger>.GetInstance().log.Error(err);
            }
        }

        public void TransformOutputResult(Pages.MainPage.OnePackageInfo pageInfo, ref string strJsonData, ref string strOutput, 
            ref string strSplitJsonData, ref string strSplitOutput)
        {
            try
            {
                // This first variant strips the {Enter}, {Tab}, {Shift}, {Space} and {Alt} tokens
                // from the three sign settings; the second variant below keeps the raw settings.
                // Only "\r\n" breaks are replaced, so a lone "\n" stays inside a code. Example:
                // CodeInfo "A\r\nB", before "[", after "]", split "{Tab};" gives "[A];[B]" here
                // and "[A]{Tab};[B]" below. A null CodeInfo becomes "[NoRead]".
                String strEnter = GetSplitSignNoKey(_outputConfig.StrSplitSign);
                String strBefore = GetSplitSignNoKey(_outputConfig.StrBeforeSplitSign);
                String strAfter = GetSplitSignNoKey(_outputConfig.StrAfterSplitSign);
                string strSplitCode = pageInfo.CodeInfo == null ? "NoRead" :
                    pageInfo.CodeInfo.Replace("\r\n", string.Format("{0}{1}{2}", strAfter, strEnter, strBefore));
                strSplitCode = string.Format("{0}{1}{2}", strBefore, strSplitCode, strAfter);

                string strAfterBeforeCode = pageInfo.CodeInfo == null ? "NoRead" :
                    pageInfo.CodeInfo.Replace("\r\n", string.Format("{0}{1}{2}", _outputConfig.StrAfterSplitSign,
                    _outputConfig.StrSplitSign, _outputConfig.StrBeforeSplitSign));
                strAfterBeforeCode = string.Format("{0}{1}{2}", _outputConfig.StrBeforeSplitSign, strAfterBeforeCode, _outputConfig.StrAfterSplitSign);

                // Each JSON string is passed through the data template to produce its formatted
                // text. If any step throws, the error is logged and the outputs not yet assigned
                // keep the caller's values, which are empty strings when called from DoOutput.
                strJsonData = GetOutputResult(pageInfo, strSplitCode);
                strOutput = FormatOutputData(strJsonData);
                strSplitJsonData = GetOutputResult(pageInfo, strAfterBeforeCode);
                strSplitOutput = FormatOutputData(strSplitJsonData);
            }
            catch (Exception err)
            {
                SingleInstance<Logger>.GetInstance().log.Error(err);
            }
        }

        public void DoOutput(Pages.MainPage.OnePackageInfo onePackageInfo)
        {
            try
            {
                // An empty template stops everything, even when roll weight is enabled. Past that
                // check, the message is queued if any output channel is enabled or, failing that,
                // if the roll weight channel is enabled.
                if (_outputConfig == null || string.IsNullOrEmpty(_outputConfig.StrTemplate))
                {
                    SingleInstance<Logger>.GetInstance().log.Debug("Output template is null.");
                    return;
                }
                if(_outputConfig == null || !_outputConfig.IsAnyOutputEnabled())
                {
                    if(_rollWeightConfig == null || !_rollWeightConfig.IsEnable)
                    {
                        SingleInstance<Logger>.GetInstance().log.Debug("Output is closed.");
                        return;
                    }
                }

                string strJsonData = "";
                string strData = "";
                string strSplitOutput = "";
                string strSplitJsonData = "";
                // The argument order matches TransformOutputResult's parameters (JSON, text, split
                // JSON, split text), and the COutputMessage constructor below takes text before
                // JSON. Swapping them would send the wrong variant to each channel.
                TransformOutputResult(onePackageInfo, ref strJsonData, ref strData, ref strSplitJsonData, ref strSplitOutput);

                COutputMessage tMessage = new COutputMessage(onePackageInfo, 
                    strData, strJsonData, strSplitOutput, strSplitJsonData);
                // The warning is written after the lock is released, so the worker is not held up
                // by logging.
                bool flagAbandon = false;
                lock (m_oOutputLock)
                {
                    if (_outputMsgQueue.Count < _outputMaxCount)
                    {
                        _outputMsgQueue.Enqueue(tMessage);
                    }
                    else
                    {
                        flagAbandon = true;
                    }
                }

                if (flagAbandon)
                {
                    SingleInstance<Logger>.GetInstance().log.WarnFormat("Abandon output message:{0}", onePackageInfo.CodeInfo);
                }
            }
            catch (Exception err)
            {
                SingleInstance<Logger>.GetInstance().log.Error(err);
            }
        }

        public void AutoUploadProcess(FusionResult result, COutputMessage tMessage)
        {
            try
            {
                // Runs on the caller's thread, bypassing the queue and the delay. The fusion
                // result goes to the gateway first. With flagReupload true, only the HTTP, UDP,
                // TCP, WebSocket, Python, serial and TorteRio channels send again, and the UI
                // status is refreshed as for a normal send.
                _gatewayUtils.OutputFusionResult(result);
                OutputMsg(tMessage, true);
            }
            catch (Exception err)
            {
                SingleInstance<Logger>.GetInstance().log.Error(err);
            }
        }

        private void InitStatus()
        {
            try
            {
                // Failures are logged and leave the texts empty. _tmpStatusLower is set only when
                // the uploaded text is not empty.
                _tmpStatusUploaded = (String)SingleInstance<LanguageResources>.GetInstance().GetResource("historyPageUpload");
                _tmpStatusUploadFailed = (String)SingleInstance<LanguageResources>.GetInstance().GetResource("historyPageUnuploadFailed");

                if (!string.IsNullOrEmpty(_tmpStatusUploaded))
                {
                    _tmpStatusLower = _tmpStatusUploaded.ToLower();
                }
            }
            catch(Exception err)
            {
                SingleInstance<Logger>.GetInstance().log.Error(err);
            }
        }

        private void DoProcessOutputMsg()
        {
            while (!m_bExit)
            {
                try
                {
                    COutputMessage tMessage = null;
                    // Takes one message per pass under the lock and sends it outside the lock, so
                    // DoOutput can keep enqueueing during slow sends.
                    lock (m_oOutputLock)
                    {
                        if (_outputMsgQueue.Count > 0)
                        {
                            tMessage = _outputMsgQueue.Dequeue();
                        }
                    }

                    if (tMessage != null)
                    {
                        // When no output channel and no roll weight channel is enabled at dequeue
                        // time, the message is discarded, not retried.
                        if (_outputConfig == null || !_outputConfig.IsAnyOutputEnabled())
                        {
                            if (_rollWeightConfig == null || !_rollWeightConfig.IsEnable)
                            {
                                continue;
                            }
                        }
                        // The delay applies to every message, not once per batch: with 100 ms and
                        // 50 queued messages, the last one waits at least 5 s.
                        if (_delayTime > 0)
                        {
                            Thread.Sleep(_delayTime);
                        }
                        OutputMsg(tMessage, false);
                    }
                    else
                    {
                        // An empty queue is polled every 10 ms.
                        Thread.Sleep(10);
                    }
                }
                catch(Exception err)
                {
                    SingleInstance<Logger>.GetInstance().log.Error(err);
                }
            }
        }

        private void OutputMsg(COutputMessage tMessage, bool flagReupload)
        {
            try
            {
                string ret = this.DoOutputMsg(tMessage, flagReupload);
                // An empty result means no channel added text, for example when only roll weight
                // is active. No UI status or server message is sent in that case.
                if (string.IsNullOrEmpty(ret))
                {
                    return;
                }
                SingleInstance<Logger>.GetInstance().log.DebugFormat("[ret={0}]", ret);

                //Send Upload status change to Ui.
                UploadStatusMsg msg = new UploadStatusMsg();

                msg.FusionResultIndex = tMessage.m_cOnePackageInfo.Guid;
                msg.UploadDescription = ret;
                msg.UploadStatus = 1;
                // Matching is case-insensitive over the whole combined reply. Status 2 with the
                // uploaded text is chosen if any part contains "ok" or the localized uploaded
                // word; otherwise status 1 with the failed text is used. "HTTP:fail;TCP:OK;"
                // therefore counts as uploaded.
                ret = ret.ToLower();
                string statusTemp = _tmpStatusUploadFailed;
                if (ret.Contains("ok") || ret.Contains(_tmpStatusLower))
                {
                    msg.UploadStatus = 2;
                    statusTemp = _tmpStatusUploaded;
                }

                SingleInstance<WindowsManger>.GetInstance().RefreshUploadStatus(tMessage.m_cOnePackageInfo.Guid, statusTemp);

                string strJson = JsonConvert.SerializeObject(msg);
                // The length passed is strJson's character count. A non-zero return is only logged
                // at debug level, and the UI status has already been refreshed by then.
                int retValue = CMComponentSDKUtils.CMPostMessageToServer(
                        5011, strJson, strJson.Length);
                if (retValue != 0)
                {
                    SingleInstance<Logger>.GetInstance().log.DebugFormat("[ret={0}] {1}", retValue, strJson);
                }
            }
            catch (Exception err)
            {
                SingleInstance<Logger>.GetInstance().log.Error(err);
            }
        }
		
		/// <summary>
		/// Calls each existing channel in a fixed order and joins their replies as "NAME:reply;".
		/// Each channel reads the variant it expects: Windows, roll weight and TorteRio take the
		/// JSON, focus takes the split formatted text, position takes the split JSON, and the rest
		/// take the formatted text. A channel that throws skips the remaining ones; OutputMsg
		/// catches and logs it.
		/// </summary>
		private string DoOutputMsg(COutputMessage tMessage, bool flagReupload)
        {
            if (tMessage == null)
            {
                return "";
            }
            string strRes = "";
            // Reuploads skip these local channels. Roll weight output adds nothing to strRes.
            if(!flagReupload)
            {
                if (m_cWindowsOutput != null)
                {
                    strRes += string.Format("WINDOWS:{0};", m_cWindowsOutput.DoOutput(tMessage.m_strJsonData));
                }
                if (m_cFocusOutput != null)
                {
                    strRes += string.Format("FOCUS:{0};", m_cFocusOutput.DoOutput(tMessage.strSplitOutput));
                }
                if (m_cPositionOutput != null)
                {
                    strRes += string.Format("POSITION:{0};", m_cPositionOutput.DoOutput(tMessage.strSplitJsonData));
                }
                if (m_cRollWeightOutput != null)
                {
                    m_cRollWeightOutput.DoOutput(tMessage.m_strJsonData);
                }
            }
            if (m_cHttpOutput != null)
            {
                strRes += string.Format("HTTP:{0};", m_cHttpOutput.DoOutput(tMessage.m_strData));
            }
            if (m_cUdpOutput != null)
            {
                strRes += string.Format("UDP:{0};", m_cUdpOutput.DoOutput(tMessage.m_strData));
            }
            if (m_cTcpOutput != null)
            {
                strRes += string.Format("TCP:{0};", m_cTcpOutput.DoOutput(tMessage.m_strData));
            }
            if (m_cWebSocketOutput != null)
            {
                strRes += string.Format("WEBSOCKET:{0};", m_cWebSocketOutput.DoOutput(tMessage.m_strData));
            }
            if (m_cPyOutput != null)
            {
                strRes += string.Format("PYTHON:{0};", m_cPyOutput.DoOutput(tMessage.m_strData));
            }
            if (m_cSerialOutput != null)
            {
                strRes += string.Format("SERIAL:{0};", m_cSerialOutput.DoOutput(tMessage.m_strData));
            }
            if (m_cTorteRio != null)
            {
                strRes += string.Format("STODLL:{0};", m_cTorteRio.DRARELORDllBarcodeOutput(tMessage.m_strJsonData));
            }
            return strRes;
        }

        /// <summary>
        /// Builds a flat JSON object from the code, the package sizes and the current local time
        /// split into parts. DateTime.Now is read on each call, so the two JSON strings from one
        /// TransformOutputResult can carry different times if the clock ticks between the calls.
        /// Default escaping leaves non-ASCII characters unescaped.
        /// </summary>
        private string GetOutputResult(Pages.MainPage.OnePackageInfo pageInfo, string code)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic["code"] = code;
            dic["weight"] = pageInfo.WeightInfo;
            dic["volume"] = pageInfo.VolumeInfo;
            dic["length"] = pageInfo.LengthInfo;
            dic["width"] = pageInfo.WidthInfo;
            dic["height"] = pageInfo.HeightInfo;

            DateTime curTime = DateTime.Now;
            dic["date"] = CommonFunctionUtils.FormatDateTime(curTime, "-");
            dic["year"] = curTime.Year.ToString();
            dic["month"] = curTime.Month.ToString();
            dic["day"] = curTime.Day.ToString();
            dic["hour"] = curTime.Hour.ToString();
            dic["minute"] = curTime.Minute.ToString();
            dic["second"] = curTime.Second.ToString();
            dic["millisecond"] = curTime.Millisecond.ToString();

            return JsonConvert.SerializeObject(dic, 
                new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.Default });
        }

        private string GetSplitSignNoKey(string splitSign)
        {
            // Example: "{Enter}," becomes ",", and "{Tab}{Space}" becomes empty. A null sign
            // throws here, and the caller catches it.
            string strSpitSign = splitSign.Replace("{Enter}", string.Empty);
            strSpitSign = strSpitSign.Replace("{Tab}", string.Empty);
            strSpitSign = strSpitSign.Replace("{Shift}", string.Empty);
            strSpitSign = strSpitSign.Replace("{Space}", string.Empty);
            strSpitSign = strSpitSign.Replace("{Alt}", string.Empty);

            return strSpitSign;
        }

        private string FormatOutputData(string strData)
        {
            return m_cDataFormat.GetDataResult(strData);
        }

        private int ConvertToInt(string str)
        {
            // Empty input returns 0 silently; non-numeric input also returns 0, since TryParse
            // sets it, and logs a warning. A bad port, timeout or rate therefore becomes 0 instead
            // of an error.
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }
            int val = 0;
            if (!int.TryParse(str, out val))
            {
                SingleInstance<Logger>.GetInstance().log.WarnFormat("[str={0}] Convert to int error", str);
            }
            return val;
        }

        private void UpdateConfig(OutputConfig configOriginal, OutputConfig configNew)
        {
            try
            {
                // Each Init method below has its own try/catch, so one channel failing does not
                // stop the later ones. configOriginal is null on the first call, and each Init
                // then skips its unchanged check.
                SingleInstance<Logger>.GetInstance().log.DebugFormat("Environment:{0}", System.Environment.CurrentDirectory);
                // If StrOutputDelay is null, ToString throws and the outer catch skips every
                // channel setup below.
                _delayTime = ConvertToInt(configNew.StrOutputDelay.ToString());

                InitHttp(configOriginal, configNew);

                InitWebSocket(configOriginal, configNew);

                InitTcp(configOriginal, configNew);

                InitUdp(configOriginal, configNew);

                InitPython(configOriginal, configNew);

                InitSerial(configOriginal, configNew);

                InitWindow(configOriginal, configNew);

                InitFocus(configOriginal, configNew);

                InitPosition(configOriginal, configNew);

                InitMINOVIO(configOriginal, configNew);

                InitDataFormat(configNew);
            }
            catch (Exception err)
            {
                SingleInstance<Logger>.GetInstance().log.Error(err);
            }
        }

        private void InitHttp(OutputConfig configOriginal, OutputConfig configNew)
        {
            try
            {
                // Keeps the current instance only when it exists, a previous config exists, and
                // the enable flag, method, URL and timeout are all unchanged. Any difference tears
                // the instance down and builds a new one. GET maps to output type 2 and anything
                // else to 1.
                if (m_cHttpOutput != null && configOriginal != null)
                {
                    if (configOriginal.HttpEnable.Equals(configNew.HttpEnable))
                    {
                        if (configOriginal.IsHttpGet.Equals(configNew.IsHttpGet)
                        &&  configOriginal.StrHttpUrl.Equals(configNew.StrHttpUrl)
                        &&  configOriginal.StrHttpTimeout.Equals(configNew.StrHttpTimeout))
                        {
                            return;
                            
                        }
                    }
                }

                if (m_cHttpOutput != null)
                {
                    m_cHttpOutput.DeInit();
                    m_cHttpOutput = null;
                }

                if (configNew.HttpEnable)
                {
                    m_cHttpOutput = new HttpOutput();
                    if (configNew.IsHttpGet)
                    {
                        m_cHttpOutput.SetOutputType(2);
                    }
                    else
                    {
                        m_cHttpOutput.SetOutputType(1);
                    }
                    m_cHttpOutput.SetHttpOutputUrl(configNew.StrHttpUrl);
                    m_cHttpOutput.SetOutputTimeout(ConvertToInt(configNew.StrHttpTimeout.ToString()));
                }
            }
            catch (Exception err)
            {
                SingleInstance<Logger>.GetInstance().log.Error(err);
            }
        }

        private void InitWebSocket(OutputConfig configOriginal, OutputConfig configNew)
        {
            try
            {
                // Reconnects whenever the enable flag or URL changes; otherwise the open
                // connection is kept.
                if (m_cWebSocketOutput != null && configOriginal != null && configOriginal.WebSocketEnable == configNew.WebSocketEnable
                    && configOriginal.StrWebSocketUrl.Equals(configNew.StrWebSocketUrl))
                {
                    return;
                }

                if (m_cWebSocketOutput != null)
                {
                    m_cWebSocketOutput.CloseWebSocket();
                    m_cWebSocketOutput = null;
                }
                if (configNew.WebSocketEnable)
                {
                    m_cWebSocketOutput = new WebSocketOutput();
                    m_cWebSocketOutput.ConnectWebSocketUrl(configNew.StrWebSocketUrl);
                }
            }
            catch (Exception err)
            {
                SingleInstance<Logger>.GetInstance().log.Error(err);
            }
        }

        private void InitTcp(OutputConfig configOriginal, OutputConfig configNew)
        {
            try
            {
                if (m_cTcpOutput != null && configOriginal != null)
                {
                    if (configOriginal.TcpEnable.Equals(configNew.TcpEnable))
                    {
                        // Server mode maps to connect type 1 and client mode to 0; any change to
                        // mode, IP or port closes all connections and builds a new channel.
                        if (configOriginal.IsTcpServer.Equals(configNew.IsTcpServer)
                        && configOriginal.StrTcpIp.Equals(configNew.StrTcpIp)
                        && configOriginal.StrTcpPort.Equals(configNew.StrTcpPort))
                        {
                            return;
                        }
                    }
                }
                if (m_cTcpOutput != null)
                {
                    m_cTcpOutput.CloseAll();
                    m_cTcpOutput = null;
                }
                if (configNew.TcpEnable)
                {
                    int tcpConnectType = configNew.IsTcpServer ? 1 : 0;
                    m_cTcpOutput = new TcpOutput(tcpConnectType, configNew.StrTcpIp, 
                        ConvertToInt(configNew.StrTcpPort.ToString()));
                }
            }
            catch (Exception err)
            {
                SingleInstance<Logger>.GetInstance().log.Error(err);
            }
        }

        private void InitUdp(OutputConfig configOriginal, OutputConfig configNew)
        {
            try
            {
                if (m_cUdpOutput != null && configOriginal != null)
                {
                    if (configOriginal.UdpEnable.Equals(configNew.UdpEnable)
                        && configOriginal.StrUdpIp.Equals(configNew.StrUdpIp)
                        && configOriginal.StrUdpPort.Equals(configNew.StrUdpPort))
                    {
                        return;
                    }
                }
                if (m_cUdpOutput != null)
                {
                    m_cUdpOutput.DeInit();
                    m_cUdpOutput = null;
                }
                int udpPort = 0;
                if (configNew.UdpEnable)
                {
                    // Unlike TCP, an unparsable port leaves UDP disabled instead of using port 0.
                    if (int.TryParse(configNew.StrUdpPort.ToString(), out udpPort))
                    {
                        m_cUdpOutput = new UdpOutput();
                        m_cUdpOutput.SetDstIpAndPort(configNew.StrUdpIp, udpPort);
                    }
                }
            }
            catch (Exception err)
            {
                SingleInstance<Logger>.GetInstance().log.Error(err);
            }
        }

        private void InitPython(OutputConfig configOriginal, OutputConfig configNew)
        {
            try
            {
                // This channel has no teardown call: a change creates a new PythonOutput or clears
                // the reference directly.
                if (m_cPyOutput != null && configOriginal != null)
                {
                    if (configOriginal.ScriptEnable.Equals(configNew.ScriptEnable)
                        && configOriginal.StrScriptPath.Equals(configNew.StrScriptPath))
                    {
                        return;
                    }
                }
                if (configNew.ScriptEnable)
                {
                    m_cPyOutput = new PythonOutput();
                    m_cPyOutput.SetFilePath(configNew.StrScriptPath);
                }
                else
                {
                    m_cPyOutput = null;
                }
            }
            catch (Exception err)
            {
                SingleInstance<Logger>.GetInstance().log.Error(err);
            }
        }

        private void InitSerial(OutputConfig configOriginal, OutputConfig configNew)
        {
            try
            {
                if (m_cSerialOutput != null && configOriginal != null)
                {
                    if (configOriginal.SerialEnable.Equals(configNew.SerialEnable)
                        && configOriginal.StrSerialPort.Equals(configNew.StrSerialPort)
                        && configOriginal.StrSerialRate.Equals(configNew.StrSerialRate))
                    {
                        return;
                    }
                }
                if (m_cSerialOutput != null)
                {
                    m_cSerialOutput.CloseSerialPort();
                    m_cSerialOutput = null;
                }
                if (configNew.SerialEnable)
                {
                    m_cSerialOutput = new SerialOutput();
                    // The baud rate goes through ConvertToInt, so an invalid value is passed as 0.
                    m_cSerialOutput.OpenSerialPort(configNew.StrSerialPort,
                        ConvertToInt(configNew.StrSerialRate));
                }
            }
            catch (Exception err)
            {
                SingleInstance<Logger>.GetInstance().log.Error(err);
            }
        }

        private void InitWindow(OutputConfig configOriginal, OutputConfig configNew)
        {
            try
            {
                if (m_cWindowsOutput != null && configOriginal != null)
                {
                    // Any change to the flag or path deinitializes the old channel before a new
                    // one is initialized with the new path.
                    if (configOriginal.WindowsEnable.Equals(configNew.WindowsEnable)
                        && configOriginal.StrWindowsPath.Equals(configNew.StrWindowsPath))
                    {
                        return;
                    }
                }
                if (m_cWindowsOutput != null)
                {
                    m_cWindowsOutput.DeInitWindows();
                    m_cWindowsOutput = null;
                }
                if (configNew.WindowsEnable)
                {
                    m_cWindowsOutput = new WindowsOutput();
                    m_cWindowsOutput.InitWindows(configNew.StrWindowsPath);
                }
            }
            catch (Exception err)
            {
                SingleInstance<Logger>.GetInstance().log.Error(err);
            }
        }

        private void InitFocus(OutputConfig configOriginal, OutputConfig configNew)
        {
            try
            {
                // Unlike most channels, the instance is reused when only the interval changes. A
                // new one is created only when none exists or focus was previously disabled, and
                // the interval is applied again whenever focus stays enabled.
                if (m_cFocusOutput != null && configOriginal != null)
                {
                    if (configOriginal.FocusEnable.Equals(configNew.FocusEnable)
                        && configOriginal.FocusTimeSpan.Equals(configNew.FocusTimeSpan))
                    {
                        return;
                    }
                }
                
                if(configNew.FocusEnable)
                {
                    if (m_cFocusOutput == null || (configOriginal != null && !configOriginal.FocusEnable))
                    {
                        m_cFocusOutput = new FocusOutput();
                        m_cFocusOutput.InitFocus();
                    }
                    m_cFocusOutput.SetTimeInterval((int)configNew.FocusTimeSpan);
                }
                else
                {
                    if (m_cFocusOutput != null)
                    {
                        m_cFocusOutput.DeInitFocus();
                        m_cFocusOutput = null;
                    }
                }
                
            }
            catch (Exception err)
            {
                SingleInstance<Logger>.GetInstance().log.Error(err);
            }
        }

        private void InitPosition(OutputConfig configOriginal, OutputConfig configNew)
        {
            try
            {
                // Uses the same reuse rule as InitFocus, applied to the position channel.
                if (m_cPositionOutput != null && configOriginal != null)
                {
                    if (configOriginal.PositionEnable.Equals(configNew.PositionEnable)
                        && configOriginal.PositionTimeSpan.Equals(configNew.PositionTimeSpan))
                    {
                        return;
                    }
                }

                if (configNew.PositionEnable)
                {
                    if (m_cPositionOutput == null || (configOriginal != null && !configOriginal.PositionEnable))
                    {
                        m_cPositionOutput = new PositionOutput();
                        m_cPositionOutput.InitFocus();
                    }
                    m_cPositionOutput.SetTimeInterval((int)configNew.PositionTimeSpan);
                }
                else
                {
                    if (m_cPositionOutput != null)
                    {
                        m_cPositionOutput.DeInitFocus();
                        m_cPositionOutput = null;
                    }
                }

            }
            catch (Exception err)
            {
                SingleInstance<Logger>.GetInstance().log.Error(err);
            }
        }

        private void InitMINOVIO(OutputConfig configOriginal, OutputConfig configNew)
        {
            try
            {
                // Only the enable flag is compared. A new TorteRio is created whenever the flag is
                // set and the early return did not apply, for example when no instance exists yet
                // or no previous config was given.
                if (m_cTorteRio != null && configOriginal != null)
                {
                    if(configOriginal.DrarelorDllEnable.Equals(configNew.DrarelorDllEnable))
                    {
                        return;
                    }
                }

                if (configNew.DrarelorDllEnable)
                {
                    m_cTorteRio = new TorteRio();
                }
                else
                {
                    if(m_cTorteRio != null)
                    {
                        m_cTorteRio.DeInit();
                        m_cTorteRio = null;
                    }
                }
            }
            catch(Exception err)
            {
                SingleInstance<Logger>.GetInstance().log.Error(err);
            }
        }

        private void InitDataFormat(OutputConfig configNew)
        {
            try
            {
                // A null template leaves the previous template in place.
                if (configNew.StrTemplate != null)
                {
                    SingleInstance<Logger>.GetInstance().log.DebugFormat("[template={0}]", configNew.StrTemplate);
                    m_cDataFormat.SetDataTemplate(configNew.StrTemplate);
                }
                else
                {
                    SingleInstance<Logger>.GetInstance().log.WarnFormat("Data Format Template is null");
                }

                if (configNew.DicWildcard.Count != 0)
                {
                    string dataKeys = JsonConvert.SerializeObject(configNew.DicWildcard, new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii });
                    m_cDataFormat.SetDataKeys(dataKeys);
                }
                else
                {
                    SingleInstance<Logger>.GetInstance().log.WarnFormat("Data Format Keys is null");
                }
            }
            catch (Exception err)
            {
                SingleInstance<Logger>.GetInstance().log.Error(err);
            }
        }
    }
}
