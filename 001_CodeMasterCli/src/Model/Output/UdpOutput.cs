/*
 * Sends each output string as one UDP datagram to the destination set by SetDstIpAndPort, from a
 * client bound to a system-chosen local port. DeInit closes the client.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Net;
using CodeMasterCli.Utils;

namespace CodeMasterCli.Model.Output
{
    public class UdpOutput
    {
        private UdpClient m_cUdpClient;
        private IPEndPoint m_ipDst;

        #region Init
        public UdpOutput()
        {
            m_cUdpClient = new System.Net.Sockets.UdpClient(0);
        }

        public void DeInit()
        {
            m_cUdpClient.Close();
        }
        #endregion

        /// <summary>
        /// Returns 0 when the address parses, and -1 after logging otherwise. On failure the
        /// previous destination is kept.
        /// </summary>
        public int SetDstIpAndPort(string strIp, int nPort)
        {
            try
            {
                m_ipDst = new IPEndPoint(System.Net.IPAddress.Parse(strIp), nPort);
                return 0;
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
                return -1;
            }
        }
        
        #region Do OutPut
        public string DoOutput(string strData)
        {
            try
            {
                string strResult = "OK";
                // Without a destination nothing is sent, yet the result is still "OK". An
                // exception gives an empty string.
                if (m_ipDst != null)
                {
                    byte[] data = System.Text.Encoding.Default.GetBytes(strData);
                    m_cUdpClient.Send(data, data.Length, m_ipDst);
                }
                return strResult;
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
                return "";
            }
        }
        #endregion

    }
}
