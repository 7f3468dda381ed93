/*
 * Wraps one SerialPort for the TCP protocol object. Init creates the port, opens it with the given
 * name and baud rate, and reports the resulting status code to the protocol: 0 on success, -1 on
 * failure. Opening also starts a background thread that polls the port every 10 ms and hands each
 * batch of received bytes to the protocol's weight-command handler. SendData writes raw bytes to
 * the open port. DeInit, which the finalizer also calls, closes the port and stops the polling
 * thread.
 */
using PriteNex.Common;
using IPluginProtocol;
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace TcpOutputPlugin
{
    public class SerialOutput
    {
        /// <summary>
        /// The one port instance. It is created on the first Init, reused afterwards, and set back
        /// to null by DeInit.
        /// </summary>
        private SerialPort m_Sort = null;
        public string m_strComNum = "";
        public string m_strOrder = "";
        public Int32 m_nRate;
        private TcpProtocol m_pTCPProtocol = null;
        /// <summary>
        /// True when the last Init ended with status 0.
        /// </summary>
        public bool m_bOpenSucc = false;
        /// <summary>
        /// Background reader running GetData. OpenSerialPort starts a new one only when this is
        /// null or no longer alive.
        /// </summary>
        private Thread m_threadAsyGetMsg;

        /// <summary>
        /// Runs on the finalizer thread, so DeInit executes there if the owner never called it.
        /// </summary>
        ~SerialOutput()
        { 
            DeInit();
        }

        public Int32 Init(string com, Int32 Rate, TcpProtocol protocol)
        {
            Int32 status = 0;
            try
            {
                m_pTCPProtocol = protocol;
                m_strComNum = com;
                m_nRate = Rate;
                if (null == m_Sort)
                {
                    m_Sort = new SerialPort();
                }
                if (null != m_Sort)
                {
                    status = OpenSerialPort(m_strComNum, m_nRate);
                }

            }

            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWeightPlugin1").ErrorFormat("[err={0}] Init error ", ex.Message);
            }
            finally
            {
                // The finally block runs even after an exception, so the flag and the status
                // passed to the UI always match the status value.
                m_bOpenSucc = (status == 0 ? true : false);

                //向UI界面显示
                if (m_pTCPProtocol != null)
                {
                    m_pTCPProtocol.UpdateTCPStatus(status);
                }
            }
            return status;
        }

        public void DeInit()
        {
            if (m_Sort != null)
            {
                m_Sort.DataReceived -= SerialPort_DataReceived;
                m_Sort.Close();
                m_Sort = null;
            }

            if (m_threadAsyGetMsg != null)
            {
                m_threadAsyGetMsg.Abort();
                // Join waits until the reader thread has ended before the field is cleared.
                m_threadAsyGetMsg.Join();
                m_threadAsyGetMsg = null;
            }
        }

        public Int32 SendData(byte[] data)
        {

            // Returns 0 only after the whole buffer is written. A closed port or a write error is
            // logged and returns -1.
            if (m_Sort.IsOpen)
            {
                try
                {
                    m_Sort.Write(data, 0, data.Length);
                    return 0;
                }
                catch (Exception ex)
                {
                    SingleInstance<logger>.GetInstance().log("PriteNexWeightPlugin1").ErrorFormat("[err={0}] SendData error", ex.Message);
                    return -1;
                }

            }
            else
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWeightPlugin1").ErrorFormat("[Port={0}]  Port open fail", this.m_strComNum);
            }
            return -1;
        }

        public Int32 OpenSerialPort(string strComNum, Int32 nRate)
        {
            try
            {
                // The 50 ms read timeout limits how long a blocking Read can wait.
                m_Sort.ReadTimeout = 50;

                //增加读线程
                if (m_threadAsyGetMsg == null || !m_threadAsyGetMsg.IsAlive)
                {
                    // GetData idles until IsOpen becomes true, so starting it before Open only
                    // delays its first read.
                    m_threadAsyGetMsg = new Thread(GetData);
                    m_threadAsyGetMsg.Start();
                }

                if (!m_Sort.IsOpen)
                {
                    m_Sort.PortName = strComNum;
                    m_Sort.BaudRate = nRate;
                    m_Sort.Open();

                    return 0;
                }
                else
                {
                    // PortName cannot be changed while the port is open, so the port is closed
                    // before the new name and rate are applied.
                    m_Sort.Close();

                    m_Sort.PortName = strComNum;
                    m_Sort.BaudRate = nRate;
                    m_Sort.Open();
                    return 0;
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexWeightPlugin1").ErrorFormat("[err={0}]", ex.Message);
            }
            return -1;
        }

        private void GetData()
        {
            try
            {
                while (true)
                {
                    //一旦端口打开了
                    if (m_Sort.IsOpen)
                    {
                        // Errors from a single read are swallowed so that polling continues.
                        try
                        {
                            byte[] buf;
                            int len;

                            if (m_Sort.BytesToRead > 0)
                            {
                                // The buffer is sized to the bytes waiting, so each pass hands the
                                // handler everything received since the last pass. len is passed
                                // because Read may return fewer bytes than the buffer holds.
                                buf = new byte[m_Sort.BytesToRead];
                                len = m_Sort.Read(buf, 0, buf.Length);

                                m_pTCPProtocol.ProcessZhongHangWeightCmd(buf, len);
                            }

                        }
                        catch (Exception)
                        {

                        }

                    }

                    // The 10 ms sleep sets the polling rate and keeps the loop from spinning while
                    // no data arrives.
                    Thread.Sleep(10);
                }

            }
            catch (Exception ex)
            {
                // Reached only when something escapes the loop, such as a null port after DeInit
                // or the thread abort. The thread ends after reporting it.
                m_pTCPProtocol.SendDebugInfo(DebugInfoTypeEnum.Warn, ex.ToString());
                SingleInstance<logger>.GetInstance().log("PriteNexWeightPlugin1").ErrorFormat("[err={0}]", ex.Message);
            }
        }

        public void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                // Reads every byte pending on the port that raised the event and passes them to
                // the protocol handler. Errors go to the protocol's debug output and to the log.
                SerialPort srPort = (SerialPort)sender;
                int length = srPort.BytesToRead; //获取接收到的字节公共个数
                byte[] recedata = new byte[length];//根据接收到的字节个数定义一个字节类型的数组，用于存储收到的数据
                srPort.Read(recedata, 0, length); //读取数据

                //解析数据
                m_pTCPProtocol.ProcessZhongHangWeightCmd(recedata, recedata.Length);
            }
            catch (Exception ex)
            {
                m_pTCPProtocol.SendDebugInfo(DebugInfoTypeEnum.Warn, ex.ToString());
                SingleInstance<logger>.GetInstance().log("PriteNexWeightPlugin1").ErrorFormat("[err={0}]", ex.Message);
            }
        }

        public bool IsChanged(string strComNum, Int32 nRate)
        {
            // Equals is case-sensitive, so "com3" counts as a change from "COM3".
            if (!strComNum.Equals(m_strComNum) ||
                nRate != m_nRate)
            {
                return true;
            }

            return false;
        }
    }
}
