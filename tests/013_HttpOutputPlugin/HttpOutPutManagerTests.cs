/*
 * Tests the HttpOutPutManager behind the HttpNew alias against a single-request HttpListener on
 * loopback. Serve picks a free port and answers one request on a pool thread with a chosen status,
 * body and delay, while the test thread runs the send delegate. It returns the client's reply
 * string and a Seen record of the method, path and query, content type, selected headers and raw
 * body bytes. The tests cover POST with a body, custom headers and Basic authorization, restricted
 * template headers, multipart bodies, GET without a body, and null replies on timeout, error
 * status or refused connection.
 */
extern alias HttpNew;

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using HttpNew::HttpOutputPlugin;
using Xunit;

namespace Station.Tests.HttpOutputPlugin_New
{
    public class HttpOutPutManagerTests
    {
        /// <summary>
        /// Holds what the server received; it is filled on the server thread and read only after
        /// the task completes.
        /// </summary>
        private class Seen
        {
            public string Method, Url, ContentType, Authorization, Sign, Accept, UserAgent;
            public byte[] Body;
        }

        /// <summary>
        /// Binding port 0 makes the system pick a free loopback port, which is released so
        /// HttpListener can take it.
        /// </summary>
        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        // Serves one request on 127.0.0.1 with the given status and reply (after delayMs), runs send
        // against the base URL and hands back what the server saw.
        private static string Serve(int status, string reply, int delayMs, Func<string, string> send, out Seen seen)
        {
            int port = FreePort();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            try
            {
                Task<Seen> served = Task.Run(() =>
                {
                    HttpListenerContext ctx = listener.GetContext();
                    // Headers are read by name, and a header the client did not send comes back
                    // null; the form-data test relies on this for Authorization.
                    Seen got = new Seen
                    {
                        Method = ctx.Request.HttpMethod,
                        Url = ctx.Request.Url.PathAndQuery,
                        ContentType = ctx.Request.ContentType,
                        Authorization = ctx.Request.Headers["Authorization"],
                        Sign = ctx.Request.Headers["X-Sign"],
                        Accept = ctx.Request.Headers["Accept"],
                        UserAgent = ctx.Request.UserAgent,
                    };
                    using (MemoryStream ms = new MemoryStream())
                    {
                        // The body is copied as bytes rather than text, so binary file parts can
                        // be compared exactly.
                        ctx.Request.InputStream.CopyTo(ms);
                        got.Body = ms.ToArray();
                    }
                    // Sleeping after the request is read and before the reply lets the timeout
                    // case make the client give up first.
                    Thread.Sleep(delayMs);
                    try
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(reply);
                        ctx.Response.StatusCode = status;
                        ctx.Response.ContentLength64 = bytes.Length;
                        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        ctx.Response.Close();
                    }
                    catch (Exception)
                    {
                        // The client has given up already (timeout).
                    }
                    return got;
                });
                // Requests go to the /up path, which the tests check through seen.Url.
                string response = send("http://127.0.0.1:" + port + "/up");
                // The server task is joined with a 10-second limit, and Result rethrows anything
                // the server thread threw.
                Assert.True(served.Wait(10000));
                seen = served.Result;
                return response;
            }
            finally
            {
                listener.Close();
            }
        }

        // As HttpProtocol.HttpSendMsg posts a JSON body (DataType 0) with a header template and Authorization on.
        [Fact]
        public void PostSendsBodyHeadersAndAuthorizationAndReturnsTheReply()
        {
            HttpOutPutManager http = new HttpOutPutManager(null);
            // The credential text is Base64-encoded here; the server must see it as "Basic "
            // followed by that text.
            string auth = Convert.ToBase64String(Encoding.Default.GetBytes("bh:user:pw"));
            Dictionary<string, string> headers = new Dictionary<string, string> { { "X-Sign", "ABC123" } };
            Seen seen;

            // The query keeps its percent-encoding "%C3%A9", and the server must see the same path
            // and query.
            string reply = Serve(200, "{\"resultCode\":\"200\",\"message\":\"ok\"}", 0,
                url => http.HttpPostMsg(url + "?a=1&b=%C3%A9", "{\"code\":\"A1\",\"weight\":1.5}", "application/json", auth, true, 5000, headers, new List<byte[]>()),
                out seen);

            Assert.Equal("{\"resultCode\":\"200\",\"message\":\"ok\"}", reply);
            Assert.Equal("POST", seen.Method);
            Assert.Equal("/up?a=1&b=%C3%A9", seen.Url);
            Assert.Equal("application/json", seen.ContentType);
            Assert.Equal("ABC123", seen.Sign);
            Assert.Equal("Basic " + auth, seen.Authorization);
            // The body is decoded as UTF-8 to compare it with the JSON text that was sent.
            Assert.Equal("{\"code\":\"A1\",\"weight\":1.5}", Encoding.UTF8.GetString(seen.Body));
        }

