/*
 * Sends text as UDP datagrams to a single configured endpoint. SetDstIpAndPort must succeed before
 * DoOutput sends anything, and DeInit closes the socket.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using PriteNex.Common;

namespace UdpOutputPlugin
{
    class UdpOutput
    {
        private UdpClient _udpClient;

        private IPEndPoint _ipDst;

        public UdpOutput()
        {
            // Port 0 lets the system choose a free local port for sending.
            _udpClient = new UdpClient(0);
        }

        public void DeInit()
        {
            _udpClient.Close();
        }

        public int SetDstIpAndPort(string ip, int port)
        {
            try
            {
                // On a parse or port-range error the previous destination is kept and -1 is
                // returned.
                _ipDst = new IPEndPoint(IPAddress.Parse(ip), port);

                return 0;
            }
            catch(Exception e)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexUdpPlugin").Error(e);
                return -1;
            }
        }

        public int DoOutput(string strData)
        {
            // Stays -1 when no destination is set, when the send throws, or after DeInit has
            // closed the client.
            int ret = -1;
            try
            {
                if (_ipDst != null)
                {
                    // The code page behind Encoding.Default depends on the runtime and system
                    // settings.
                    Byte[] sendBytes = Encoding.Default.GetBytes(strData);

                    _udpClient.Send(sendBytes, sendBytes.Length, _ipDst);

                    ret = 0;
                }
            }
            catch (Exception expt)
            {
                SingleInstance<IPluginProtocol.logger>.GetInstance().log("PriteNexUdpPlugin").ErrorFormat("[err={0}] udp output error.", expt.Message);
            }
            return ret;
        }
    }
}
