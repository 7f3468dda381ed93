// Stand-in for TouchSocket's plugin manager (TouchSocket.Core): records which WebSocket features the config asked for.
using TouchSocket.Http.WebSockets;

namespace TouchSocket.Core
{
    public class PluginsManager
    {
        internal WebSocketFeature WebSocket { get; private set; }

        internal WebSocketHeartbeatPlugin Heartbeat { get; private set; }

        internal bool Reconnection { get; private set; }

        public WebSocketFeature UseWebSocket()
        {
            WebSocket = new WebSocketFeature();
            return WebSocket;
        }

        public WebSocketHeartbeatPlugin UseWebSocketHeartbeat()
        {
            Heartbeat = new WebSocketHeartbeatPlugin();
            return Heartbeat;
        }

        /// <summary>
        /// Returns nothing here, unlike TouchSocket's, which returns a configurable reconnection
        /// plugin.
        /// </summary>
        public void UseReconnection()
        {
            Reconnection = true;
        }
    }
}
