/*
 * Stores the settings for a set of output channels and writes them to an XML file: the data
 * template and its separators, a wildcard table, and, for each channel, an enable flag plus its
 * own parameters. Init records the file path, deletes any existing file at that path, and refills
 * the wildcard table with its nineteen defaults. It reads no values from the file, so every field
 * keeps its initial or previously set value. Save then builds a new XML tree from the backing
 * fields and writes it to that path, so Init or Copy must have set the path first. Copy and
 * IsEqual read and write the same backing fields directly, without going through the properties.
 */
using CodeMasterCli.Utils;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text;
using Microsoft.Win32;

namespace CodeMasterCli.Model.Configs
{
    /// <summary>
    /// Each property setter stores the value and then calls RaisePropertyChanged, inherited from
    /// ModelBase. Copy, IsEqual and Save work on the backing fields directly, so they raise no
    /// notifications.
    /// </summary>
    public class OutputConfig : ModelBase
    {
        #region Property
        /// <summary>
        /// The template text is stored and saved as it is. No {…} token in it is replaced anywhere
        /// in this class.
        /// </summary>
        public string StrTemplate
        {
            get
            {
                return m_strTemplate;
            }
            set
            {
                m_strTemplate = value;
                // The string literal must match the property name exactly. Every setter in this
                // class repeats this pattern, so renaming a property means changing its literal as
                // well.
                RaisePropertyChanged("StrTemplate");
            }
        }
        /// <summary>
        /// The default is ",". Save writes it under DataTemplate as SplitSign, next to the template
        /// and the before/after signs.
        /// </summary>
        public string StrSplitSign
        {
            get
            {
                return m_strSplitSign;
            }
            set
            {
                m_strSplitSign = value;
                RaisePropertyChanged("StrSplitSign");
            }
        }

        /// <summary>
        /// Both this value and StrAfterSplitSign default to an empty string and are saved under
        /// DataTemplate as BeforeSplitSign and AfterSplitSign.
        /// </summary>
        public string StrBeforeSplitSign
        {
            get
            {
                return m_strBeforeSplitSign;
            }
            set
            {
                m_strBeforeSplitSign = value;
                RaisePropertyChanged("StrBeforeSplitSign");
            }
        }

        public string StrAfterSplitSign
        {
            get
            {
                return m_strAfterSplitSign;
            }
            set
            {
                m_strAfterSplitSign = value;
                RaisePropertyChanged("StrAfterSplitSign");
            }
        }

        /// <summary>
        /// This is one of the twelve enable flags that IsAnyOutputEnabled ORs together. Save writes
        /// it as the enable attribute of FocusConfig, with FocusTimeSpan as its TimeSpan child.
        /// </summary>
        public bool FocusEnable
        {
            get
            {
                return m_focusEnable;
            }
            set
            {
                m_focusEnable = value;
                RaisePropertyChanged("FocusEnable");
            }
        }

        /// <summary>
        /// The default is 50. No range check is made, so any double, including a negative one, is
        /// stored and saved through ToString.
        /// </summary>
        public double FocusTimeSpan
        {
            get
            {
                return m_dFocusTimeSpan;
            }
            set
            {
                m_dFocusTimeSpan = value;
                RaisePropertyChanged("FocusTimeSpan");
            }
        }

        /// <summary>
        /// This flag pairs with PositionTimeSpan in the same way FocusEnable pairs with
        /// FocusTimeSpan, and is saved under PositionConfig.
        /// </summary>
        public bool PositionEnable
        {
            get
            {
                return m_positionEnable;
            }
            set
            {
                m_positionEnable = value;
                RaisePropertyChanged("PositionEnable");
            }
        }

        public double PositionTimeSpan
        {
            get
            {
                return m_dPositionTimeSpan;
            }
            set
            {
                m_dPositionTimeSpan = value;
                RaisePropertyChanged("PositionTimeSpan");
            }
        }

        /// <summary>
        /// Save writes this flag as the enable attribute of WindowsConfig, with StrWindowsPath as
        /// its Path child. The path itself is only stored here and is never opened.
        /// </summary>
        public bool WindowsEnable
        {
            get
            {
                return m_windowsEnable;
            }
            set
            {
                m_windowsEnable = value;
                RaisePropertyChanged("WindowsEnable");
            }
        }

        public string StrWindowsPath
        {
            get
            {
                return m_strWindowsPath;
            }
            set
            {
                m_strWindowsPath = value;
                RaisePropertyChanged("StrWindowsPath");
            }
        }

        /// <summary>
        /// This flag and StrScriptPath are saved under ScriptConfig in the same layout as the
        /// windows settings.
        /// </summary>
        public bool ScriptEnable
        {
            get
            {
                return m_scriptEnable;
            }
            set
            {
                m_scriptEnable = value;
                RaisePropertyChanged("ScriptEnable");
            }
        }

