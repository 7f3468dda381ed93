/*
 * Runs one WebSocket endpoint for the plugin. It is either a listening HTTP/WebSocket service or
 * an outgoing client, chosen by the configured type 0 or 1. SetWebSocketParam rebuilds the
 * endpoint only when address, port, path or type differ from the stored ones. It stops the old
 * endpoint first, then wires connection handlers that push status codes to the protocol object
 * through UpdateWebSocketStatus. SendMessage routes text to every online server client or to the
 * single client connection and returns a WS_OUTPUT_ERROR_ID code. Incoming text frames on either
 * side are stored in WSResponseMsg and then signal the protocol's wait event, so the waiting
 * caller reads the reply once.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using TouchSocket.Core;
using TouchSocket.Http;
using TouchSocket.Http.WebSockets;
using TouchSocket.Sockets;
using IPluginProtocol;
using PriteNex.Common;

namespace WebSocketOutputPlugin
{
    /// <summary>
    /// These codes serve three roles: SendMessage returns them, WebSocketProcessResult records the
    /// failure detail, and the connection handlers push them as WebSocketStatus through the
    /// protocol object.
    /// </summary>
    enum WS_OUTPUT_ERROR_ID
    {
        WS_OUTPUT_OK = 0,//发送成功
        WS_OUTPUT_SEND_ERROR = 1,//发送错误
        WS_OUTPUT_NO_RESPONSE = 2,//无响应
        WS_OUTPUT_PROCESS_ERROR = 3,//响应处理错误
        WS_OUTPUT_NO_CONNECT = 4,//无连接
        WS_OUTPUT_SERVER_START_ERROR = 5,//服务开启失败
        WS_OUTPUT_NO_CLIENT = 6,//无客户端
    }

    enum TCP_OUTPUT_ERROR
    {
        TCP_OK = 0,//发送成功
        TCP_SEND_ERROR = -1,//发送错误
    }

    enum WEIGHT_UNIT
    {
        WEIGHT_KG = 0,
        WEIGHT_G = 1
    }

    enum VOLUME_UNIT
    {
        VOLUME_MM = 0,
        VOLUME_CM = 1
    }

    enum TCP_TYPE
    {
        TCP_CLIENT = 0,
        TCP_SERVER = 1
    }

    /// <summary>
    /// Uses the same numbering as m_nWebsocketType and ParamModel.WebSocketType, which the code
    /// compares as raw integers: 0 takes the server path and 1 the client path.
    /// </summary>
    enum WEBSOCKET_HOST_TYPE
    {
        WEBSOCKET_SERVER = 0,
        WEBSOCKET_CLIENT = 1
    }

    public class WebSocketServerImp
    {
        /// <summary>
        /// A lookahead that accepts a path only if it starts with a slash and ends with a letter or
        /// digit: "/ws" and "/a/b1" pass, while "ws", "/ws/" and "/" fail.
        /// </summary>
        private readonly string m_strPathRegex = @"(?=^(/).*[0-9a-zA-Z]+$)";

        private string m_strIPAddress = "";
        private int m_nPort;
        private string m_strwsUrl = "/ws";
        /// <summary>
        /// -1 means no endpoint is configured. It differs from both working types, so the next
        /// SetWebSocketParam with type 0 or 1 sees a change and rebuilds.
        /// </summary>
        private int m_nWebsocketType = -1; // 0:server 1 client
        private WebSocketProtocol _protocol;
        private string _wsResInfo = string.Empty;
        /// <summary>
        /// Stays at no connection (4) until a server starts or a client connects.
        /// </summary>
        private int _webSocketStatus = (int)WS_OUTPUT_ERROR_ID.WS_OUTPUT_NO_CONNECT;

        public string WSResponseMsg
        {
            get
            {
                // Read-once: the getter returns the last received reply and clears it, so a second
                // read returns an empty string until another text frame arrives.
                string strResponseMsg = _wsResInfo; _wsResInfo = string.Empty; return strResponseMsg;
            }

            set
            {
                _wsResInfo = value;
            }
        }
        public int WebSocketStatus
        {
            get
            {
                return _webSocketStatus;
            }

            set
            {
                _webSocketStatus = value;
            }
        }

        /// <summary>
        /// Holds the detail code for the last failed send, such as no response (2) when the server
        /// has no clients; a successful send leaves it unchanged.
        /// </summary>
        public int WebSocketProcessResult { get; set; }

        public WebSocketServerImp()
        {
        }

        public void SetProtocol(WebSocketProtocol protocol)
        {
            // Only the first non-null protocol is kept and later calls are ignored, so debug
            // output and status updates keep going to that first object.
            if (_protocol == null && protocol != null)
            {
                _protocol = protocol;
            }
        }


        public string NewWebSocketStatus { get; set; }

        private void SendMsgToDebugView(string strMsg, IPluginProtocol.DebugInfoTypeEnum Type = IPluginProtocol.DebugInfoTypeEnum.Normal)
        {
            if (_protocol != null)
            {
                _protocol.SendDebugInfo(strMsg, Type);
            }
        }

        public bool WsConfigIsNotChange(ParamModel BussineesModel)
        {
            // SetWebSocketParam uses this to skip rebuilding an endpoint whose four settings all
            // equal the model's.
            return m_strIPAddress == BussineesModel.WSIpAddress && m_nPort == BussineesModel.WSPort && m_strwsUrl == BussineesModel.WSUrl && m_nWebsocketType == BussineesModel.WebSocketType;
        }

        /// <summary>
        /// Resets the stored settings to an empty address and path, port 7879 and server type, so a
        /// later model with different values counts as a change; it does not stop a running
        /// endpoint.
        /// </summary>
        public void BussinessClear()
        {
            m_strIPAddress = "";
            m_nPort = 7879;
            m_strwsUrl = "";
            m_nWebsocketType = 0; // 0:server 1 client
        }

        /// <summary>
        /// Returns true when the configuration is unchanged, when a server starts, or once a client
        /// connect has been issued. A type other than 0 or 1 is stored but starts nothing, and
        /// still returns true. Returns false on a bad path, a failed server start or an exception.
        /// </summary>
        public bool SetWebSocketParam(ParamModel BussinessModel)
        {
            try
            {
                if (!(WsConfigIsNotChange(BussinessModel)))
                {
                    // The path is validated before Stop, so a rejected path leaves the current
                    // endpoint running with its old settings.
                    if (!Regex.IsMatch(BussinessModel.WSUrl, this.m_strPathRegex))
                    {
                        SendMsgToDebugView("Ws Path Error!", DebugInfoTypeEnum.Normal);
                        return false; //UrlPath
                    }
                    // Stops whichever endpoint exists before the new settings are stored, so a
                    // switch between server and client begins from nothing running.
                    Stop();
                    m_strIPAddress = BussinessModel.WSIpAddress;
                    m_nPort = BussinessModel.WSPort;
                    m_strwsUrl = BussinessModel.WSUrl;
                    m_nWebsocketType = BussinessModel.WebSocketType; // 0:server 1 client

                    if (BussinessModel.WebSocketType == 0)
                    {
                        // After a successful Stop wss is null, so a fresh service is built for the
                        // new address.
                        if (wss == null)
                        {
                            wss = new HttpService();
                        }

                        // Listens on address:port, accepts WebSocket upgrades on the stored path,
                        // answers pings automatically and hands received frames to WSCallback.
                        wss.Setup(new TouchSocketConfig()//加载配置
                            .UsePlugin()
                            .SetListenIPHosts(new IPHost[] { new IPHost($"{m_strIPAddress}:{m_nPort}") })
                            .ConfigurePlugins(a =>
                            {
                                a.UseWebSocket()//添加WebSocket功能
                .SetWSUrl(m_strwsUrl)//设置连接Url
                .UseAutoPong()
                .SetCallback(WSCallback);
                            })

                            );//载入配置            
                        // The handlers are attached after Setup and before StartAsync, so the
                        // first connection already reports status.
                        wss.Connected = (client, e) => { //有客户端成功连接（已经过Http握手）
                            SendMsgToDebugView(string.Format("The Client[{0}:{1}] Connected",
                                 client.IP, client.Port), DebugInfoTypeEnum.Normal);
                            this.WebSocketStatus = (int)WS_OUTPUT_ERROR_ID.WS_OUTPUT_OK;
                            this._protocol.UpdateWebSocketStatus(WebSocketStatus);
                        };
                        wss.Disconnected = (client, e) => { //客户端断开连接
                            SendMsgToDebugView(string.Format("The Client[{0}:{1}] DisConnected",
                                        client.IP, client.Port), DebugInfoTypeEnum.Normal);
                            // This keeps the status OK while other clients remain. Example: with
                            // two clients connected, one leaving keeps status 0, and the last
                            // leaving sets 4.
                            if (wss.GetClients().Count() > 0)
                            {
                                WebSocketStatus = (int)WS_OUTPUT_ERROR_ID.WS_OUTPUT_OK;
                            }
                            else
                            {
                                WebSocketStatus = (int)WS_OUTPUT_ERROR_ID.WS_OUTPUT_NO_CONNECT;
                            }
                            this._protocol.UpdateWebSocketStatus(WebSocketStatus);
                        };
                        wss.Connecting = (client, e) => { //有客户端正在连接			
                            SendMsgToDebugView(string.Format("The Client[{0}:{1}] Try Connected",
                                     client.IP, client.Port), DebugInfoTypeEnum.Normal);
                        };

                        // On success the status becomes no client (6) until the Connected handler
                        // sets it to OK.
                        return this.StartAsync();
                    }
                    else if (BussinessModel.WebSocketType == 1)
                    {
                        if (wsc == null)
                        {
                            wsc = new WebSocketClient();
                        }
                        string strUrl = string.Format("ws://{0}:{1}{2}", m_strIPAddress, m_nPort, Uri.EscapeUriString(m_strwsUrl));
                        wsc.SafeDispose();
                        wsc = new WebSocketClient();
                        // Text replies from the server arrive in MyWSClient_Received; the
                        // Handshaked handler takes no action.
                        wsc.Received = new WSDataFrameEventHandler<WebSocketClient>(MyWSClient_Received);//连接建立成功
                        wsc.Handshaked = new HttpContextEventHandler<WebSocketClientBase>(MyWSClient_Handshaked);
                        wsc.Setup(new TouchSocketConfig()//加载配置
                        .SetRemoteIPHost(strUrl)
                        .UsePlugin()
                        .ConfigurePlugins(a =>
                        {
                            // Sends a heartbeat every 5 seconds and reconnects after a drop, so
                            // Connected and Disconnected can fire repeatedly without another
                            // SetWebSocketParam call.
                            a.UseWebSocketHeartbeat()
                            .Tick(TimeSpan.FromSeconds(5));
                            a.UseReconnection();//添加断线重连
                        }));//载入配置
                        wsc.Connected = (client, e) => { //已经连接
                            SendMsgToDebugView(string.Format("The Client[{0}:{1}{2}] Connected",
                                        client.IP, client.Port, m_strwsUrl), DebugInfoTypeEnum.Normal);
                            this.WebSocketStatus = (int)WS_OUTPUT_ERROR_ID.WS_OUTPUT_OK;
                            this._protocol.UpdateWebSocketStatus(WebSocketStatus);
                        };
                        wsc.Disconnected = (client, e) => { //已经断开连接
                            SendMsgToDebugView(string.Format("The Client[{0}:{1}] DisConnected",
                                        client.IP, client.Port), DebugInfoTypeEnum.Normal);
                            this.WebSocketStatus = (int)WS_OUTPUT_ERROR_ID.WS_OUTPUT_NO_CONNECT;
                            this._protocol.UpdateWebSocketStatus(WebSocketStatus);
                        };
                        wsc.Connecting = (client, e) => { //正在连接		
                            SendMsgToDebugView(string.Format("The ServerConfig[{0}:{1}{2}] Try Connected",
                                       m_strIPAddress, m_nPort, m_strwsUrl), DebugInfoTypeEnum.Normal);
                        };

                        // The connect call is not awaited, so the method returns true while the
                        // attempt with timeout 5000 is still running; its outcome shows up only
                        // through the handlers.
                        wsc.ConnectAsync(5000);
                        _protocol.SendDebugInfo("[WebSocketClient] Connect to Server:" + strUrl);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                PriteNex.Common.SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").Error(ex);
                return false;
            }
        }

        public bool IsRunning
        {
            get
            {
                // True when the server is listening or the client is online; the result does not
                // say which one.
                bool isRunning1 = false;
                if (wss != null)
                {
                    isRunning1 = wss.ServerState == ServerState.Running;
                }

                bool isRunning2 = false;
                if (wsc != null)
                {
                    isRunning2 = wsc.Online;
                }
                return isRunning1 || isRunning2;
            }
        }

        /// <summary>
        /// Expects wss to be already set up by SetWebSocketParam.
        /// </summary>
        public bool StartAsync()
        {
            try
            {
                wss.Start();
                this.WebSocketStatus = (int)WS_OUTPUT_ERROR_ID.WS_OUTPUT_NO_CLIENT;
                this._protocol.UpdateWebSocketStatus(WebSocketStatus);
                logger.GetInstance().log("PriteNexWebSocketPlugin").InfoFormat("[WebSocketServer] Server running. ws://{0}:{1}{2}", this.m_strIPAddress, this.m_nPort, this.m_strwsUrl);
                SendMsgToDebugView(string.Format("[WebSocketServer] Server running. ws://{0}:{1}{2}", this.m_strIPAddress, this.m_nPort, this.m_strwsUrl));
                return true;
            }
            catch (Exception ex)
            {
                PriteNex.Common.SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").Error(ex);
                SendMsgToDebugView("Start WebSocketError:" + ex.Message, DebugInfoTypeEnum.Exception);
                WebSocketStatus = (int)WS_OUTPUT_ERROR_ID.WS_OUTPUT_SERVER_START_ERROR;
                this._protocol.UpdateWebSocketStatus(WebSocketStatus);
                // Resetting the type makes SendMessage return send error immediately. It also
                // makes the next SetWebSocketParam with the same settings retry instead of
                // skipping.
                m_nWebsocketType = -1;

                return false;
            }
        }

        public bool Stop()
        {
            try
            {

                // Every connected client is closed before the service stops; the service is then
                // disposed and cleared so a later configuration builds a new one.
                if (wss != null)
                {
                    foreach (var client in wss.GetClients())
                    {
                        client.Close();
                    }
                    wss.Stop();
                    wss.SafeDispose();
                    wss = null;

                    PriteNex.Common.SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").InfoFormat("[WebsocketServer] stop success. url={0}:{1}{2}", m_strIPAddress, m_nPort, m_strwsUrl);
                    SendMsgToDebugView(string.Format("[WebsocketServer] stop success. url={0}:{1}{2}", m_strIPAddress, m_nPort, m_strwsUrl));
                }

                // The client connection gets a WebSocket close frame before disposal. An exception
                // in any step skips the remaining steps and returns false.
                if (wsc != null)
                {
                    wsc.CloseWithWS("Close connection");
                    wsc.SafeDispose();
                    wsc = null;
                }

                return true;
            }
            catch (Exception ex)
            {
                PriteNex.Common.SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").Error(ex);
                SendMsgToDebugView("Stop WebSocketError:" + ex.Message, DebugInfoTypeEnum.Exception);

                return false;
            }
        }



        /// <summary>
        /// This is the server instance, null until the server type is configured and again after
        /// Stop.
        /// </summary>
        private HttpService wss { get; set; }

        private WebSocketClient wsc { get; set; }

        /// <summary>
        /// 发送WebSocket消息
        /// </summary>
        /// <param name="message"></param>
        /// <returns>0:发送成功,1:发送错误</returns>
        public int SendMessage(string message)
        {
            // Starts as send error (1), the value returned on every early exit and on an
            // exception. An enum's GetHashCode yields its underlying value.
            int result = WS_OUTPUT_ERROR_ID.WS_OUTPUT_SEND_ERROR.GetHashCode();
            try
            {
                // With type -1, neither branch runs and 1 is returned without updating
                // WebSocketProcessResult.
                if (m_nWebsocketType == 0)
                {
                    logger.GetInstance().log("PriteNexWebSocketPlugin").Info("[WebSocketServer] SendMessage:" + message);

                    var clients = wss.GetClients();
                    // With no clients the return value is still 1, but the detail code records no
                    // response (2).
                    if (clients.Count() == 0)
                    {
                        WebSocketProcessResult = WS_OUTPUT_ERROR_ID.WS_OUTPUT_NO_RESPONSE.GetHashCode();
                        SendMsgToDebugView("[WebSocketServer] The Client Count is 0");
                        return result;
                    }

                    bool isSendSuccess = false;
                    // Each client that can send and is online gets the same text, and the result
                    // is OK if at least one did. Example: three clients with one offline means two
                    // sends and a return of 0.
                    foreach (var client in clients)
                    {
                        if (client.CanSend)
                        {
                            if (client.Online)
                            {
                                client.SendWithWS(message);
                                SendMsgToDebugView(string.Format("[WebSocketServer] SendMessage To [{1}:{2}]:[{0}]", message, client.IP, client.Port), DebugInfoTypeEnum.Normal);
                                isSendSuccess = true;
                            }
                        }
                    }

                    result = isSendSuccess ? (int)WS_OUTPUT_ERROR_ID.WS_OUTPUT_OK : (int)WS_OUTPUT_ERROR_ID.WS_OUTPUT_SEND_ERROR;
                }
                else if (m_nWebsocketType == 1)
                {
                    // In client mode the decision rests only on CanSend; success returns 0 without
                    // touching WebSocketProcessResult.
                    if (wsc.CanSend)
                    {
                        SendMsgToDebugView("[WebSocketClient] SendMessage:" + message);
                        wsc.SendWithWS(message);
                        result = (int)WS_OUTPUT_ERROR_ID.WS_OUTPUT_OK;
                    }
                    else
                    {
                        SendMsgToDebugView("[WebSocketClient] The Client Can't Send");
                        WebSocketProcessResult = WS_OUTPUT_ERROR_ID.WS_OUTPUT_SEND_ERROR.GetHashCode();
                        return result;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, including a send to a client that dropped mid-loop, leaves the
                // return at 1 and records send error.
                WebSocketProcessResult = WS_OUTPUT_ERROR_ID.WS_OUTPUT_SEND_ERROR.GetHashCode();
                PriteNex.Common.SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").Error(e);
            }
            return result;
        }


        public void Ping()
        {
            // Sends a ping frame to every currently connected server client.
            foreach (var client in wss.GetClients())
            {
                client.PingWS();
            }
        }

        private void WSCallback(ITcpClientBase client, WSDataFrameEventArgs e)
        {
            try
            {
                // This is the server-side frame handler; continuation frames are ignored here.
                switch (e.DataFrame.Opcode)
                {

                    case WSDataType.Cont:
                        {
                            break;
                        }
                    case WSDataType.Text://功能测试返回信息
                        {
                            var strReceiveMsg = e.DataFrame.ToText();
                            // The reply is stored before the waiting side is released, so the
                            // reader woken here sees it.
                            this.WSResponseMsg = strReceiveMsg;
                            _protocol.SetWaitEventFinish();
                            logger.GetInstance().log("PriteNexWebSocketPlugin").Info("[WebSocketServer] ReceiveMsg:" + strReceiveMsg);
                            SendMsgToDebugView(string.Format("[WebSocketServer] Receive from [{1}:{2}]:[{0}]", strReceiveMsg, client.IP, client.Port));
                            break;
                        }
                    case WSDataType.Close:
                        {
                            // The server closes its side when a client sends a close frame; the
                            // Disconnected handler then recomputes the status.
                            client.Close("断开");
                            logger.GetInstance().log("PriteNexWebSocketPlugin").InfoFormat("[WebSocketServer] ClientClose:[{0}:{1}]", client.IP, client.Port);
                            SendMsgToDebugView(string.Format("[WebSocketServer] ClientClose:[{0}:{1}]", client.IP, client.Port));
                            break;
                        }
                    case WSDataType.Ping:
                        {

                            SendMsgToDebugView(string.Format("收到客户端[{0}:{1}]Ping信号.", client.IP, client.Port));
                            // Only the client whose IP and port match the sender is answered, and
                            // the loop stops at the first match.
                            foreach (var client1 in wss.GetClients())
                            {
                                if (client1.IP == client.IP && client1.Port == client.Port)
                                {
                                    client1.PongWS();
                                    break;
                                }
                            }
                            break;
                        }
                    case WSDataType.Pong:
                        {
                            SendMsgToDebugView(string.Format("收到客户端[{0}:{1}]Pong信号.", client.IP, client.Port));
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // An error while handling one frame is logged and swallowed, so the service keeps
                // receiving later frames.
                PriteNex.Common.SingleInstance<logger>.GetInstance().log("PriteNexWebSocketPlugin").Error(ex);
            }
        }

        #region client

        /// <summary>
        /// This handler is registered as the client's Handshaked handler and takes no action.
        /// </summary>
        private void MyWSClient_Handshaked(WebSocketClientBase client, HttpContextEventArgs e)
        {
        }
        /// <summary>
        /// 当客户端收到数据
        /// </summary>
        /// <param name="client"></param>
        /// <param name="dataFrame"></param>
        private void MyWSClient_Received(WebSocketClient client, WSDataFrame dataFrame)
        {
            // This is the client-side counterpart of WSCallback. Continuation frames are only
            // logged, and binary frames are ignored.
            switch (dataFrame.Opcode)
            {
                case WSDataType.Cont:
                    {
                        logger.GetInstance().log("PriteNexWebSocketPlugin").InfoFormat("[WebSocketClient] 收到中间数据，长度为：{0}", dataFrame.PayloadLength);
                        SendMsgToDebugView(string.Format("[WebSocketClient] 收到中间数据，长度为：{0}", dataFrame.PayloadLength));
                        break;
                    }

                case WSDataType.Text:
                    {
                        var revTxt = dataFrame.ToText();
                        SendMsgToDebugView(string.Format("[WebSocketClient] 收到websocket数据包:[{0}]", revTxt));
                        // As on the server side, the reply is stored before the wait event is
                        // signalled, so the woken reader finds it in WSResponseMsg.
                        this.WSResponseMsg = revTxt;
                        _protocol.SetWaitEventFinish();
                        break;
                    }
                case WSDataType.Binary:
                    {
                        break;
                    }
                case WSDataType.Close:
                    {
                        // A close frame from the server closes the local connection, which
                        // triggers the Disconnected handler and sets status 4.
                        client.Close("断开");
                        break;
                    }
            }
        }


        #endregion client

    }
}
