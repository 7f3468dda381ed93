/*
 * Drives the UDP and TCP output classes over loopback and checks that the peer receives the bytes
 * of the string handed to DoOutput, encoded with Encoding.Default. In the UDP test a bound
 * listener is the receiver. In the TCP test TcpOutput acts as a server that a test client connects
 * to, and the test polls until the output reports "OK".
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CodeMasterCli.Model.Output;
using Xunit;

namespace Station.Tests.CodeMasterCli
{
    public class OutputTransportTests
    {
        [Fact]
        public void TheUdpOutputSendsOneAnsiDatagram()
        {
            // Port 0 lets the system pick a free port, which is then read back from LocalEndPoint.
            using (UdpClient listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // Without a timeout a lost datagram would block Receive forever; with it, Receive
                // throws after 5 s.
                listener.Client.ReceiveTimeout = 5000;
                int port = ((IPEndPoint)listener.Client.LocalEndPoint).Port;
                UdpOutput output = new UdpOutput();
                try
                {
                    Assert.Equal(0, output.SetDstIpAndPort("127.0.0.1", port));
                    Assert.Equal("OK", output.DoOutput("A1;B2"));
                    IPEndPoint from = null;
                    Assert.Equal("A1;B2", Encoding.Default.GetString(listener.Receive(ref from)));
                    // An octet above 255 is no valid IPv4 address, so setting it is expected to
                    // fail with -1.
                    Assert.Equal(-1, output.SetDstIpAndPort("300.0.0.1", port));
                }
                finally
                {
                    output.DeInit();
                }
            }
        }

        [Fact]
        public void TheTcpServerOutputReachesAConnectedClient()
        {
            // Binding to port 0 and stopping at once finds a free port for the server; another
            // process could still take it in between.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            TcpOutput output = new TcpOutput(1, "127.0.0.1", port);
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, port);
                    client.ReceiveTimeout = 5000;
                    // The server takes the client on its accept callback; until then a send
                    // reaches nobody and reports FAILED.
                    string status = "FAILED";
                    // Up to 50 tries 100 ms apart, about 5 s in all, before the test gives up.
                    for (int i = 0; i < 50 && status != "OK"; i++)
                    {
                        Thread.Sleep(100);
                        status = output.DoOutput("A1");
                    }
                    Assert.Equal("OK", status);
                    byte[] buffer = new byte[64];
                    // A single Read may return fewer bytes than were sent; two bytes are expected
                    // to arrive in one piece.
                    int len = client.GetStream().Read(buffer, 0, buffer.Length);
                    Assert.Equal("A1", Encoding.Default.GetString(buffer, 0, len));
                }
            }
            finally
            {
                output.CloseAll();
            }
        }
    }
}
