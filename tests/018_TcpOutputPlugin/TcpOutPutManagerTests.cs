/*
 * Drives TcpOutPutManager over real loopback sockets in both roles, with a recording owner
 * standing in for the plugin. The owner keeps every byte given to TCPRecvData and every status
 * code given to TCPStatusChanged in concurrent queues. Tests poll those queues through WaitFor, so
 * they never assume when a callback runs. Each test calls TCPInit and then TCPSetEventCallback
 * before binding or connecting. Each ends with TCPDeInit inside finally, so a failed assertion
 * still tears the link down.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;
using ZalraFen.TcpPlugin.CTcpDefine;

namespace Station.Tests.WeightReceivePlugin1
{
    /// <summary>
    /// The TCP link shared by 015 and 018, as their TcpProtocol drives it: TCPInit, TCPSetEventCallback,
    /// then TCPBinding (server) or SetReconnect (client). State codes are read back as the status
    /// window reads them, through CTcpErrorCode.ConvertWSA2View.
    /// </summary>
    public class TcpOutPutManagerTests
    {
        /// <summary>
        /// Passed as the optional object type to TCPInit; the client test checks that the same
        /// value comes back through manager.ObjType during a status callback.
        /// </summary>
        private enum LinkKind { Plc, Output }

        private class Owner : ITcpOutPutOwner
        {
            public readonly ConcurrentQueue<byte> Received = new ConcurrentQueue<byte>();
            public readonly ConcurrentQueue<long> Codes = new ConcurrentQueue<long>();
            /// <summary>
            /// Overwritten on every status callback, so it holds the type seen on the latest one.
            /// </summary>
            public Enum ObjType;

            public void TCPRecvData(TcpOutPutManager manager, byte[] data, int length)
            {
                // Only the first length bytes count as received; anything past them in data is
                // ignored.
                for (int i = 0; i < length; i++)
                {
                    Received.Enqueue(data[i]);
                }
            }

            public void TCPStatusChanged(TcpOutPutManager manager, long code)
            {
                ObjType = manager.ObjType;
                Codes.Enqueue(code);
            }

            public string ReceivedText(int count)
            {
                Assert.True(WaitFor(() => Received.Count >= count), "bytes not handed on");
                return new string(Received.Select(b => (char)b).ToArray());
            }

            public bool Reported(long code)
            {
                return WaitFor(() => Codes.Contains(code));
            }

            public string LastState(long code)
            {
                // Waits until code appears, then translates the most recent code rather than code
                // itself, so the assertion also checks that nothing was reported after it.
                Assert.True(Reported(code), "code " + code + " not reported");
                return CTcpErrorCode.ConvertWSA2View(Codes.Last());
            }
        }

        private static bool WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Polls every 10 ms for up to 5 s. The final call re-evaluates the condition, so one
            // that turns true at the deadline still passes. On timeout it returns false instead of
            // throwing, leaving the caller to assert.
            while (!condition() && watch.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(10);
            }
            return condition();
        }

        private static int FreePort()
        {
            // Port 0 lets the OS pick an unused port, which is read back and released so the
            // manager can bind it later.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static string Read(Socket socket, int count)
        {
            // Receive may return fewer bytes than asked, so the loop accumulates until count
            // arrive. The timeout turns a missing reply into a SocketException after 5 s instead
            // of a hang.
            socket.ReceiveTimeout = 5000;
            byte[] buffer = new byte[count];
            int got = 0;
            while (got < count)
            {
                got += socket.Receive(buffer, got, count - got, SocketFlags.None);
            }
            return new string(buffer.Select(b => (char)b).ToArray());
        }

        [Fact]
        public void AsServerItSendsToItsClientHandsOnWhatItSendsAndReportsItLeaving()
        {
            int port = FreePort();
            Owner owner = new Owner();
            TcpOutPutManager manager = new TcpOutPutManager();
            // The first argument picks the role: 1 means server, followed by TCPBinding. The
            // client test passes 0 and follows with SetReconnect.
            manager.TCPInit(1, port, "127.0.0.1", owner);
            manager.TCPSetEventCallback();
            try
            {
                Assert.Equal(0, manager.TCPBinding());
                Assert.Equal("tcp_sever_noclient", owner.LastState(20000));
                // With no client connected yet, a send is refused with -1.
                Assert.Equal(-1, manager.TCPSendMsg(new byte[] { 0x41 }, 1));

                using (Socket client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    client.Connect(IPAddress.Loopback, port);
                    Assert.True(owner.Reported(0));
                    Assert.True(manager.m_bIsConnect);

                    byte[] frame = { 0x02, 0x41, 0x31, 0x03, 0x00 };
                    // The frame holds five bytes but length 4 is passed, so only the first four
                    // must reach the client and the trailing 0x00 must not.
                    Assert.Equal(0, manager.TCPSendMsg(frame, 4));
                    Assert.Equal("\u0002A1\u0003", Read(client, 4));

                    client.Send(new byte[] { 0x02, 0x35, 0x36, 0x03 });
                    Assert.Equal("\u000256\u0003", owner.ReceivedText(4));
                    client.Shutdown(SocketShutdown.Both);
                }
                // Shutting down the client end must produce code 20004 and clear m_bIsConnect.
                Assert.Equal("tcp_sever_disconnect", owner.LastState(20004));
                Assert.False(manager.m_bIsConnect);
            }
            finally
            {
                manager.TCPDeInit();
            }
            // Once TCPDeInit has run, sends report TCPMANAGER_NO_FIND_HANDLE rather than the -1
            // seen while merely unconnected.
            Assert.Equal(TcpDLLOutPut.TCPMANAGER_NO_FIND_HANDLE, manager.TCPSendMsg(new byte[] { 0x41 }, 1));
        }

        [Fact]
        public void AsClientItSendsToTheServerHandsOnItsRepliesAndReconnectsAfterLosingIt()
        {
            // The listener exists before SetReconnect so the client has something to reach;
            // AcceptSocket then blocks until the manager connects.
            TcpListener server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            int port = ((IPEndPoint)server.LocalEndpoint).Port;
            Owner owner = new Owner();
            TcpOutPutManager manager = new TcpOutPutManager();
            manager.TCPInit(0, port, "127.0.0.1", owner, LinkKind.Output);
            manager.TCPSetEventCallback();
            try
            {
                Assert.Equal(0, manager.SetReconnect());
                Assert.Equal(LinkKind.Output, owner.ObjType);
                using (Socket peer = server.AcceptSocket())
                {
                    Assert.Equal(0, manager.TCPSendMsg(new byte[] { 0x48, 0x42 }, 2));
                    Assert.Equal("HB", Read(peer, 2));

                    peer.Send(new byte[] { 0x02, 0x37, 0x03 });
                    Assert.Equal("\u00027\u0003", owner.ReceivedText(3));
                    peer.Shutdown(SocketShutdown.Both);
                }
                Assert.Equal("tcp_client_error", owner.LastState(20003));

                // The reconnect thread comes back on its own while the server still listens.
                using (Socket again = server.AcceptSocket())
                {
                    // Requires a new 0 as the latest code, not just the 0 from the first
                    // connection still in the queue, so the reconnect itself is confirmed.
                    Assert.True(WaitFor(() => manager.m_bIsConnect && owner.Codes.Last() == 0));
                    Assert.Equal(0, manager.TCPSendMsg(new byte[] { 0x4F, 0x4B }, 2));
                    Assert.Equal("OK", Read(again, 2));
                }
            }
            finally
            {
                manager.TCPDeInit();
                server.Stop();
            }
        }

        [Theory]
        [InlineData(0, "refused", 10061, "tcp_client_error")]
        [InlineData(1, "in use", 10048, "tcp_sever_sorterror")]
        [InlineData(1, "bad address", 10049, "tcp_sever_iperror")]
        public void AFailedConnectOrBindReturnsAndReportsItsWinsockCode(int tcpType, string fault, long code, string text)
        {
            TcpListener holder = new TcpListener(IPAddress.Loopback, 0);
            holder.Start();
            int port = ((IPEndPoint)holder.LocalEndpoint).Port;
            if (fault == "refused")
            {
                holder.Stop();
            }
            Owner owner = new Owner();
            TcpOutPutManager manager = new TcpOutPutManager();
            manager.TCPInit(tcpType, port, fault == "bad address" ? "300.0.0.1" : "127.0.0.1", owner);
            manager.TCPSetEventCallback();
            try
            {
                // The Winsock code must appear three ways: as the return value, in WSACode, and
                // through the status callback.
                Assert.Equal(code, tcpType == 1 ? manager.TCPBinding() : manager.SetReconnect());
                Assert.Equal(code, manager.WSACode);
                Assert.Equal(text, owner.LastState(code));
                Assert.False(manager.m_bIsConnect);
                Assert.Equal(-1, manager.TCPSendMsg(new byte[] { 0x41 }, 1));
            }
            finally
            {
                manager.TCPDeInit();
                holder.Stop();
            }
        }
    }
}
