// Stand-in for TouchSocket's TouchSocketConfig (TouchSocket.Core): keeps the listen/remote address and the plugin settings for Setup.
using System;
using TouchSocket.Sockets;

namespace TouchSocket.Core
{
    public class TouchSocketConfig
    {
        internal IPHost[] ListenIPHosts { get; private set; }

        internal string RemoteIPHost { get; private set; }

        internal PluginsManager Plugins { get; } = new PluginsManager();

        /// <summary>
        /// Plugins are always on here; kept so the call chain reads as before.
        /// </summary>
        public TouchSocketConfig UsePlugin()
        {
            return this;
        }

        public TouchSocketConfig SetListenIPHosts(IPHost[] hosts)
        {
            ListenIPHosts = hosts;
            return this;
        }

        /// <summary>
        /// For the WebSocket client this is the whole ws:// url.
        /// </summary>
        public TouchSocketConfig SetRemoteIPHost(string url)
        {
            RemoteIPHost = url;
            return this;
        }

        public TouchSocketConfig ConfigurePlugins(Action<PluginsManager> action)
        {
            action?.Invoke(Plugins);
            return this;
        }
    }
}
