/*
 * Declares option enums for the plugin's transport, plate message format, units and connection
 * peer, plus UdpOutput, which listens for UDP datagrams. SetIPAndPort rebinds the socket only when
 * the local address or port changes, then starts the receive loop. ReceiveCallback reports each
 * datagram to the debug callback as hex, hands those of two or more bytes to the ProcessCarId
 * singleton and queues the next receive. DeInit sets the exit flag before closing the socket, so a
 * callback that completes afterward returns at once.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Net;
using System.Net.Sockets;
using PriteNex.Common;
using IPluginProtocol;
using Newtonsoft.Json;

namespace TcpOutputPluginWithCarId
{
    //传输类型 TCP Client | TCP Server | UDP
    enum TCP_TYPE { TCP_CLIENT, TCP_SERVER, UDP };

    //车牌信息的数据类型 ASCII | HEX
    public enum CAR_MESSAGE_TYPE { CAR_MESSAGE_ASCII, CAR_MESSAGE_HEXNUM }

    //体积单位 mm ｜ cm
    enum VOLUME_UNIT { VOLUME_MM, VOLUME_CM };

    //重量单位 kg ｜ g
    enum WEIGHT_UNIT { WEIGHT_KG, WEIGHT_G };

    /// <summary>
    /// 产生连接的对象类型
    /// </summary>
    public enum TCP_CONNECT_OBJECT_TYPE
    {
        TCP_CONNECT_OBJECT_ELES,

        /// <summary>
        /// PLC
        /// </summary>
        TCP_CONNECT_OBJECT_PLC,

        /// <summary>
        /// SERVER
        /// </summary>
        TCP_CONNECT_OBJECT_SERVER,
    }

    enum TCP_OUTPUT_ERROR
    {
        TCP_OK = 0,
        TCP_SEND_ERROR = -1
    }

    enum UDP_OUTPUT_ERROR
    {
        UDP_OK = 0,
        UDP_SEND_ERROR = -1
    }

    class UdpOutput
    {    
        UdpClient _udpClient = null;
        IPEndPoint _ipDst = new IPEndPoint(IPAddress.Any, 0);
        IPEndPoint _localEP = new IPEndPoint(IPAddress.Any, 0);
        /// <summary>
        /// EndReceive replaces this array with its own result, so the initial 8-byte size does not
        /// limit datagram length.
        /// </summary>
        byte[] _receiveBytes = new byte[8];
        string _oldIP = "";
        int _oldPort = 0;
        componentMsgCallback _ComMsgCallback = null;
        DebugInfoCallback _debugInfoCallback = null;
        public UdpOutput()
        {
            // Port 0 lets the system choose a free port, so a bound socket exists before
            // SetIPAndPort is first called.
            _udpClient = new UdpClient(0);
        }

        bool _exit = false;
        public void DeInit()
        {
            _exit = true;
            _udpClient.Close();
        }

        public int PluginSetComponentMsgCallback(componentMsgCallback callBackFunc)
        {
            _ComMsgCallback = callBackFunc;
            return 0;
        }
        public void SetDebugInfoCallback(DebugInfoCallback callback)
        {
            _debugInfoCallback = callback;
        }
        public int SetIPAndPort(string iplocal,int portlocal)
        {
            try
            {

                // The last bound values are stored only after the new socket is created, so a
                // parse or bind failure leaves them unchanged and a later call with the same
                // values tries again.
                if (portlocal != _oldPort || iplocal != _oldIP)
                {
                    _localEP = new IPEndPoint(IPAddress.Parse(iplocal), portlocal);
                    // The previous socket is closed first; ReceiveAsync below then restarts
                    // receiving on the new one.
                    _udpClient.Close();
                    _udpClient = new UdpClient(_localEP);
                    _oldIP = iplocal;
                    _oldPort = portlocal;
                    ReceiveAsync();

                }

                return 0;
            }
            catch (Exception ex)
            {
                // Failures such as an unparsable IP string or a port already in use are logged and
                // returned as -1 instead of thrown.
                SingleInstance<logger>.GetInstance().log("PriteNexTcpPlugin").Error(ex);
                return -1;
            }

        }
        public void ReceiveAsync()
        {
            try
            {
                // Issues a single asynchronous receive; ReceiveCallback keeps the loop going by
                // issuing each following one itself.
                _udpClient.BeginReceive(ReceiveCallback, null);

            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexTcpPlugin").Error(ex);
                return;
            }
            
        }
        public void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                // Checked first so that the callback raised when DeInit closes the socket returns
                // without calling EndReceive.
                if (_exit) return;
                _receiveBytes = _udpClient.EndReceive(ar, ref  _ipDst);
                // Throws if no debug callback was set; the catch then logs it and queues the next receive.
                _debugInfoCallback(DebugInfoTypeEnum.Normal, string.Format( "[Udp msg:{0}]",BitConverter.ToString( _receiveBytes) ));
                // Datagrams shorter than two bytes are still shown through the debug callback but
                // are not processed.
                if (_receiveBytes.Length >= 2)
                    SingleInstance<ProcessCarId>.GetInstance().ProcessCarIdMsg( _receiveBytes);
                
                _receiveBytes = new byte[8];
                // Each callback queues the next receive; after an exception before this line the
                // catch queues it instead, unless the client was closed.
                _udpClient.BeginReceive(ReceiveCallback, null);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexTcpPlugin").Error(ex);
                if (!_exit && !(ex is ObjectDisposedException))
                    ReceiveAsync();
            }
            
        }

    }
  
}
