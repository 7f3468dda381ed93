using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using IPluginProtocol;
using PriteNex.Common;

// One source for both TCP plug-ins: 018 (WeightReceivePlugin1) holds it, 015 (TcpOutputPluginWithCarId)
// compiles it as a linked file. It does in managed sockets what the native TcpDLLOutPut module did.
namespace ZalraFen.TcpPlugin.CTcpDefine
{
    /// <summary>
    /// Return codes of the TCP output module.
    /// </summary>
    public static class TcpDLLOutPut
    {
        /// <summary>
        /// The link has no socket to use: TCPInit was not called, or TCPDeInit has run.
        /// </summary>
        public const long TCPMANAGER_NO_FIND_HANDLE = -2;
    }

    /// <summary>
    /// The plug-in that owns a link: it gets the bytes the link receives and each change of its state.
    /// </summary>
    public interface ITcpOutPutOwner
    {
        /// <summary>
        /// data holds exactly the length bytes of one read (from the server, or from any client).
        /// </summary>
        void TCPRecvData(TcpOutPutManager manager, byte[] data, int length);

        /// <summary>
        /// 0 connected; a Winsock code (10048, 10049, 10060, 10061...) when binding or connecting failed;
        /// CTcpErrorCode.TCP_SEVER_NOCLIENT when the server listens with no client;
        /// CTcpErrorCode.TCP_SEVER_DISCONNECT when the server's last client left;
        /// CTcpErrorCode.TCP_CLIENT_DISCONNECT when the client lost the server.
        /// </summary>
        void TCPStatusChanged(TcpOutPutManager manager, long code);
    }

    /// <summary>
    /// One TCP link. Type 1 is a server listening on IP:Port that sends to every connected client;
    /// any other type is a client that connects to IP:Port and reconnects every second while the
    /// link is down. Received bytes and state changes reach the owner once TCPSetEventCallback has run.
    /// </summary>
    public class TcpOutPutManager
    {
        private const int m_nMaxClientNum = 100;
        private const int m_nConnectTimeout = 3000;
        private const int m_nReconnectInterval = 1000;
        private const long TCP_SEND_ERROR = -1;

        private readonly object m_lock = new object();
        private int m_nTcpType = -1;
        private int m_nPort = 0;
        private string m_strIp = "";
        private ITcpOutPutOwner m_cOwner = null;
        private bool m_bInit = false;
        private bool m_bCallback = false;
        /// <summary>
        /// Raised by TCPDeInit; a thread ends once the value it started with is no longer current.
        /// </summary>
        private int m_nSession = 0;
        private Socket m_cServer = null;
        private Socket m_cClient = null;
        private List<Socket> m_lClientList = new List<Socket>();
        private Thread m_tReConnect = null;
        /// <summary>
        /// The last code given to the owner; a repeated code (e.g. each failed reconnect) is not given again.
        /// </summary>
        private long? m_lReported = null;

        /// <summary>
        /// Last state code of the link (0 = connected), as in ITcpOutPutOwner.TCPStatusChanged.
        /// </summary>
        public long WSACode = 0;

        /// <summary>
        /// True while the client is connected, or while the server has at least one client.
        /// </summary>
        public bool m_bIsConnect = false;

        /// <summary>
        /// What the owner said the link is for in TCPInit (015: PLC or output server); null if not given.
        /// </summary>
        public Enum ObjType { get; private set; }

        public void TCPInit(int tcpType, int port, string ip, ITcpOutPutOwner owner, Enum objType = null)
        {
            lock (m_lock)
            {
                m_nTcpType = tcpType;
                m_nPort = port;
                m_strIp = ip;
                m_cOwner = owner;
                ObjType = objType;
                m_lReported = null;
                m_bInit = true;
            }
            SingleInstance<logger>.GetInstance().log("PriteNexTcpPlugin").InfoFormat("[type={0},ip={1},port={2}] tcp init.", tcpType, ip, port);
        }

        /// <summary>
        /// 设置接收数据回调: from now on received bytes and state changes go to the owner.
        /// </summary>
        public void TCPSetEventCallback()
        {
            m_bCallback = true;
        }

        public bool TCPParamIsChanged(int tcpType, int port, string ip)
        {
            return tcpType != m_nTcpType || port != m_nPort || ip != m_strIp;
        }