        // A header row named like a restricted header (Accept, User-Agent) no longer makes the send
        // fail: it goes through its request property and reaches the server.
        [Fact]
        public void PostSendsRestrictedHeadersOfTheTemplate()
        {
            HttpOutPutManager http = new HttpOutPutManager(null);
            // Both names are restricted headers, and the server must still receive their values.
            Dictionary<string, string> headers = new Dictionary<string, string> { { "Accept", "application/json" }, { "User-Agent", "Station/1.0" } };
            Seen seen;

            string reply = Serve(200, "ok", 0,
                url => http.HttpPostMsg(url, "code=A1", "application/x-www-form-urlencoded", "", false, 5000, headers, new List<byte[]>()),
                out seen);

            Assert.Equal("ok", reply);
            Assert.Equal("application/json", seen.Accept);
            Assert.Equal("Station/1.0", seen.UserAgent);
        }

        // Form-data (DataType 3): the text parts go first, then the file part header, the file bytes
        // and the closing boundary, byte for byte; no Authorization header unless asked for.
        [Fact]
        public void FormDataSendsTheTextPartsThenTheRawFileParts()
        {
            HttpOutPutManager http = new HttpOutPutManager(null);
            // A fixed boundary lets the expected body be built byte for byte.
            string boundary = "qwwg-1";
            string text = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"code\"\r\n\r\nA1\r\n";
            // The file bytes include 0x00 and 0xFF, which are not valid UTF-8 text, so the body
            // only matches if the parts are written raw.
            byte[] file = { 0x89, 0x50, 0x4E, 0x47, 0x00, 0xFF };
            List<byte[]> parts = new List<byte[]>
            {
                Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition:form-data; name=\"img\";filename=\"over.png\"\r\n\r\n"),
                file,
                Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n"),
            };
            Seen seen;

            string reply = Serve(200, "ok", 0,
                url => http.HttpPostMsg(url, text, "multipart/form-data;charset=UTF-8;boundary=" + boundary, "", false, 5000, new Dictionary<string, string>(), parts),
                out seen);

            // The expected body is the UTF-8 text followed by each part in list order.
            List<byte> expected = new List<byte>(Encoding.UTF8.GetBytes(text));
            parts.ForEach(expected.AddRange);
            Assert.Equal("ok", reply);
            Assert.Equal("multipart/form-data;charset=UTF-8;boundary=" + boundary, seen.ContentType);
            // With the authorization flag false and an empty credential, the server must see no
            // Authorization header.
            Assert.Null(seen.Authorization);
            Assert.Equal(expected.ToArray(), seen.Body);
        }

        // GET (UploadType 1): the query is in the URL, no body is sent.
        [Fact]
        public void GetSendsTheQueryAndReturnsTheReply()
        {
            HttpOutPutManager http = new HttpOutPutManager(null);
            Seen seen;

            string reply = Serve(200, "{\"resultCode\":\"200\"}", 0, url => http.HttpGetMsg(url + "?code=A1", 5000), out seen);

            Assert.Equal("{\"resultCode\":\"200\"}", reply);
            Assert.Equal("GET", seen.Method);
            Assert.Equal("/up?code=A1", seen.Url);
            // The server's copy of the body is an empty array when GET sends none.
            Assert.Empty(seen.Body);
        }

        // HttpProtocol counts a null reply as HTTP_FAIL: a reply later than the timeout, an error
        // status and a port nobody listens on all give null.
        [Theory]
        [InlineData("timeout")]
        [InlineData("error status")]
        [InlineData("refused")]
        public void NoUsableReplyGivesNull(string fault)
        {
            HttpOutPutManager http = new HttpOutPutManager(null);
            // The timeout of 500 is far below the 3000 ms server delay used in the timeout case.
            Func<string, string> post = url => http.HttpPostMsg(url, "code=A1", "application/x-www-form-urlencoded", "", false, 500, new Dictionary<string, string>(), new List<byte[]>());
            Seen seen;

            // The refused case posts to a free port with no listener and leaves seen unassigned.
            // The timeout case answers status 200 after a 3-second delay, and the error case
            // answers status 500 at once.
            string reply = fault == "refused"
                ? post("http://127.0.0.1:" + FreePort() + "/up")
                : Serve(fault == "timeout" ? 200 : 500, "{\"resultCode\":\"200\"}", fault == "timeout" ? 3000 : 0, post, out seen);

            Assert.Null(reply);
        }
    }
}
