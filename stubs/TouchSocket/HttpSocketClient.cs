// Stand-in for TouchSocket's HttpSocketClient (TouchSocket.Http): one connected WebSocket session of the server.
using System.Net;
using TouchSocket.Sockets;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace TouchSocket.Http
{
    public class HttpSocketClient : ITcpClientBase
    {
        private readonly WebSocketBehavior _session;
        private readonly WebSocketSessionManager _sessions;

        internal HttpSocketClient(WebSocketBehavior session, WebSocketSessionManager sessions, IPEndPoint endPoint)
        {
            _session = session;
            _sessions = sessions;
            IP = endPoint.Address.ToString();
            Port = endPoint.Port;
        }

        public string IP { get; }

        public int Port { get; }

        public bool Online => _session.State == WebSocketState.Open;

        public bool CanSend => _session.State == WebSocketState.Open;

        public void SendWithWS(string text)
        {
            _sessions.SendTo(text, _session.ID);
        }

        public void PingWS()
        {
            _sessions.PingTo(_session.ID);
        }

        /// <summary>
        /// websocket-sharp has already answered the ping with a pong, so nothing is left to send.
        /// </summary>
        public void PongWS()
        {
        }

        public void Close()
        {
            _sessions.CloseSession(_session.ID);
        }

        public void Close(string msg)
        {
            _sessions.CloseSession(_session.ID, CloseStatusCode.Normal, msg);
        }
    }
}
