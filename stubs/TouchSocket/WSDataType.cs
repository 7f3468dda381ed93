// Stand-in for TouchSocket's WSDataType (TouchSocket.Http.WebSockets): the frame opcodes of RFC 6455.
namespace TouchSocket.Http.WebSockets
{
    public enum WSDataType
    {
        Cont = 0,
        Text = 1,
        Binary = 2,
        Close = 8,
        Ping = 9,
        Pong = 10,
    }
}
