extern alias HttpNative;

using System;
using System.Runtime.InteropServices;
using System.Text;
using HttpNative::HttpOutputPlugin;
using Xunit;

namespace Station.Tests.HttpOutputPlugin
{
    public class HttpOutPutManagerTests
    {
        // HttpModule.dll hands its post reply back as a NUL-terminated UTF-8 buffer; no buffer reads as
        // an empty reply, which HttpProtocol counts as TIMEOUT.
        [Fact]
        public void TheNativeReplyIsReadAsUtf8UpToTheFirstNul()
        {
            HttpOutPutManager http = new HttpOutPutManager();
            byte[] reply = Encoding.UTF8.GetBytes("{\"message\":\"已上传 ok\"}\0garbage");
            IntPtr buffer = Marshal.AllocHGlobal(reply.Length);
            try
            {
                Marshal.Copy(reply, 0, buffer, reply.Length);

                Assert.Equal("{\"message\":\"已上传 ok\"}", http.MarshalNativeToManaged(buffer));
                Assert.Equal("", http.MarshalNativeToManaged(IntPtr.Zero));
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
