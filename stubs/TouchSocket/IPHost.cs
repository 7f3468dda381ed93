// Stand-in for TouchSocket's IPHost (TouchSocket.Sockets): an "ip:port" listen address.
namespace TouchSocket.Sockets
{
    public class IPHost
    {
        public IPHost(string host)
        {
            int index = host.LastIndexOf(':');
            Host = host.Substring(0, index);
            Port = int.Parse(host.Substring(index + 1));
        }

        internal string Host { get; }

        internal int Port { get; }
    }
}