        /// <summary>
        /// Server: bind and listen on IP:Port, then accept clients on a thread. Returns 0, or the
        /// Winsock code when the address cannot be bound.
        /// </summary>
        public long TCPBinding()
        {
            Socket server = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                server.Bind(new IPEndPoint(IPAddress.Parse(m_strIp), m_nPort));
                server.Listen(m_nMaxClientNum);
            }
            catch (Exception ex)
            {
                SafeClose(server);
                long code = GetErrorCode(ex);
                SingleInstance<logger>.GetInstance().log("PriteNexTcpPlugin").ErrorFormat("[ip={0},port={1},code={2}] tcp bind error: {3}", m_strIp, m_nPort, code, ex.Message);
                SetStatus(code);
                return code;
            }

            int session;
            lock (m_lock)
            {
                m_cServer = server;
                session = m_nSession;
            }
            StartThread(() => AcceptLoop(server, session));
            SetStatus(CTcpErrorCode.TCP_SEVER_NOCLIENT);
            return 0;
        }

        /// <summary>
        /// Client: connect once now (waiting at most 3 s), and keep the link up from a thread after
        /// that. Returns 0, or the Winsock code of this attempt.
        /// </summary>
        public long SetReconnect()
        {
            int session;
            lock (m_lock)
            {
                session = m_nSession;
            }
            long ret = Connect(session);
            lock (m_lock)
            {
                if (session == m_nSession && m_tReConnect == null)
                {
                    m_tReConnect = StartThread(() => ReconnectLoop(session));
                }
            }
            return ret;
        }

        /// <summary>
        /// 0 if at least one peer took the bytes; TCPMANAGER_NO_FIND_HANDLE without TCPInit; else -1.
        /// </summary>
        public long TCPSendMsg(byte[] data, int len)
        {
            List<Socket> targets = new List<Socket>();
            lock (m_lock)
            {
                if (!m_bInit)
                {
                    return TcpDLLOutPut.TCPMANAGER_NO_FIND_HANDLE;
                }
                if (m_nTcpType == 1)
                {
                    targets.AddRange(m_lClientList);
                }
                else if (m_cClient != null && m_bIsConnect)
                {
                    targets.Add(m_cClient);
                }
            }

            long ret = TCP_SEND_ERROR;
            foreach (Socket socket in targets)
            {
                try
                {
                    socket.Send(data, 0, len, SocketFlags.None);
                    ret = 0;
                }
                catch (Exception ex)
                {
                    SingleInstance<logger>.GetInstance().log("PriteNexTcpPlugin").ErrorFormat("[err={0}] tcp send error.", ex.Message);
                }
            }
            return ret;
        }

        /// <summary>
        /// Closes every socket of the link; its threads end on their own. Nothing is reported.
        /// </summary>
        public void TCPDeInit()
        {
            List<Socket> sockets = new List<Socket>();
            lock (m_lock)
            {
                m_nSession++;
                m_bInit = false;
                m_bCallback = false;
                m_bIsConnect = false;
                sockets.AddRange(m_lClientList);
                sockets.Add(m_cClient);
                sockets.Add(m_cServer);
                m_lClientList.Clear();
                m_cClient = null;
                m_cServer = null;
                m_tReConnect = null;
            }
            foreach (Socket socket in sockets)
            {
                SafeClose(socket);
            }
        }

        private long Connect(int session)
        {
            Socket client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            long code = 0;
            try
            {
                IAsyncResult ar = client.BeginConnect(new IPEndPoint(IPAddress.Parse(m_strIp), m_nPort), null, null);
                if (ar.AsyncWaitHandle.WaitOne(m_nConnectTimeout))
                {
                    client.EndConnect(ar);
                }
                else
                {
                    code = CTcpErrorCode.WSAETIMEDOUT;
                }
            }
            catch (Exception ex)
            {
                code = GetErrorCode(ex);
            }

            lock (m_lock)
            {
                if (session != m_nSession)
                {
                    // TCPDeInit ran while connecting: this socket belongs to no link any more.
                    SafeClose(client);
                    return code;
                }
                if (code == 0)
                {
                    m_cClient = client;
                    m_bIsConnect = true;
                }
            }
            if (code != 0)
            {
                SafeClose(client);
                SetStatus(code);
                return code;
            }

            SingleInstance<logger>.GetInstance().log("PriteNexTcpPlugin").InfoFormat("[ip={0},port={1}] tcp connected.", m_strIp, m_nPort);
            StartThread(() => ReceiveLoop(client, session));
            SetStatus(0);
            return 0;
        }