        public string StrScriptPath
        {
            get
            {
                return m_strScriptPath;
            }
            set
            {
                m_strScriptPath = value;
                RaisePropertyChanged("StrScriptPath");
            }
        }

        public bool TcpEnable
        {
            get
            {
                return m_tcpEnable;
            }
            set
            {
                m_tcpEnable = value;
                RaisePropertyChanged("TcpEnable");
            }
        }

        public string StrTcpIp
        {
            get
            {
                return m_strTcpIp;
            }
            set 
            { 
                m_strTcpIp = value; 
                RaisePropertyChanged("StrTcpIp");
            }
        }

        /// <summary>
        /// The port is a double despite the Str prefix. Save writes it with ToString, so the
        /// default 20011 becomes "20011". Nothing checks for a whole number or a valid port range.
        /// </summary>
        public double StrTcpPort
        {
            get
            {
                return m_strTcpPort;
            }
            set 
            { 
                m_strTcpPort = value;
                RaisePropertyChanged("StrTcpPort");
            }
        }

        /// <summary>
        /// IsTcpServer and IsTcpClient are independent flags. Nothing in this class keeps exactly
        /// one of them true, so both or neither can be stored and saved.
        /// </summary>
        public bool IsTcpServer
        {
            get
            {
                return m_isTcpServer;
            }
            set 
            {
                m_isTcpServer = value;
                RaisePropertyChanged("IsTcpServer");
            }
        }

        public bool IsTcpClient
        {
            get
            {
                return m_isTcpClient;
            }
            set
            {
                m_isTcpClient = value;
                RaisePropertyChanged("IsTcpClient");
            }
        }

        public bool UdpEnable
        {
            get
            {
                return m_udpEnable;
            }
            set 
            { 
                m_udpEnable = value;
               RaisePropertyChanged("UdpEnable");
            }
        }

        public string StrUdpIp
        {
            get
            {
                return m_strUdpIp;
            }
            set
            {
                m_strUdpIp = value;
                RaisePropertyChanged("StrUdpIp");
            }
        }

        /// <summary>
        /// Like the TCP port, this is a double that defaults to 20011 and is saved through ToString
        /// under UdpConfig.
        /// </summary>
        public double StrUdpPort
        {
            get
            {
                return m_strUdpPort;
            }
            set
            {
                m_strUdpPort = value;
                RaisePropertyChanged("StrUdpPort");
            }
        }

        public bool HttpEnable
        {
            get
            {
                return m_httpEnable;
            }
            set 
            { 
                m_httpEnable = value;
                RaisePropertyChanged("HttpEnable");
            }
        }

        /// <summary>
        /// IsHttpGet and IsHttpPost are independent flags with no mutual exclusion here. The
        /// defaults are Get false and Post true.
        /// </summary>
        public bool IsHttpGet
        {
            get
            {
                return m_isHttpGet;
            }
            set
            {
                m_isHttpGet = value;
                RaisePropertyChanged("IsHttpGet");
            }
        }

        public bool IsHttpPost
        {
            get
            {
                return m_isHttpPost;
            }
            set
            {
                m_isHttpPost = value;
                RaisePropertyChanged("IsHttpPost");
            }
        }

        public string StrHttpUrl
        {
            get
            {
                return m_strHttpUrl;
            }
            set
            {
                m_strHttpUrl = value;
                RaisePropertyChanged("StrHttpUrl");
            }
        }

        /// <summary>
        /// The timeout is a double that defaults to 1000 and is saved as the Timeout child of
        /// HttpConfig.
        /// </summary>
        public double StrHttpTimeout
        {
            get
            {
                return m_strHttpTimeout;
            }
            set
            {
                m_strHttpTimeout = value;
                RaisePropertyChanged("StrHttpTimeout");
            }
        }

        public bool SerialEnable
        {
            get
            {
                return m_serialEnable;
            }
            set { m_serialEnable = value;
            RaisePropertyChanged("SerialEnable"); }
        }

        public string StrSerialPort
        {
            get
            {
                return m_strSerialPort;
            }
            set
            {
                m_strSerialPort = value;
                RaisePropertyChanged("StrSerialPort");
            }
        }

        /// <summary>
        /// The rate is kept as text (default "9600") and saved without parsing, unlike the port and
        /// timeout values, which are doubles.
        /// </summary>
        public string StrSerialRate
        {
            get
            {
                return m_strSerialRate;
            }
            set
            {
                m_strSerialRate = value;
                RaisePropertyChanged("StrSerialRate");
            }
        }

