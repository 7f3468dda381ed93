// Stand-in for TouchSocket's ITcpClientBase (TouchSocket.Sockets): the peer a received frame came from.
namespace TouchSocket.Sockets
{
    public interface ITcpClientBase
    {
        string IP { get; }

        int Port { get; }

        void Close(string msg);
    }
}
