// Stand-in for TouchSocket's HttpContextEventArgs and its handler delegate (TouchSocket.Http): raised when the WebSocket handshake is done.
using System;

namespace TouchSocket.Http
{
    public class HttpContextEventArgs : EventArgs
    {
    }

    public delegate void HttpContextEventHandler<TClient>(TClient client, HttpContextEventArgs e);
}
