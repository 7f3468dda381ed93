/*
 * Checks that the car-id plug-in's UDP receiver keeps listening after its debug callback throws
 * while a datagram is handled. Two single-byte datagrams go to a port the plug-in listens on, and
 * the callback throws on its first call. The second message must still arrive and contain "02".
 */
extern alias CarId;

using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CarId::TcpOutputPluginWithCarId;
using IPluginProtocol;
using Xunit;

namespace Station.Tests.TcpOutputPluginWithCarId
{
    public class UdpCarIdReceiveTests
    {
        [Fact]
        public void AFailedDatagramDoesNotEndListening()
        {
            int port;
            // A throwaway UdpClient on port 0 finds a free port and is disposed, so the plug-in
            // can bind the same port.
            using (UdpClient probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            }
            // The test thread blocks on this collection until the callback adds messages to it.
            BlockingCollection<string> received = new BlockingCollection<string>();
            int calls = 0;
            UdpOutput udp = new UdpOutput();
            // The first datagram fails while it is handled; the second must still arrive.
            udp.SetDebugInfoCallback((type, msg) =>
            {
                received.Add(msg);
                // Interlocked keeps the count exact if the callback runs on another thread.
                if (Interlocked.Increment(ref calls) == 1)
                {
                    throw new InvalidOperationException("handling failed");
                }
            });
            try
            {
                Assert.Equal(0, udp.SetIPAndPort("127.0.0.1", port));
                using (UdpClient sender = new UdpClient())
                {
                    sender.Send(new byte[] { 0x01 }, 1, "127.0.0.1", port);
                    sender.Send(new byte[] { 0x02 }, 1, "127.0.0.1", port);
                }
                string msg;
                // Each TryTake waits up to 10 seconds; the second message taken must contain "02".
                Assert.True(received.TryTake(out msg, 10000));
                Assert.True(received.TryTake(out msg, 10000));
                Assert.Contains("02", msg);
            }
            finally
            {
                udp.DeInit();
            }
        }
    }
}
