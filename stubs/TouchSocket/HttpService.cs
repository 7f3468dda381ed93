// Stand-in for TouchSocket's HttpService with its WebSocket plugin (TouchSocket.Http): a websocket-sharp WebSocketServer on the listen address and url.
using System;
using System.Collections.Generic;
using System.Net;
using TouchSocket.Core;
using TouchSocket.Http.WebSockets;
using TouchSocket.Sockets;
using WebSocketSharp.Server;

namespace TouchSocket.Http
{
    public class HttpService : IDisposable
    {
        private TouchSocketConfig _config;
        private WebSocketServer _server;
        private readonly List<HttpSocketClient> _clients = new List<HttpSocketClient>();

        /// <summary>
        /// websocket-sharp has no event before the handshake, so Connecting is raised just before Connected.
        /// </summary>
        public TouchSocketEventHandler<HttpSocketClient> Connecting { get; set; }

        public TouchSocketEventHandler<HttpSocketClient> Connected { get; set; }

        public TouchSocketEventHandler<HttpSocketClient> Disconnected { get; set; }

        public ServerState ServerState => (_server != null && _server.IsListening) ? ServerState.Running : ServerState.None;

        public HttpService Setup(TouchSocketConfig config)
        {
            _config = config;
            return this;
        }

        /// <summary>
        /// Throws when the address is not a local IP or the port is taken.
        /// </summary>
        public void Start()
        {
            IPHost host = _config.ListenIPHosts[0];
            WebSocketServer server = new WebSocketServer(IPAddress.Parse(host.Host), host.Port);
            server.AddWebSocketService<ServiceBehavior>(_config.Plugins.WebSocket.WSUrl, behavior => behavior.Owner = this);
            server.Start();
            _server = server;
        }

        public void Stop()
        {
            if (_server != null)
            {
                _server.Stop();
                _server = null;
            }
            lock (_clients)
            {
                _clients.Clear();
            }
        }

        /// <summary>
        /// A copy of the clients whose handshake is done.
        /// </summary>
        public IEnumerable<HttpSocketClient> GetClients()
        {
            lock (_clients)
            {
                return _clients.ToArray();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void OnOpen(HttpSocketClient client)
        {
            Connecting?.Invoke(client, EventArgs.Empty);
            lock (_clients)
            {
                _clients.Add(client);
            }
            Connected?.Invoke(client, EventArgs.Empty);
        }

        /// <summary>
        /// The client leaves the list before Disconnected is raised, so the handler counts only the others.
        /// </summary>
        private void OnClose(HttpSocketClient client)
        {
            lock (_clients)
            {
                if (!_clients.Remove(client))
                {
                    return;
                }
            }
            Disconnected?.Invoke(client, EventArgs.Empty);
        }

        private void OnFrame(HttpSocketClient client, WSDataFrame frame)
        {
            _config.Plugins.WebSocket.Callback?.Invoke(client, new WSDataFrameEventArgs(frame));
        }

        private class ServiceBehavior : WebSocketBehavior
        {
            private HttpSocketClient _client;

            public HttpService Owner { get; set; }

            protected override void OnOpen()
            {
                _client = new HttpSocketClient(this, Sessions, Context.UserEndPoint);
                Owner.OnOpen(_client);
            }

            protected override void OnMessage(WebSocketSharp.MessageEventArgs e)
            {
                Owner.OnFrame(_client, WSDataFrame.From(e));
            }

            protected override void OnClose(WebSocketSharp.CloseEventArgs e)
            {
                if (_client != null)
                {
                    Owner.OnClose(_client);
                }
            }
        }
    }
}
