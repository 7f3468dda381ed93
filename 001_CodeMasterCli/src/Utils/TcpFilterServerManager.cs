using CodeMasterCli.Model.Configs;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace CodeMasterCli.Utils
{
    /// <summary>
    /// TCP复检服务: remembers the codes of the latest results (at most RepeatCount codes, each for
    /// RepeatTime seconds) and answers TCP clients whether a code is a repeat. A client sends codes
    /// as ANSI text lines; each line is answered with "1\r\n" (repeat) or "0\r\n".
    /// </summary>
    public class TcpFilterServerManager
    {
        private readonly object _lockHistory = new object();
        private readonly object _lockServer = new object();

        /// <summary>
        /// Oldest first, so expired and surplus codes are dropped from the front.
        /// </summary>
        private readonly LinkedList<KeyValuePair<string, DateTime>> _codeHistory = new LinkedList<KeyValuePair<string, DateTime>>();
        private int _repeatCount = 1000;
        private int _repeatTime = 600;

        private TcpListener _listener;
        private int _port;
        private readonly List<TcpClient> _clients = new List<TcpClient>();

        /// <summary>
        /// 按配置启停TCP服务. Returns 0 when the server is in the wanted state (stopped, or listening
        /// on TcpServerPort) and -1 when the port cannot be opened. The repeat settings apply either
        /// way.
        /// </summary>
        public int RefreshTcpInfo(TcpFilterConfig config)
        {
            if (config == null)
            {
                return -1;
            }
            RefreshRepeatInfo(config.RepeatCount, config.RepeatTime);
            lock (_lockServer)
            {
                if (!config.IsTcpServerEnable)
                {
                    StopServer();
                    return 0;
                }
                if (_listener != null && _port == config.TcpServerPort)
                {
                    return 0;
                }
                StopServer();
                try
                {
                    TcpListener listener = new TcpListener(IPAddress.Any, config.TcpServerPort);
                    listener.Start();
                    _listener = listener;
                    _port = config.TcpServerPort;
                    Thread thread = new Thread(() => AcceptClients(listener));
                    thread.IsBackground = true;
                    thread.Start();
                    SingleInstance<Logger>.GetInstance().log.InfoFormat("[port={0}] Tcp filter server started.", _port);
                    return 0;
                }
                catch (Exception ex)
                {
                    SingleInstance<Logger>.GetInstance().log.ErrorFormat("[port={0}] Start tcp filter server failed: {1}", config.TcpServerPort, ex.Message);
                    return -1;
                }
            }
        }

        /// <summary>
        /// 更新重复码记忆数量和时间(秒). Codes beyond the new count are forgotten at once.
        /// </summary>
        public void RefreshRepeatInfo(int repeatCount, int repeatTime)
        {
            lock (_lockHistory)
            {
                _repeatCount = repeatCount;
                _repeatTime = repeatTime;
                TrimHistory(DateTime.Now);
            }
        }

        /// <summary>
        /// 记录结果中的条码. Empty codes are skipped.
        /// </summary>
        public void AddCodeToHistory(IList<string> codes)
        {
            if (codes == null)
            {
                return;
            }
            lock (_lockHistory)
            {
                DateTime now = DateTime.Now;
                foreach (string code in codes)
                {
                    if (!string.IsNullOrEmpty(code))
                    {
                        _codeHistory.AddLast(new KeyValuePair<string, DateTime>(code, now));
                    }
                }
                TrimHistory(now);
            }
        }

        /// <summary>
        /// 是否重复码: the code is among the remembered codes and not older than RepeatTime.
        /// </summary>
        public bool IsRepeatCode(string code)
        {
            lock (_lockHistory)
            {
                TrimHistory(DateTime.Now);
                foreach (var item in _codeHistory)
                {
                    if (item.Key == code)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public void DeInit()
        {
            lock (_lockServer)
            {
                StopServer();
            }
        }

        /// <summary>
        /// Caller holds _lockHistory.
        /// </summary>
        private void TrimHistory(DateTime now)
        {
            while (_codeHistory.Count > 0 && (_codeHistory.Count > Math.Max(_repeatCount, 0) || (now - _codeHistory.First.Value.Value).TotalSeconds >= _repeatTime))
            {
                _codeHistory.RemoveFirst();
            }
        }

        /// <summary>
        /// Caller holds _lockServer. Stopping the listener ends its accept loop; closing the clients
        /// ends their read loops.
        /// </summary>
        private void StopServer()
        {
            if (_listener != null)
            {
                try
                {
                    _listener.Stop();
                }
                catch (Exception ex)
                {
                    SingleInstance<Logger>.GetInstance().log.Error(ex);
                }
                _listener = null;
                SingleInstance<Logger>.GetInstance().log.InfoFormat("[port={0}] Tcp filter server stopped.", _port);
            }
            lock (_clients)
            {
                foreach (TcpClient client in _clients)
                {
                    client.Close();
                }
                _clients.Clear();
            }
        }

        private void AcceptClients(TcpListener listener)
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (_clients)
                    {
                        _clients.Add(client);
                    }
                    Thread thread = new Thread(() => HandleClient(client));
                    thread.IsBackground = true;
                    thread.Start();
                }
            }
            catch (Exception ex)
            {
                // Stop() makes AcceptTcpClient throw; that is the normal end.
                SingleInstance<Logger>.GetInstance().log.DebugFormat("Tcp filter accept end: {0}", ex.Message);
            }
        }

        private void HandleClient(TcpClient client)
        {
            StringBuilder pending = new StringBuilder();
            byte[] buffer = new byte[4096];
            try
            {
                NetworkStream stream = client.GetStream();
                int len;
                while ((len = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    pending.Append(Encoding.Default.GetString(buffer, 0, len));
                    string text = pending.ToString();
                    int end = text.LastIndexOf('\n');
                    if (end < 0)
                    {
                        continue;
                    }
                    pending.Clear();
                    pending.Append(text.Substring(end + 1));
                    StringBuilder reply = new StringBuilder();
                    foreach (string line in text.Substring(0, end).Split('\n'))
                    {
                        string code = line.Trim('\r');
                        if (code.Length > 0)
                        {
                            reply.Append(IsRepeatCode(code) ? "1\r\n" : "0\r\n");
                        }
                    }
                    byte[] data = Encoding.Default.GetBytes(reply.ToString());
                    stream.Write(data, 0, data.Length);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.DebugFormat("Tcp filter client end: {0}", ex.Message);
            }
            finally
            {
                lock (_clients)
                {
                    _clients.Remove(client);
                }
                client.Close();
            }
        }
    }
}