        public bool WebSocketEnable
        {
            get
            {
                return m_webSocketEnable;
            }
            set
            {
                m_webSocketEnable = value;
                RaisePropertyChanged("WebSocketEnable");
            }
        }

        public string StrWebSocketUrl
        {
            get
            {
                return m_strWebSocketUrl;
            }
            set
            {
                m_strWebSocketUrl = value;
                RaisePropertyChanged("StrWebSocketUrl");
            }
        }
        /// <summary>
        /// This flag has no companion parameter. IsAnyOutputEnabled counts it, and Copy and IsEqual
        /// copy and compare it like the other flags.
        /// </summary>
        public bool DrarelorDllEnable
        {
            get
            {
                return m_drarelorDllEnable;
            }
            set
            {
                m_drarelorDllEnable = value;
                RaisePropertyChanged("DrarelorDllEnable");
            }
        }

        public bool ObneVioEnable
        {
            get
            {
                return m_obneVioEnable;
            }
            set
            {
                m_obneVioEnable = value;
                RaisePropertyChanged("ObneVioEnable");
            }
        }
        /// <summary>
        /// The SN WebSocket settings are this flag plus three strings: the URL, the heart URL and
        /// the heart data (default "1"). All are saved under SNWebSocketConfig.
        /// </summary>
        public bool SnWebSocketEnable
        {
            get
            {
                return m_snWebSocketEnable;
            }
            set
            {
                m_snWebSocketEnable = value;
                RaisePropertyChanged("SnWebSocketEnable");
            }
        }
        public string StrSNWebSocketUrl
        {
            get
            {
                return m_strSNWebSocketUrl;
            }
            set
            {
                m_strSNWebSocketUrl = value;
                RaisePropertyChanged("StrSNWebSocketUrl");
            }
        }
        public string StrSNWebSocketHeartUrl
        {
            get
            {
                return m_strSNWebSocketHeartUrl;
            }
            set
            {
                m_strSNWebSocketHeartUrl = value;
                RaisePropertyChanged("StrSNWebSocketHeartUrl");
                }
        }
        public string StrSNWebSocketHeartData
        {
            get
            {
                return m_strSNWebSocketHeartData;
            }
            set
            {
                m_strSNWebSocketHeartData = value;
                RaisePropertyChanged("StrSNWebSocketHeartData");
            }
        }

        /// <summary>
        /// The delay is a double that defaults to 10. Save writes it as a direct child of Config
        /// rather than inside a channel section.
        /// </summary>
        public double StrOutputDelay
        {
            get
            {
                return m_strOutputDelay;
            }
            set
            {
                m_strOutputDelay = value;
                RaisePropertyChanged("StrOutputDelay");
            }
        }

        #endregion property

        #region Construction
        /// <summary>
        /// The constructor leaves DicWildcard empty and _path null. Only Init fills the table and
        /// sets the path; Copy also sets both, from another instance.
        /// </summary>
        public OutputConfig()
        {

        }
        #endregion
        #region public fun
        /// <summary>
        /// Records the path for Save, empties the wildcard table, deletes any existing file at that
        /// path and logs a warning. It reads no settings, so all fields keep their current values.
        /// </summary>
        public void Init(String path)
        {
            XmlNode dataConfigNode = null;
            try
            {
                // The path is assigned before anything that can throw, so Save targets it even
                // when the delete below fails.
                _path = path;
                // The table must be cleared before InitWinldcards runs in the finally block.
                // Dictionary.Add throws on a key that is already present, so without this a second
                // Init would fail on {CodeInfo}.
                DicWildcard.Clear();
                if (!System.IO.File.Exists(path))
                {
                    // With no file there is nothing to delete, but the finally block still runs
                    // and refills the default wildcards.
                    return;
                }
                // After the file is removed, a later Save recreates it entirely from the in-memory
                // fields.
                System.IO.File.Delete(path);
                Logger.GetInstance().log.WarnFormat("[path={0}]common output is disable.", path);
            }
            catch (Exception ee)
            {
                // Failures here, such as an IOException or UnauthorizedAccessException from
                // File.Delete, are only logged and are not rethrown to the caller.
                Logger.GetInstance().log.ErrorFormat("Init Output Config:{0}", ee.Message);
            }
            finally
            {
                // dataConfigNode is still null here, so the defaults are refilled on every call:
                // after the early return, after a delete, and after a caught exception.
                if (dataConfigNode == null)
                {
                    InitWinldcards();
                }
            }
        }
        /// <summary>
        /// Builds a new document instead of loading the existing file, so the saved file holds
        /// exactly the elements created below. Returns true once the file is written; any exception
        /// is logged and gives false.
        /// </summary>
        public bool Save()
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();

