// Stand-in for TouchSocket's ServerState (TouchSocket.Sockets).
namespace TouchSocket.Sockets
{
    public enum ServerState
    {
        None,
        Running,
    }
}
