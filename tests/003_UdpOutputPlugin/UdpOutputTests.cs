/*
 * Checks the UDP output plug-in over loopback. A result is formatted into text, the plug-in is
 * pointed at a local listener, and the listener must receive exactly that text as one datagram. A
 * theory then expects -1 from DoOutput when no destination is set, when the address is unparsable,
 * or when the socket has been closed by DeInit. Each test calls DeInit in a finally block, so the
 * plug-in's socket is released even when an assertion throws.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using IPluginProtocol;
using ProtocolStruct;
using UdpOutputPlugin;
using Xunit;

namespace Station.Tests.UdpOutputPlugin
{
    public class UdpOutputTests
    {
        [Fact]
        public void TheFormattedResultArrivesAsOneDatagram()
        {
            // Port 0 makes the system pick a free loopback port, which is read back from
            // LocalEndPoint below.
            using (UdpClient listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // With a 5-second receive timeout, Receive throws instead of hanging the run if no
                // datagram arrives.
                listener.Client.ReceiveTimeout = 5000;
                int port = ((IPEndPoint)listener.Client.LocalEndPoint).Port;

                // The text is built as UdpProtocol.FormatOutputStr builds it: FormatData, then FormatBinary over the whole.
                FusionResult result = new FusionResult();
                result.WeightInfo.WeightValue = 1250;
                FusionDataFormat format = new FusionDataFormat();
                // The template fills {code} with "A1;B2" and {weight} with 1250, and FormatBinary
                // turns {0x0D}{0x0A} into CR LF, which gives "A1;B2|1250\r\n".
                string text = format.FormatBinary(format.FormatData(result, "A1;B2", "{code}|{weight}{0x0D}{0x0A}", ";", "", "NoRead"));

                UdpOutput udpOutput = new UdpOutput();
                try
                {
                    Assert.Equal(0, udpOutput.SetDstIpAndPort("127.0.0.1", port));
                    Assert.Equal(0, udpOutput.DoOutput(text));

                    IPEndPoint from = null;
                    // The whole expected text must come back in this single Receive, decoded with
                    // Encoding.Default.
                    Assert.Equal("A1;B2|1250\r\n", Encoding.Default.GetString(listener.Receive(ref from)));
                }
                finally
                {
                    udpOutput.DeInit();
                }
            }
        }

        [Theory]
        [InlineData("no destination")]
        [InlineData("bad address")]
        [InlineData("socket closed")]
        public void AnUnusableDestinationOrSocketGivesMinusOne(string fault)
        {
            UdpOutput udpOutput = new UdpOutput();
            try
            {
                // Only the fault under test is set up; for "no destination", DoOutput runs on a
                // fresh plug-in that has no address set.
                if (fault == "bad address")
                {
                    // 300 is outside the 0–255 range of an IPv4 octet, so the address is expected
                    // to be refused with -1.
                    Assert.Equal(-1, udpOutput.SetDstIpAndPort("300.0.0.1", 2000));
                }
                if (fault == "socket closed")
                {
                    udpOutput.SetDstIpAndPort("127.0.0.1", 2000);
                    // The socket is closed before the send; the finally block then calls DeInit a
                    // second time, so a repeated DeInit must not throw.
                    udpOutput.DeInit();
                }

                Assert.Equal(-1, udpOutput.DoOutput("A1"));
            }
            finally
            {
                udpOutput.DeInit();
            }
        }
    }
}
