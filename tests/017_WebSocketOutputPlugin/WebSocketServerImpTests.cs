using WebSocketOutputPlugin;
using Xunit;

namespace Station.Tests.WebSocketOutputPlugin
{
    // WebSocketServerImp's sending and receiving methods call WebSocketProtocol, whose window fields need WPF,
    // so Mono cannot compile them: the loopback job is checked by building only. What loads without WPF is tested here.
    public class WebSocketServerImpTests
    {
        [Theory]
        [InlineData("fresh", 0, false)]
        [InlineData("cleared", 0, true)]
        [InlineData("cleared", 1, false)]
        public void OnlyAChangedEndpointIsRestarted(string state, int webSocketType, bool unchanged)
        {
            WebSocketServerImp imp = new WebSocketServerImp();
            if (state == "cleared")
            {
                imp.BussinessClear();
            }

            ParamModel model = new ParamModel { WSIpAddress = "", WSPort = 7879, WSUrl = "", WebSocketType = webSocketType };

            // A fresh manager has no mode yet, so the first SetWebSocketParam always starts the endpoint.
            Assert.Equal(unchanged, imp.WsConfigIsNotChange(model));
        }
    }
}
