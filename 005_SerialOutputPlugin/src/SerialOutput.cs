/*
 * Wraps one System.IO.Ports.SerialPort for sending bytes out. Init records the port name and baud
 * rate, creates the port once and opens it through OpenSerialPort. SendData writes raw bytes.
 * IsChanged compares new settings with the recorded ones so a caller can decide whether to reopen.
 * DeInit, which the finalizer also runs, closes and drops the port. Opening and sending report 0
 * for success and -1 for failure.
 */
using System;
using PriteNex.Common;
using IPluginProtocol;

namespace SerialOutputPlugin
{
    public class SerialOutput 
    {
        public string m_strComNum = "";
        public string m_strOrder = "";
        private System.IO.Ports.SerialPort m_Sort = null;
        public int m_nRate = 0;

        /// <summary>
        /// The finalizer closes the port if the object is collected without DeInit having been
        /// called.
        /// </summary>
        ~SerialOutput()
        {
            DeInit();
        }

        public int Init(string com, int Rate)
        {
            int ret = 0;
            try
            {
                m_strComNum = com;
                m_nRate = Rate;

                // The port object is reused across calls, so a second Init reopens the same
                // instance with the new name and rate.
                if (m_Sort == null)
                {
                    m_Sort = new System.IO.Ports.SerialPort();
                }

                if (m_Sort != null)
                {
                    ret = OpenSerialPort(m_strComNum, m_nRate);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").ErrorFormat("[err={0}] Init error ", ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// After DeInit the port field is null, so Init must run again before SendData.
        /// </summary>
        public void DeInit()
        {
            if (m_Sort != null)
            {
                m_Sort.Close();
                m_Sort = null;
            }
        }

        public int SendData(byte[] data)
        {
            if (m_Sort.IsOpen)
            {
                try
                {
                    // A return of 0 means the write completed; -1 covers both a closed port and a
                    // write that threw.
                    m_Sort.Write(data, 0, data.Length);

                    return 0;
                }
                catch (Exception ex)
                {
                    SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").ErrorFormat("[err={0}] SendData error", ex.Message);
                }
            }
            else
            {
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").ErrorFormat("[Port={0}]  Port open fail", m_strComNum);
            }

            return -1;
        }

        public int OpenSerialPort(String strComNum, int nRate)
        {
            try
            {
                if (!m_Sort.IsOpen)
                {
                    m_Sort.PortName = strComNum;
                    m_Sort.BaudRate = nRate;

                    // Open throws for an unknown or busy port name; that is caught below and
                    // reported as -1.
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
                SingleInstance<logger>.GetInstance().log("PriteNexSerialPlugin").ErrorFormat("[err={0}]", ex.Message);

                return -1;
            }
        }

        /// <summary>
        /// Compares against the values last stored by Init, not by OpenSerialPort; the name check
        /// is case-sensitive, so "com2" against "COM2" counts as changed.
        /// </summary>
        public bool IsChanged(String strComNum, int nRate)
        {
            if (strComNum.Equals(m_strComNum) && nRate == m_nRate)
            {
                return false;
            }
            return true;
        }
    }
}