        private void ReconnectLoop(int session)
        {
            while (session == m_nSession)
            {
                Thread.Sleep(m_nReconnectInterval);
                if (session == m_nSession && !m_bIsConnect)
                {
                    Connect(session);
                }
            }
        }

        private void AcceptLoop(Socket server, int session)
        {
            while (session == m_nSession)
            {
                Socket client;
                try
                {
                    client = server.Accept();
                }
                catch (Exception ex)
                {
                    if (session == m_nSession)
                    {
                        SingleInstance<logger>.GetInstance().log("PriteNexTcpPlugin").ErrorFormat("[err={0}] tcp accept error.", ex.Message);
                    }
                    return;
                }

                lock (m_lock)
                {
                    if (session != m_nSession)
                    {
                        SafeClose(client);
                        return;
                    }
                    m_lClientList.Add(client);
                    m_bIsConnect = true;
                }
                SingleInstance<logger>.GetInstance().log("PriteNexTcpPlugin").InfoFormat("[client={0}] tcp client connected.", client.RemoteEndPoint);
                StartThread(() => ReceiveLoop(client, session));
                SetStatus(0);
            }
        }

        /// <summary>
        /// Hands each read to the owner until the peer closes the link or it breaks.
        /// </summary>
        private void ReceiveLoop(Socket socket, int session)
        {
            byte[] buffer = new byte[4096];
            while (session == m_nSession)
            {
                int len = 0;
                try
                {
                    len = socket.Receive(buffer);
                }
                catch (Exception)
                {
                    len = 0;
                }
                if (len <= 0)
                {
                    break;
                }

                if (m_bCallback && m_cOwner != null)
                {
                    byte[] data = new byte[len];
                    Buffer.BlockCopy(buffer, 0, data, 0, len);
                    try
                    {
                        m_cOwner.TCPRecvData(this, data, len);
                    }
                    catch (Exception ex)
                    {
                        SingleInstance<logger>.GetInstance().log("PriteNexTcpPlugin").Error(ex);
                    }
                }
            }

            long code = 0;
            lock (m_lock)
            {
                if (session != m_nSession)
                {
                    // Closed by TCPDeInit, not lost.
                    return;
                }
                if (m_nTcpType == 1)
                {
                    m_lClientList.Remove(socket);
                    if (m_lClientList.Count == 0)
                    {
                        m_bIsConnect = false;
                        code = CTcpErrorCode.TCP_SEVER_DISCONNECT;
                    }
                }
                else if (socket == m_cClient)
                {
                    m_cClient = null;
                    m_bIsConnect = false;
                    code = CTcpErrorCode.TCP_CLIENT_DISCONNECT;
                }
            }
            SingleInstance<logger>.GetInstance().log("PriteNexTcpPlugin").InfoFormat("[ip={0},port={1}] tcp peer disconnected.", m_strIp, m_nPort);
            SafeClose(socket);
            if (code != 0)
            {
                SetStatus(code);
            }
        }

        private void SetStatus(long code)
        {
            ITcpOutPutOwner owner = null;
            lock (m_lock)
            {
                WSACode = code;
                if (m_bCallback && m_lReported != code)
                {
                    m_lReported = code;
                    owner = m_cOwner;
                }
            }
            if (owner != null)
            {
                try
                {
                    owner.TCPStatusChanged(this, code);
                }
                catch (Exception ex)
                {
                    SingleInstance<logger>.GetInstance().log("PriteNexTcpPlugin").Error(ex);
                }
            }
        }

        /// <summary>
        /// The Winsock number of a socket error; an address that does not parse counts as 10049.
        /// </summary>
        private static long GetErrorCode(Exception ex)
        {
            SocketException socketException = ex as SocketException;
            if (socketException != null)
            {
                return (long)socketException.SocketErrorCode;
            }
            return CTcpErrorCode.WSAEADDRNOTAVAIL;
        }

        private static Thread StartThread(ThreadStart start)
        {
            Thread thread = new Thread(start);
            thread.IsBackground = true;
            thread.Start();
            return thread;
        }

        private static void SafeClose(Socket socket)
        {
            if (socket == null)
            {
                return;
            }
            try
            {
                socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            socket.Close();
        }
    }
}
