/*
 * Sends output text over a WebSocket client from the WebSocketSharp library. ConnectWebSocketUrl
 * creates the socket and starts a background thread that, once a second, reconnects whenever the
 * socket is not open. DoOutput sends only while the socket is open. CloseWebSocket sets the exit
 * flag, closes and drops the socket, and wakes the reconnect thread so it stops.
 */
namespace CodeMasterCli.Model.Output
{
    using CodeMasterCli.Utils;
    using System;
    using System.Threading;
    using WebSocketSharp;
    using Logger = CodeMasterCli.Utils.Logger;

    /// <summary>
    /// WebSocket模式进行数据输出
    /// </summary>
    public class WebSocketOutput
    {
        private string m_strUrl = "";
        private WebSocket m_wSocket = null;
        private bool m_bExit = false;
        private Thread m_tReconnect;

        private void WsMessage(object sender, MessageEventArgs e)
        {
            SingleInstance<Logger>.GetInstance().log.DebugFormat("Client Recv: " + e.Data);
        }

        /// <summary>
        /// Connecting happens on the reconnect thread, so the value returned reflects the socket at
        /// the moment of return, which may come before the first connect attempt.
        /// </summary>
        public bool ConnectWebSocketUrl(string strUrl)
        {
            m_strUrl = strUrl;

            m_wSocket = new WebSocket(m_strUrl);
            m_wSocket.OnMessage += WsMessage;

            m_tReconnect = new Thread(ReConnectToServer);
            // A background thread, so it does not keep the process alive on its own.
            m_tReconnect.IsBackground = true;
            m_tReconnect.Start();

            return m_wSocket.IsAlive;
        }

        /// <summary>
        /// If the socket was never created, the Interrupt call below throws on a null thread, and
        /// the catch logs it.
        /// </summary>
        public void CloseWebSocket()
        {
            try
            {
                SingleInstance<Logger>.GetInstance().log.Debug("Closing WebSocket.");
                m_bExit = true;

                if (m_wSocket != null)
                {
                    m_wSocket.Close(CloseStatusCode.Normal, "");
                }

                SingleInstance<Logger>.GetInstance().log.Debug("Interrupt Reconnect Thread.");
                m_wSocket = null;
                // Interrupt breaks the one-second Sleep with ThreadInterruptedException. Because
                // the Sleep sits outside the inner try, the outer catch logs it and the thread
                // ends.
                m_tReconnect.Interrupt();

                SingleInstance<Logger>.GetInstance().log.Debug("DeInit End.");
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        /// <summary>
        /// Returns "OK" once Send is called on an open socket and "ERROR" otherwise, including when
        /// the socket is null or still connecting.
        /// </summary>
        public string DoOutput(string strData)
        {
            string ret = "ERROR";

            if (m_wSocket != null)
            {
                if (m_wSocket.ReadyState == WebSocketState.Open)
                {
                    SingleInstance<Logger>.GetInstance().log.Debug("Client status: true");
                    m_wSocket.Send(strData);
                    ret = "OK";
                }
            }

            return ret;
        }

        /// <summary>
        /// Connect is retried only when ReadyState is not Open; a failure is logged, and the loop
        /// waits one second before trying again.
        /// </summary>
        private void ReConnectToServer()
        {
            try
            {
                while (!m_bExit)
                {
                    try
                    {
                        if (m_wSocket != null)
                        {
                            if (m_wSocket.ReadyState != WebSocketState.Open)
                            {
                                SingleInstance<Logger>.GetInstance().log.Debug("WebSocket Connect To Server.");
                                m_wSocket.Connect();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        SingleInstance<Logger>.GetInstance().log.Error(ex);
                    }

                    Thread.Sleep(1000);
                }
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
            }
        }
    }
}
