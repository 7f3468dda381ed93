/*
 * Checks the standard HTTP output plug-in against a one-shot HttpListener on loopback. Post
 * configures HttpOutput with a URL and a timeout and sends the fixed JSON Body. PostTo serves a
 * single request with a chosen reply body, records what arrived, and returns the plug-in's parsed
 * HttpResponse. A reply with code 0 passes its code and msg through. A JSON reply with another
 * code, or an empty reply, gives -2. Non-JSON text or a refused connection gives -1.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using StandardHttpOutputPlugin;
using Xunit;

namespace Station.Tests.StandardHttpOutputPlugin
{
    public class HttpOutputTests
    {
        private const string Body = "{\"uuid\":\"IDX1\",\"packageId\":7,\"codeList\":[{\"codeValue\":\"A1\"}]}";

        /// <summary>
        /// Binding port 0 makes the system assign a free port; the probe is then stopped so
        /// HttpListener can take the number, and nothing holds the port in between.
        /// </summary>
        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        // HttpOutput set up as HttpProtocol.SetPluginConfig does, then posting as PluginDoOutputSync does.
        private static HttpResponse Post(int port)
        {
            HttpOutput http = new HttpOutput();
            // The URL ends with "/" so it matches the listener's prefix exactly.
            http.SetHttpParam(new ParamModel { HttpUrl = "http://127.0.0.1:" + port + "/", TimeOut = 5000 });
            string strResponse = null;
            return http.DoOutput(Body, ref strResponse, "application/json");
        }

        // Serves one request with the given reply and hands back "METHOD|content type|body".
        private static HttpResponse PostTo(string reply, out string request)
        {
            int port = FreePort();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            try
            {
                // The server runs on a pool thread because GetContext blocks until the plug-in's
                // request arrives, while Post runs on the test thread.
                Task<string> served = Task.Run(() =>
                {
                    HttpListenerContext ctx = listener.GetContext();
                    string got;
                    using (StreamReader sr = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    {
                        got = ctx.Request.HttpMethod + "|" + ctx.Request.ContentType + "|" + sr.ReadToEnd();
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes(reply);
                    // The length is set before the body is written; for the empty reply it is 0.
                    ctx.Response.ContentLength64 = bytes.Length;
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                    return got;
                });
                HttpResponse response = Post(port);
                // The server task gets at most 10 seconds, so a request that never arrives fails
                // the test instead of hanging, and Result rethrows anything the server thread
                // threw.
                Assert.True(served.Wait(10000));
                request = served.Result;
                return response;
            }
            finally
            {
                // Closing in finally frees the prefix even when Post or an assertion throws.
                listener.Close();
            }
        }

        [Fact]
        public void TheResultJsonIsPostedAndCodeZeroIsSuccess()
        {
            string request;
            HttpResponse response = PostTo("{\"code\":0,\"msg\":\"ok\"}", out request);

            Assert.Equal("POST|application/json|" + Body, request);
            Assert.Equal(0, response.code);
            Assert.Equal("ok", response.msg);
        }

        // -2 (protocol fail) keeps the server's msg for the status panel; -1 is what HttpProtocol shows as "Time out".
        [Theory]
        [InlineData("{\"code\":5,\"msg\":\"bad barcode\"}", -2, "bad barcode")]
        [InlineData("", -2, null)]
        [InlineData("<html>not json</html>", -1, null)]
        [InlineData(null, -1, null)]
        public void EveryOtherReplyMapsToACallerCode(string reply, int code, string msg)
        {
            string request;
            // A null reply means nothing listens on the port: the connection is refused.
            HttpResponse response = reply == null ? Post(FreePort()) : PostTo(reply, out request);

            Assert.Equal(code, response.code);
            Assert.Equal(msg, response.msg);
        }
    }
}
