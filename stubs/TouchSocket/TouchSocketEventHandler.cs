// Stand-in for TouchSocket's connection event delegate (TouchSocket.Core): (client, e), as the Connecting/Connected/Disconnected handlers take it.
using System;

namespace TouchSocket.Core
{
    public delegate void TouchSocketEventHandler<TClient>(TClient client, EventArgs e);
}