                // On a new document this always creates Config and makes it the document element.
                // The sections below are appended in call order, which fixes their order in the
                // file.
                XmlNode rootNode = GetOrCreateNode(xmlDoc, xmlDoc, "Config");
                XmlNode dataNode = GetOrCreateNode(xmlDoc, rootNode, "DataTemplate");
                WritePara(xmlDoc, dataNode, "Template", m_strTemplate);
                WritePara(xmlDoc, dataNode, "SplitSign", m_strSplitSign);
                WritePara(xmlDoc, dataNode, "BeforeSplitSign", m_strBeforeSplitSign);
                WritePara(xmlDoc, dataNode, "AfterSplitSign", m_strAfterSplitSign);
                XmlNode wildCardsNode = GetOrCreateNode(xmlDoc, dataNode, "Wildcards");
                wildCardsNode.RemoveAll();
                // Each pair becomes a Wildcard element whose name attribute holds the key and
                // whose text holds the value, for example name "{CodeInfo}" with text "code".
                // Elements follow the dictionary's enumeration order.
                foreach (var wild in DicWildcard)
                {
                    XmlNode node = xmlDoc.CreateElement("Wildcard");
                    if (node.Attributes != null)
                    {
                        XmlAttribute nameAttr = xmlDoc.CreateAttribute("name");
                        nameAttr.Value = wild.Key;
                        node.Attributes.Append(nameAttr);
                        node.InnerText = wild.Value;
                        wildCardsNode.AppendChild(node);
                    }
                }

                XmlNode httpConfigNode = GetOrCreateNode(xmlDoc, rootNode, "HttpConfig");
                // Booleans are saved as "1" or "0", the same form GetNodeValueBool reads, where
                // only the exact text "1" means true.
                SetAttribute(httpConfigNode, "enable", m_httpEnable ? "1" : "0");
                WritePara(xmlDoc, httpConfigNode, "Get", m_isHttpGet ? "1" : "0");
                WritePara(xmlDoc, httpConfigNode, "Post", m_isHttpPost ? "1" : "0");
                WritePara(xmlDoc, httpConfigNode, "Url", m_strHttpUrl );
                // double.ToString uses the current culture, so 1000.5 can be written as "1000,5"
                // where the decimal separator is a comma. GetNodeValueDouble's TryParse also uses
                // the current culture.
                WritePara(xmlDoc, httpConfigNode, "Timeout", m_strHttpTimeout.ToString());

                XmlNode tcpConfigNode = GetOrCreateNode(xmlDoc, rootNode, "TcpConfig");
                SetAttribute(tcpConfigNode, "enable", m_tcpEnable ? "1" : "0");
                WritePara(xmlDoc, tcpConfigNode, "Ip", m_strTcpIp);
                WritePara(xmlDoc, tcpConfigNode, "Server", m_isTcpServer ? "1" : "0");
                WritePara(xmlDoc, tcpConfigNode, "Client", m_isTcpClient ? "1" : "0");
                WritePara(xmlDoc, tcpConfigNode, "Port", m_strTcpPort.ToString());
                // The focus and position sections share one layout: an enable attribute and a
                // TimeSpan child.
                XmlNode focusConfig = GetOrCreateNode(xmlDoc, rootNode, "FocusConfig");
                SetAttribute(focusConfig, "enable", m_focusEnable ? "1" : "0");
                WritePara(xmlDoc, focusConfig, "TimeSpan", m_dFocusTimeSpan.ToString());

                XmlNode posConfig = GetOrCreateNode(xmlDoc, rootNode, "PositionConfig");
                SetAttribute(posConfig, "enable", m_positionEnable ? "1" : "0");
                WritePara(xmlDoc, posConfig, "TimeSpan", m_dPositionTimeSpan.ToString());
                //DRARELORDllConfig
                WriteAttribute(xmlDoc, rootNode, "DRARELORDllConfig", "enable", m_drarelorDllEnable ? "1" : "0");
                // Like DRARELORDllConfig just above, this section holds only the enable attribute
                // and no child settings.
                WriteAttribute(xmlDoc, rootNode, "ObneVioConfig", "enable", m_obneVioEnable ? "1" : "0");

                // The UDP section mirrors the TCP section, without the server and client flags.
                XmlNode udpConfigNode = GetOrCreateNode(xmlDoc, rootNode, "UdpConfig");
                SetAttribute(udpConfigNode, "enable", m_udpEnable ? "1" : "0");
                WritePara(xmlDoc, udpConfigNode, "Ip", m_strUdpIp);
                WritePara(xmlDoc, udpConfigNode, "Port", m_strUdpPort.ToString());

                // The windows and script sections each hold an enable attribute and a single Path
                // child.
                XmlNode winNode = GetOrCreateNode(xmlDoc, rootNode, "WindowsConfig");
                SetAttribute(winNode, "enable", m_windowsEnable ? "1" : "0");
                WritePara(xmlDoc, winNode, "Path", m_strWindowsPath);

