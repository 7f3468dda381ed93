// Stand-in for TouchSocket's server WebSocket plugin settings (TouchSocket.Http.WebSockets): url path and the frame callback.
using System;
using TouchSocket.Sockets;

namespace TouchSocket.Http.WebSockets
{
    public class WebSocketFeature
    {
        internal string WSUrl { get; private set; } = "/ws";

        internal Action<ITcpClientBase, WSDataFrameEventArgs> Callback { get; private set; }

        public WebSocketFeature SetWSUrl(string url)
        {
            WSUrl = url;
            return this;
        }

        /// <summary>
        /// websocket-sharp answers every ping by itself, so there is nothing to switch on.
        /// </summary>
        public WebSocketFeature UseAutoPong()
        {
            return this;
        }

        public WebSocketFeature SetCallback(Action<ITcpClientBase, WSDataFrameEventArgs> callback)
        {
            Callback = callback;
            return this;
        }
    }

    public class WebSocketHeartbeatPlugin
    {
        internal TimeSpan Interval { get; private set; }

        public WebSocketHeartbeatPlugin Tick(TimeSpan interval)
        {
            Interval = interval;
            return this;
        }
    }
}
