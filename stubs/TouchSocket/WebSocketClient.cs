// Stand-in for TouchSocket's WebSocketClient (TouchSocket.Http.WebSockets): a websocket-sharp WebSocket with the heartbeat and reconnection plugins.
using System;
using System.Threading;
using System.Threading.Tasks;
using TouchSocket.Core;
using TouchSocket.Http;
using WebSocketSharp;

namespace TouchSocket.Http.WebSockets
{
    /// <summary>
    /// The type the Handshaked handler is given.
    /// </summary>
    public class WebSocketClientBase
    {
    }

    public class WebSocketClient : WebSocketClientBase, IDisposable
    {
        private string _url;
        private PluginsManager _plugins;
        private WebSocket _ws;
        private Timer _timer;
        private int _connectTimeout;
        private int _connecting;
        private bool _wasOpen;
        /// <summary>
        /// Set by CloseWithWS/Dispose: no reconnection after that.
        /// </summary>
        private volatile bool _closed;

        public WSDataFrameEventHandler<WebSocketClient> Received { get; set; }

        public HttpContextEventHandler<WebSocketClientBase> Handshaked { get; set; }

        public TouchSocketEventHandler<WebSocketClient> Connecting { get; set; }

        public TouchSocketEventHandler<WebSocketClient> Connected { get; set; }

        public TouchSocketEventHandler<WebSocketClient> Disconnected { get; set; }

        public string IP { get; private set; }

        public int Port { get; private set; }

        public bool Online
        {
            get
            {
                WebSocket ws = _ws;
                return ws != null && ws.ReadyState == WebSocketState.Open;
            }
        }

        public bool CanSend => Online;

        public WebSocketClient Setup(TouchSocketConfig config)
        {
            _url = config.RemoteIPHost;
            _plugins = config.Plugins;
            Uri uri = new Uri(_url);
            IP = uri.Host;
            Port = uri.Port;
            return this;
        }

        /// <summary>
        /// Connects in the background. With the heartbeat plugin a ping goes out every tick while
        /// online; with the reconnection plugin each tick (or each second without heartbeat) tries
        /// again while offline.
        /// </summary>
        public Task ConnectAsync(int timeout)
        {
            _closed = false;
            _connectTimeout = timeout;
            if (_timer == null && (_plugins.Heartbeat != null || _plugins.Reconnection))
            {
                TimeSpan period = _plugins.Heartbeat != null ? _plugins.Heartbeat.Interval : TimeSpan.FromSeconds(1);
                _timer = new Timer(OnTick, null, period, period);
            }
            // Connect swallows every failure, so this task ends without error whether or not the
            // handshake succeeded; TouchSocket's ConnectAsync throws on failure or timeout, but
            // here only Online tells the outcome.
            return Task.Run(() => Connect());
        }

        public void SendWithWS(string text)
        {
            _ws.Send(text);
        }

        public void CloseWithWS(string reason)
        {
            _closed = true;
            if (Online)
            {
                _ws.Close(CloseStatusCode.Normal, reason);
            }
        }

        public void Close(string msg)
        {
            if (Online)
            {
                _ws.Close(CloseStatusCode.Normal, msg);
            }
        }

        public void Dispose()
        {
            _closed = true;
            _timer?.Dispose();
            _timer = null;
            WebSocket ws = _ws;
            if (ws != null && ws.ReadyState == WebSocketState.Open)
            {
                ws.Close();
            }
        }

        private void Connect()
        {
            if (_closed || Interlocked.Exchange(ref _connecting, 1) == 1)
            {
                return;
            }
            try
            {
                WebSocket ws = new WebSocket(_url);
                ws.WaitTime = TimeSpan.FromMilliseconds(_connectTimeout);
                ws.OnOpen += (s, e) =>
                {
                    _wasOpen = true;
                    // The args carry no request or response here, unlike TouchSocket's, whose
                    // handshake args hold the HTTP context.
                    Handshaked?.Invoke(this, new HttpContextEventArgs());
                    Connected?.Invoke(this, EventArgs.Empty);
                };
                ws.OnMessage += (s, e) => Received?.Invoke(this, WSDataFrame.From(e));
                ws.OnClose += (s, e) =>
                {
                    if (_wasOpen)
                    {
                        _wasOpen = false;
                        Disconnected?.Invoke(this, EventArgs.Empty);
                    }
                };
                _ws = ws;
                Connecting?.Invoke(this, EventArgs.Empty);
                ws.Connect();
            }
            catch (Exception)
            {
            }
            finally
            {
                Interlocked.Exchange(ref _connecting, 0);
            }
        }

        private void OnTick(object state)
        {
            if (_closed)
            {
                return;
            }
            if (Online)
            {
                if (_plugins.Heartbeat != null)
                {
                    _ws.Ping();
                }
            }
            else if (_plugins.Reconnection)
            {
                Connect();
            }
        }
    }
}
