/*
 * Sends output strings over TCP, either as a client that keeps reconnecting to one server or as a
 * server that pushes each string to every connected client. The constructor picks the mode. In
 * client mode a background thread connects and reconnects; in server mode the class binds, listens
 * and accepts asynchronously, starting one receive thread per client that only notices when that
 * client disconnects. DoOutput writes to the current client socket or to a copy of the client
 * list. All these threads share the m_bExit flag, and CloseAll sets it before closing sockets so
 * the loops and the accept callback stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using CodeMasterCli.Utils;

namespace CodeMasterCli.Model.Output
{
    public class TcpOutput
    {
        /// <summary>
        /// This is the backlog passed to Listen: how many pending connections the server queues
        /// before they are accepted.
        /// </summary>
        private const int m_nMaxClientNum = 100;
        private Socket m_cTcpServer;
        /// <summary>
        /// Replaced with a fresh socket on every reconnect attempt, so other code must read the
        /// field each time rather than keep a reference.
        /// </summary>
        private Socket m_cTcpClient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        private IPEndPoint m_ipDst;
        private Thread m_tReConnect;
        /// <summary>
        /// Set only by CloseAll and never cleared, so an instance cannot be restarted after
        /// closing.
        /// </summary>
        private bool m_bExit = false;
        private List<Socket> m_lClientList = new List<Socket>();

        /// <summary>
        /// Any value other than 0 or 1 makes the constructor do nothing and makes DoOutput return
        /// "FAILED".
        /// </summary>
        private int _tcpType = 0;  // 0-Client, 1-Server

        public void CloseAll()
        {
            try
            {
                // Setting the flag first makes the accept callback skip posting a new accept; that
                // callback fires with an exception when the listening socket closes. It also ends
                // the reconnect and receive loops.
                m_bExit = true;
                foreach (Socket item in m_lClientList.ToArray())
                {
                    // Disconnecting a client makes its blocking Receive return or throw, so its
                    // receive thread removes it and exits.
                    item.Disconnect(true);
                }
                SafeClose(m_cTcpServer);
                InterruptReConnect();
                SafeClose(m_cTcpClient);
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
            }
        }

        private void InterruptReConnect()
        {
            try
            {
                if (m_tReConnect != null)
                {
                    // Interrupt wakes the thread from Thread.Sleep, Abort then ends it, and Join
                    // waits for it to finish, so the client socket closed next is not replaced
                    // afterwards.
                    m_tReConnect.Interrupt();
                    m_tReConnect.Abort();
                    m_tReConnect.Join();
                }
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
            }
        }

        public TcpOutput(int nType, string strIp, int nPort)
        {
            SingleInstance<Logger>.GetInstance().log.DebugFormat("[type={0},ip={1},port={2}] Init tcp.", nType, strIp, nPort);
            // IPAddress.Parse throws on an invalid address, and that exception leaves the
            // constructor unhandled.
            m_ipDst = new IPEndPoint(System.Net.IPAddress.Parse(strIp), nPort);
            _tcpType = nType;

            if (nType == 0) 
            {
                ConnectToServer();
            }

            if (nType == 1) // bind, listen, accept
            {
                try
                {
                    m_cTcpServer = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    m_cTcpServer.Bind(m_ipDst);
                    m_cTcpServer.Listen(m_nMaxClientNum);
                    // The listening socket is passed as state, so AsyncCallback can complete the
                    // accept and post the next one.
                    m_cTcpServer.BeginAccept(new AsyncCallback(AsyncCallback), m_cTcpServer);

                }
                catch (Exception e)
                {
                    SingleInstance<Logger>.GetInstance().log.Error(e);
                }
            }
        }

        /// <summary>
        /// Starts the reconnect thread at most once, and only while not connected. Returns the
        /// current state, which is usually false right after the thread starts because connecting
        /// happens in the background.
        /// </summary>
        public bool ConnectToServer()
        {
            if (!m_cTcpClient.Connected && m_tReConnect == null)
            {
                m_tReConnect = new Thread(ReConnectToServer);
                m_tReConnect.Start();
            }
            return m_cTcpClient.Connected;
        }

        private void ReConnectToServer()
        {
            try
            {
                while (!m_bExit) // if disconnected, reconnect every 100 ms
                {
                    if (!m_cTcpClient.Connected)
                    {
                        SingleInstance<Logger>.GetInstance().log.DebugFormat("[ip={0}] Connect To Server.", m_ipDst.ToString());
                        try
                        {
                            // The old socket is closed and a new one created, because a socket
                            // whose connection failed or dropped cannot be connected again.
                            // Connect blocks until it succeeds or throws; a failure is logged and
                            // retried after the next sleep.
                            m_cTcpClient.Close();
                            m_cTcpClient = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                            m_cTcpClient.Connect(m_ipDst.Address, m_ipDst.Port);
                            GetData();
                        }
                        catch (Exception e)
                        {
                            SingleInstance<Logger>.GetInstance().log.Error(e);
                        }
                    }

                    Thread.Sleep(100);
                }
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
            }
        }

        private byte[] GetData()
        {
            UInt32 uValue = 0; 
            // Marshal.SizeOf of a UInt32 is 4, so the buffer is 12 bytes holding the ints 1, 1000
            // and 1000 at offsets 0, 4 and 8, in the machine's byte order.
            byte[] data=new byte[System.Runtime.InteropServices.Marshal.SizeOf(uValue)*3];
            BitConverter.GetBytes(1).CopyTo(data, 0); 
            BitConverter.GetBytes(1000).CopyTo(data, System.Runtime.InteropServices.Marshal.SizeOf(uValue));
            BitConverter.GetBytes(1000).CopyTo(data, System.Runtime.InteropServices.Marshal.SizeOf(uValue)*2); 
            return data;
        }

        /// <summary>
        /// Runs on a thread-pool thread when a connection is accepted or the pending accept fails.
        /// </summary>
        private void AsyncCallback(IAsyncResult ar)
        {
            if (!m_bExit)
            {
                try
                {
                    Socket serverSocket = ar.AsyncState as Socket;
                    if (serverSocket == null)
                    {
                        SingleInstance<Logger>.GetInstance().log.Warn("AsyncCallback:socket is null");
                        return;
                    }
                    // The next accept is posted only after this client is set up. If anything
                    // above throws, the next accept is posted from the catch block.
                    Socket clientSocket = serverSocket.EndAccept(ar);
                    Thread receiveThread = new Thread(ReceiveMessage);
                    receiveThread.Start(clientSocket);
                    m_lClientList.Add(clientSocket);
                    m_cTcpServer.BeginAccept(new AsyncCallback(AsyncCallback), m_cTcpServer);
                }
                catch (Exception e)
                {
                    SingleInstance<Logger>.GetInstance().log.ErrorFormat("AsyncCallback:{0}", e.Message);
                    if (!m_bExit)
                    {
                        try
                        {
                            m_cTcpServer.BeginAccept(new AsyncCallback(AsyncCallback), m_cTcpServer);
                        }
                        catch (Exception ex)
                        {
                            SingleInstance<Logger>.GetInstance().log.ErrorFormat("AsyncCallback:{0}", ex.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 接收客户端消息
        /// </summary>
        /// <param name="clientSocket"></param>
        private void ReceiveMessage(object clientSocket)
        {

            // Received data lands here and is never used. A zero-length read or an exception
            // removes the client from m_lClientList and closes it, which ends the thread.
            byte[] output = new byte[1500];
            Socket myClientSocket = (Socket)clientSocket;
            while (!m_bExit)
            {
                try
                {
                    //通过clientSocket接收数据
                    int nLen = myClientSocket.Receive(output);
                    if (nLen == 0)
                    {
                        m_lClientList.Remove(myClientSocket);
                        SafeClose(myClientSocket);
                        break;
                    }
                }
                catch (Exception e)
                {
                    SingleInstance<Logger>.GetInstance().log.Error(e);
                    m_lClientList.Remove(myClientSocket);
                    SafeClose(myClientSocket);
                    break;
                }
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Disconnect and Close are tried separately, so Close still runs when Disconnect throws,
        /// for example on a socket that is not connected. Null is ignored.
        /// </summary>
        public void SafeClose(Socket socket)
        {
            if (socket == null)
            {
                return;
            }

            try
            {
                socket.Disconnect(false);
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
            }

            try
            {
                socket.Close();
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
            }
        }

        public string DoOutput(string strData)
        {
            bool bSucceed = false;
            if (!m_bExit)
            {
                try
                {
                    if (_tcpType == 0) // client
                    {
                        bSucceed = DoOutput(m_cTcpClient, strData);
                    }
                    else if (_tcpType == 1) // server
                    {
                        // Iterates a copy of the list, because receive threads and the accept
                        // callback add and remove clients concurrently. With no clients connected
                        // nothing is sent and the result is "FAILED".
                        foreach (Socket item in m_lClientList.ToArray())
                        {
                            if (DoOutput(item, strData))
                            {
                                bSucceed = true;//只要有一个成功，就是true
                            }
                        }
                    }
                    else
                    {
                        SingleInstance<Logger>.GetInstance().log.WarnFormat("[tcpType={0}] UnSupport Type.", _tcpType);
                    }
                }
                catch (Exception e)
                {
                    SingleInstance<Logger>.GetInstance().log.Error(e);
                }
            }

            if (!bSucceed)
            {
                return "FAILED";
            }
            return "OK";
        }

        private bool DoOutput(Socket socket, string strData)
        {
            try
            {
                if (socket == null)
                {
                    return false;
                }
                // Encoding.Default is the system's default encoding, so the peer must decode with
                // the same code page. A null socket or a send error returns false.
                socket.Send(System.Text.Encoding.Default.GetBytes(strData));
                return true;
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.ErrorFormat("item.Send Error, {0}", e.Message);
                return false;
            }
        }
    }
}