                XmlNode scriptNode = GetOrCreateNode(xmlDoc, rootNode, "ScriptConfig");
                SetAttribute(scriptNode, "enable", m_scriptEnable ? "1" : "0");
                WritePara(xmlDoc, scriptNode, "Path", m_strScriptPath);
                //<SerialConfig enable ="0">
                XmlNode serialPortConfigNode = GetOrCreateNode(xmlDoc, rootNode, "SerialConfig");
                // The serial port and rate are both written as text, exactly as stored.
                SetAttribute(serialPortConfigNode, "enable", m_serialEnable ? "1" : "0");
                WritePara(xmlDoc, serialPortConfigNode, "Port", m_strSerialPort);
                WritePara(xmlDoc, serialPortConfigNode, "Rate", m_strSerialRate);

                //WebSocketConfig
                XmlNode webSocketConfigNode = GetOrCreateNode(xmlDoc, rootNode, "WebSocketConfig");
                SetAttribute(webSocketConfigNode, "enable", m_webSocketEnable ? "1" : "0");
                WritePara(xmlDoc, webSocketConfigNode, "Url", m_strWebSocketUrl);

                // The SN WebSocket section gets three children after its enable attribute: Url,
                // HeartUrl and HeartData.
                XmlNode snWebSocketConfigNode = GetOrCreateNode(xmlDoc, rootNode, "SNWebSocketConfig");
                SetAttribute(snWebSocketConfigNode, "enable", m_snWebSocketEnable ? "1" : "0");
                WritePara(xmlDoc, snWebSocketConfigNode, "Url", m_strSNWebSocketUrl);
                WritePara(xmlDoc, snWebSocketConfigNode, "HeartUrl", m_strSNWebSocketHeartUrl);
                WritePara(xmlDoc, snWebSocketConfigNode, "HeartData", m_strSNWebSocketHeartData);

                // Because GetOrCreateNode is called with rootNode, OutputDelay lands directly
                // under Config, after all the sections.
                WritePara(xmlDoc, rootNode, "OutputDelay", m_strOutputDelay.ToString());

