/*
 * Tests the manager that remembers output codes and tells TCP clients whether a code is a repeat.
 * RefreshTcpInfo starts or stops a listening server from a TcpFilterConfig and returns 0 or -1.
 * AddCodeToHistory fills the memory, and RefreshRepeatInfo sets how many codes are kept and for
 * how long. DeInit runs in finally so the server is released whatever an assert did.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using CodeMasterCli.Model.Configs;
using CodeMasterCli.Model.JsonDataStruct;
using CodeMasterCli.Utils;
using Newtonsoft.Json;
using Xunit;

namespace Station.Tests.CodeMasterCli
{
    public class TcpFilterServerManagerTests
    {
        /// <summary>
        /// Binds to port 0 to learn a free port, then frees it for the manager; another process
        /// could take it before the manager binds.
        /// </summary>
        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static TcpFilterConfig Config(bool enable, int port, int count = 1000, int time = 600)
        {
            // The defaults of 1000 codes and 600 for the time are large enough that nothing ages
            // out during a test.
            return new TcpFilterConfig() { IsTcpServerEnable = enable, TcpServerPort = port, RepeatCount = count, RepeatTime = time };
        }

        [Fact]
        public void AClientLearnsWhichCodesTheStationAlreadyOutput()
        {
            TcpFilterServerManager manager = new TcpFilterServerManager();
            int port = FreePort();
            try
            {
                Assert.Equal(0, manager.RefreshTcpInfo(Config(true, port)));
                // As WindowsManger.SetResultInfo does for a fusion result (message 5505).
                FusionResult result = JsonConvert.DeserializeObject<FusionResult>(
                    "{\"CodeInfo\":{\"CodeResults\":[{\"CodeResult\":[{\"CodeValue\":\"A1\",\"CodeStatus\":\"OK\"},{\"CodeValue\":\"X9\",\"CodeStatus\":\"NG\"}]}]}}");
                // Only A1 has status OK in this result, so only A1 enters the history.
                manager.AddCodeToHistory(result.CodeInfo.GetAllCodeList());

                using (TcpClient client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, port);
                    client.ReceiveTimeout = 5000;
                    NetworkStream stream = client.GetStream();
                    // The lines end in CRLF and in a bare LF; the server must read each of them as
                    // one request.
                    byte[] request = Encoding.Default.GetBytes("A1\r\nX9\nB2\r\n");
                    stream.Write(request, 0, request.Length);

                    StreamReader reader = new StreamReader(stream, Encoding.Default);
                    // One answer line per request line, in order: A1 was output, so "1"; X9 was NG
                    // and B2 was never sent, so each gets "0".
                    Assert.Equal("1", reader.ReadLine());
                    Assert.Equal("0", reader.ReadLine());
                    Assert.Equal("0", reader.ReadLine());
                }
            }
            finally
            {
                manager.DeInit();
            }
        }

        [Theory]
        [InlineData(2, 600, "A", false)]
        [InlineData(2, 600, "B", true)]
        [InlineData(2, 600, "C", true)]
        [InlineData(0, 600, "C", false)]
        [InlineData(1000, 0, "C", false)]
        public void TheMemoryKeepsTheLatestCountOfCodesForTheRepeatTime(int count, int time, string code, bool repeat)
        {
            TcpFilterServerManager manager = new TcpFilterServerManager();
            manager.RefreshRepeatInfo(count, time);
            // The empty entry is skipped: with count 2 the memory keeps B and C, not "" and C, so
            // A is no repeat. With count 0 nothing is kept, and with time 0 nothing is a repeat
            // either.
            manager.AddCodeToHistory(new List<string> { "A", "B", "", "C" });

            Assert.Equal(repeat, manager.IsRepeatCode(code));
        }

        [Fact]
        public void ABusyPortIsReportedAndDisablingClosesTheServer()
        {
            // Bound to IPAddress.Any and held open until finally, so the manager cannot bind the
            // same port.
            TcpListener other = new TcpListener(IPAddress.Any, 0);
            other.Start();
            int busyPort = ((IPEndPoint)other.LocalEndpoint).Port;
            TcpFilterServerManager manager = new TcpFilterServerManager();
            try
            {
                // A port that is already in use makes RefreshTcpInfo return -1 instead of
                // throwing.
                Assert.Equal(-1, manager.RefreshTcpInfo(Config(true, busyPort)));

                int port = FreePort();
                Assert.Equal(0, manager.RefreshTcpInfo(Config(true, port)));
                // Disabling on the same port returns 0 and closes the listener, so the connect
                // below is refused.
                Assert.Equal(0, manager.RefreshTcpInfo(Config(false, port)));
                using (TcpClient client = new TcpClient())
                {
                    Assert.ThrowsAny<SocketException>(() => client.Connect(IPAddress.Loopback, port));
                }
            }
            finally
            {
                other.Stop();
                manager.DeInit();
            }
        }
    }
}