                // The file is written only after the whole tree is built, so an exception before
                // this point leaves any existing file untouched.
                xmlDoc.Save(_path);
                return true;
            }
            catch (Exception ee)
            {
                Logger.GetInstance().log.ErrorFormat("Save Output Config:{0}", ee.Message);
            }
            // Failures are reported only through this false return value and the log entry;
            // nothing is rethrown.
            return false;
        }
        /// <summary>
        /// Assigns backing fields directly, so the new instance raises no property-change calls.
        /// The wildcard pairs go into the new instance's own dictionary, so later edits to one
        /// table do not change the other.
        /// </summary>
        public OutputConfig Copy()
        {
            OutputConfig config = new OutputConfig();
            config._path = this._path;
            // The new instance's DicWildcard starts empty because the constructor adds nothing, so
            // these Add calls cannot hit an existing key.
            foreach (KeyValuePair<string, string> item in DicWildcard)
            {
                config.DicWildcard.Add(item.Key, item.Value);
            }
            config.m_strTemplate = this.m_strTemplate;
            config.m_strSplitSign = this.m_strSplitSign;
            config.m_strBeforeSplitSign = this.m_strBeforeSplitSign;
            config.m_strAfterSplitSign = this.m_strAfterSplitSign;
            config.m_focusEnable = this.m_focusEnable;
            config.m_dFocusTimeSpan = this.m_dFocusTimeSpan;
            config.m_positionEnable = this.m_positionEnable;
            config.m_dPositionTimeSpan = this.m_dPositionTimeSpan;
            config.m_windowsEnable = this.m_windowsEnable;
            config.m_strWindowsPath = this.m_strWindowsPath;
            config.m_scriptEnable = this.m_scriptEnable;
            config.m_strScriptPath = this.m_strScriptPath;
            config.m_tcpEnable = this.m_tcpEnable;
            config.m_strTcpIp = this.m_strTcpIp;
            config.m_strTcpPort = this.m_strTcpPort;
            config.m_isTcpServer = this.m_isTcpServer;
            config.m_isTcpClient = this.m_isTcpClient;
            config.m_udpEnable = this.m_udpEnable;
            config.m_strUdpIp = this.m_strUdpIp;
            config.m_strUdpPort = this.m_strUdpPort;
            config.m_httpEnable = this.m_httpEnable;
            config.m_isHttpGet = this.m_isHttpGet;
            config.m_isHttpPost = this.m_isHttpPost;
            config.m_strHttpUrl = this.m_strHttpUrl;
            config.m_strHttpTimeout = this.m_strHttpTimeout;
            config.m_serialEnable = this.m_serialEnable;
            config.m_strSerialPort = this.m_strSerialPort;
            config.m_strSerialRate = this.m_strSerialRate;
            config.m_webSocketEnable = this.m_webSocketEnable;
            config.m_strWebSocketUrl = this.m_strWebSocketUrl;
            config.m_drarelorDllEnable = this.m_drarelorDllEnable;
            config.m_obneVioEnable = this.m_obneVioEnable;
            config.m_snWebSocketEnable = this.m_snWebSocketEnable;
            config.m_strSNWebSocketUrl = this.m_strSNWebSocketUrl;
            config.m_strSNWebSocketHeartUrl = this.m_strSNWebSocketHeartUrl;
            config.m_strSNWebSocketHeartData = this.m_strSNWebSocketHeartData;
            config.m_strOutputDelay = this.m_strOutputDelay;
            return config;
        }

        /// <summary>
        /// Returns true when at least one of the twelve enable flags is set. The sub-mode flags,
        /// such as IsTcpServer or IsHttpGet, do not affect the result.
        /// </summary>
        public bool IsAnyOutputEnabled()
        {
            return m_httpEnable || m_tcpEnable || m_focusEnable || m_positionEnable || m_drarelorDllEnable || m_obneVioEnable || m_udpEnable ||
                m_windowsEnable || m_scriptEnable || m_serialEnable || m_webSocketEnable || m_snWebSocketEnable;
        }

        /// <summary>
        /// Compares the wildcard tables first, then every backing field that Copy copies, except
        /// _path. Doubles are compared with ==, so a NaN in any double field makes the result
        /// false. config must not be null, because GetWildStr reads its DicWildcard.
        /// </summary>
        public bool IsEqual(OutputConfig config)
        {
            string wildStr1 = GetWildStr(this);
            string wildStr2 = GetWildStr(config);
            // The serialised tables match only when both dictionaries enumerate the same pairs in
            // the same order. Equal pairs met in a different order produce different strings.
            if(! wildStr1.Equals(wildStr2))
            {
                return false;
            }
            return config.m_strTemplate == m_strTemplate &&
                   config.m_strSplitSign == m_strSplitSign &&
                   config.m_strBeforeSplitSign == m_strBeforeSplitSign &&
                   config.m_strAfterSplitSign == m_strAfterSplitSign &&
                   config.m_focusEnable == m_focusEnable &&
                   config.m_dFocusTimeSpan == m_dFocusTimeSpan &&
                   config.m_positionEnable == m_positionEnable &&
                   config.m_dPositionTimeSpan == m_dPositionTimeSpan &&
                   config.m_windowsEnable == m_windowsEnable &&
                   config.m_strWindowsPath == m_strWindowsPath &&
                   config.m_scriptEnable == m_scriptEnable &&
                   config.m_strScriptPath == m_strScriptPath &&
                   config.m_tcpEnable == m_tcpEnable &&
                   config.m_strTcpIp == m_strTcpIp &&
                   config.m_strTcpPort == m_strTcpPort &&
                   config.m_isTcpServer == m_isTcpServer &&
                   config.m_isTcpClient == m_isTcpClient &&
                   config.m_udpEnable == m_udpEnable &&
                   config.m_strUdpIp == m_strUdpIp &&
                   config.m_strUdpPort == m_strUdpPort &&
                   config.m_httpEnable == m_httpEnable &&
                   config.m_isHttpGet == m_isHttpGet &&
                   config.m_isHttpPost == m_isHttpPost &&
                   config.m_strHttpUrl == m_strHttpUrl &&
                   config.m_strHttpTimeout == m_strHttpTimeout &&
                   config.m_serialEnable == m_serialEnable &&
                   config.m_strSerialPort == m_strSerialPort &&
                   config.m_strSerialRate == m_strSerialRate &&
                   config.m_webSocketEnable == m_webSocketEnable &&
                   config.m_strWebSocketUrl == m_strWebSocketUrl &&
                   config.m_drarelorDllEnable == m_drarelorDllEnable &&
                   config.m_obneVioEnable == m_obneVioEnable &&
                   config.m_snWebSocketEnable == m_snWebSocketEnable &&
                   config.m_strSNWebSocketUrl == m_strSNWebSocketUrl &&
                   config.m_strSNWebSocketHeartUrl == m_strSNWebSocketHeartUrl &&
                   config.m_strSNWebSocketHeartData == m_strSNWebSocketHeartData &&
                   config.m_strOutputDelay == m_strOutputDelay; 
                    
        }
        #endregion
        #region private fun

        /// <summary>
        /// childName is evaluated as an XPath expression relative to root. The first match's
        /// InnerText, which is the text of all its descendants, is returned; a null root or no
        /// match gives defaultValue.
        /// </summary>
        private string GetNodeValueStr(XmlNode root, string childName, string defaultValue)
        {
            if (root == null)
            {
                return defaultValue;
            }
            XmlNode node = root.SelectSingleNode(childName);
            if (node != null && node.InnerText != null)
            {
                return node.InnerText;
            }
            return defaultValue;
        }

        /// <summary>
        /// Only the exact text "1" counts as true. "true", "0" or " 1" give false, and only a null
        /// root or a missing node gives defaultValue.
        /// </summary>
        private bool GetNodeValueBool(XmlNode root, string childName, bool defaultValue)
        {
            if (root == null)
            {
                return defaultValue;
            }
            XmlNode node = root.SelectSingleNode(childName);
            if (node != null && node.InnerText != null)
            {
                return node.InnerText.Equals("1");
            }
            return defaultValue;
        }

        /// <summary>
        /// Unlike the other readers, this one logs unparsable text, together with the node name,
        /// before falling back. For example, "12.5" gives 12.5, while an empty element fails
        /// TryParse, is logged and returns defaultValue. A missing node returns defaultValue
        /// without a log entry.
        /// </summary>
        private double GetNodeValueDouble(XmlNode root, string childName, double defaultValue)
        {
            if (root == null)
            {
                return defaultValue;
            }
            XmlNode node = root.SelectSingleNode(childName);
            if (node == null)
            {
                return defaultValue;
            }
            string value = node.InnerText;
            double result;
            if (!double.TryParse(value, out result))
            {
                result = defaultValue;
                Logger.GetInstance().log.ErrorFormat("[nodeName={0}]{1}", childName, value);
            }
            return result;
        }

        /// <summary>
        /// Appends a new element only when the XPath lookup finds nothing, so repeated writes to
        /// the same name update one element instead of adding duplicates. When root is the document
        /// itself, the created element becomes the document element.
        /// </summary>
        private XmlNode GetOrCreateNode(XmlDocument doc, XmlNode root, string childName)
        {
            XmlNode resultNode = root.SelectSingleNode(childName);
            if (resultNode == null)
            {
                resultNode = doc.CreateElement(childName);
                root.AppendChild(resultNode);
            }
            return resultNode;
        }

        /// <summary>
        /// Setting InnerText replaces all existing children of the element with a single text node.
        /// </summary>
        private void WritePara(XmlDocument doc, XmlNode root, string nodeName, string value)
        {
            XmlNode childNode = GetOrCreateNode(doc, root, nodeName);
            childNode.InnerText = value;
        }

        /// <summary>
        /// Used for elements that carry only an attribute and no child values, such as the
        /// DRARELORDllConfig and ObneVioConfig sections in Save.
        /// </summary>
        private void WriteAttribute(XmlDocument doc, XmlNode root, string nodeName, string attributeName, string value)
        {
            XmlNode childNode = GetOrCreateNode(doc, root, nodeName);
            SetAttribute(childNode, attributeName, value);
        }
        /// <summary>
        /// Returns an empty string for a null node, a node without an attribute collection, or a
        /// missing attribute. Callers cannot tell these cases apart from an attribute whose value
        /// is empty.
        /// </summary>
        private string GetAttribute(XmlNode node, string attributeName)
        {
            if(node == null || node.Attributes == null)
            {
                return "";
            }
            XmlNode attrNode = node.Attributes.GetNamedItem(attributeName);
            if(attrNode != null)
            {
                return attrNode.Value;
            }
            return "";
        }

        /// <summary>
        /// Creates the attribute through the node's owner document when it does not exist yet,
        /// otherwise overwrites its value. A null node, or one with no attribute collection, is
        /// skipped without any error.
        /// </summary>
        private void SetAttribute(XmlNode node, string attributeName, string value)
        {
            try
            {
                if (node == null || node.Attributes == null)
                {
                    return;
                }
                XmlNode attrNode = node.Attributes.GetNamedItem(attributeName);
                if (attrNode == null)
                {
                    XmlDocument doc = node.OwnerDocument;
                    attrNode = doc.CreateAttribute(attributeName);
                    node.Attributes.SetNamedItem(attrNode);
                }
                attrNode.Value = value;
            }
            catch (Exception e)
            {
                // The exception is caught and its message discarded, so a failure here is neither
                // logged nor reported to Save.
                e.Message.ToString();
            }
        }

        /// <summary>
        /// Adds nineteen token-to-name pairs with Dictionary.Add, which throws on an existing key,
        /// so the table must be empty first; Init clears it before calling this. The default
        /// template uses four of these tokens.
        /// </summary>
        private void InitWinldcards()
        {
            DicWildcard.Add("{CodeInfo}"                       ,"code");
            DicWildcard.Add("{WeightInfo}"                     ,"weight");
            DicWildcard.Add("{VolumeInfo}"                     ,"volume");
            DicWildcard.Add("{LengthInfo}"                     ,"length");
            DicWildcard.Add("{WidthInfo}"                      ,"width");
            DicWildcard.Add("{HeightInfo}"                     ,"height");
            DicWildcard.Add("{Date}"                           ,"date");
            DicWildcard.Add("{Year}"                           ,"year");
            DicWildcard.Add("{Month}"                          ,"month");
            DicWildcard.Add("{Day}"                            ,"day");
            DicWildcard.Add("{Hour}"                           ,"hour");
            DicWildcard.Add("{Minute}"                         ,"minute");
            DicWildcard.Add("{Second}"                         ,"second");
            DicWildcard.Add("{MilliSecond}"                    ,"millisecond");
            DicWildcard.Add("{Enter}"                          ,"enter");
            DicWildcard.Add("{Tab}"                            ,"tab");
            DicWildcard.Add("{Shift}"                          ,"shift");
            DicWildcard.Add("{Alt}"                            ,"alt");
            DicWildcard.Add("{Space}"                          ,"space");
        }

        /// <summary>
        /// Serialises each pair as "key,value;" in enumeration order. For example, the pairs
        /// {CodeInfo}/code and {Date}/date give "{CodeInfo},code;{Date},date;", and an empty table
        /// gives an empty string.
        /// </summary>
        private string GetWildStr(OutputConfig outputConfig)
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach(KeyValuePair<string, string> wildItem in outputConfig.DicWildcard)
            {
                stringBuilder.AppendFormat("{0},{1};", wildItem.Key, wildItem.Value);
            }
            return stringBuilder.ToString();
        }

        #endregion
        #region private fileds
        /// <summary>
        /// This is the file Save writes to. Init sets it and Copy carries it over; on an instance
        /// that had neither, it stays null.
        /// </summary>
        private string _path;
        /// <summary>
        /// The default template joins four wildcard tokens with commas, matching the default split
        /// sign.
        /// </summary>
        private string m_strTemplate = "{CodeInfo},{WeightInfo},{VolumeInfo},{Date}";
        private string m_strSplitSign = ",";
        private string m_strBeforeSplitSign = string.Empty;
        private string m_strAfterSplitSign = string.Empty;
        private bool m_focusEnable = false;
        private double m_dFocusTimeSpan = 50;
        private bool m_positionEnable = false;
        private double m_dPositionTimeSpan = 50;
        private bool m_windowsEnable = false;
        private string m_strWindowsPath = "xml\\windows1.cfg";
        private bool m_scriptEnable = false;
        private string m_strScriptPath = ".\\PythonRules\\Rules.py";
        private bool m_tcpEnable = false;
        private string m_strTcpIp = "127.0.0.1";
        /// <summary>
        /// The port, timeout and delay fields are doubles despite the Str prefix. They are written
        /// with ToString and compared with ==.
        /// </summary>
        private double m_strTcpPort = 20011;
        /// <summary>
        /// By default a new instance is a TCP server, not a client.
        /// </summary>
        private bool m_isTcpServer = true;
        private bool m_isTcpClient = false;
        private bool m_udpEnable = false;
        private string m_strUdpIp = "127.0.0.1";
        private double m_strUdpPort = 20011;
        private bool m_httpEnable = false;
        private bool m_isHttpGet = false;
        private bool m_isHttpPost = true;
        private string m_strHttpUrl = "http://127.0.0.1";
        private double m_strHttpTimeout = 1000;
        private bool m_serialEnable = false;
        /// <summary>
        /// The serial defaults are COM1 at "9600", both stored as text.
        /// </summary>
        private string m_strSerialPort = "COM1";
        private string m_strSerialRate = "9600";
        private bool m_webSocketEnable = false;
        private string m_strWebSocketUrl = "ws://127.0.0.1:80";
        private bool m_drarelorDllEnable = false;
        private bool m_obneVioEnable = false;
        private bool m_snWebSocketEnable = false;
        private string m_strSNWebSocketUrl = "ws://127.0.0.1:80";
        private string m_strSNWebSocketHeartUrl = "ws://127.0.0.1:80";
        private string m_strSNWebSocketHeartData = "1";
        private double m_strOutputDelay = 10;
        #endregion
        #region public files
        /// <summary>
        /// Because this is a public field, changing it raises no property change. Init resets it,
        /// Save writes it under DataTemplate/Wildcards, Copy duplicates it and IsEqual compares it.
        /// </summary>
        public Dictionary<String, String> DicWildcard = new Dictionary<string, string>();
        #endregion
    }
}
