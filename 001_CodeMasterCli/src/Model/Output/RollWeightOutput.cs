/*
 * Drives a serial device from a measured weight: each result JSON is compared against a threshold,
 * and one of two hex command sequences is written to the port. The constructor copies the
 * configuration, derives the threshold and opens the port. DoOutput then waits the configured
 * delay, picks the forward or rollback sequence and sends its start command, optionally followed
 * by an end command after the continue time. The threshold depends on the shared WindowsManger
 * CommonConfig.WeightRate, so RefreshWeight must be called after that rate changes. Send failures
 * are logged and reported as "FAILED".
 */
using System;
using System.IO.Ports;
using CodeMasterCli.Utils;
using CodeMasterCli.Model.Configs;
using Newtonsoft.Json;
using CodeMasterCli.Model.WindowsModule;
using System.Threading;


namespace CodeMasterCli.Model.Output
{
    class RollWeightOutput
    {

        public bool m_bIsEnble;                     //串口模块是否开启
        public string m_strComNum = "";                    //串口号
        public int m_nRate;                         //波特率
        public int m_nDelayTime;                      //延迟时间,单位ms
        /// <summary>
        /// Holds the raw configured weight text, so RefreshWeight can rebuild m_dWeight when
        /// WeightRate changes.
        /// </summary>
        private string m_strWeight;
        public double m_dWeight;                      //标准重量,单位kg
        public int m_nContinueTime;                   //持续动作时间,单位ms
        public string m_strForewordStartData = "";        //重量不大于标准时,启动动作数据
        public string m_strForewordEndData = "";          //重量不大于标准时,结束动作数据
        public string m_strRollbackStartData = "";         //重量大于标准时,启动动作数据
        public string m_strRollbackEndData = "";           //重量大于标准时,结束动作数据

        /// <summary>
        /// There is one SerialPort per instance. OpenSort configures and opens it, and it stays
        /// open until CloseSerialPort.
        /// </summary>
        SerialPort m_Sort = new SerialPort();

        public RollWeightOutput()
        {
        }
        /// <summary>
        /// A conversion error in the configuration, for example a non-numeric Weight, throws out of
        /// the constructor before the port is opened.
        /// </summary>
        public RollWeightOutput(RollWeightParas rollWeightParas)
        {
            m_bIsEnble = rollWeightParas.IsEnable;
            // ComNum is a bare number, so 3 becomes "COM3".
            m_strComNum = string.Format("COM{0}",rollWeightParas.ComNum);
            m_nRate = Convert.ToInt32(rollWeightParas.Rate);
            m_nDelayTime = Convert.ToInt32(rollWeightParas.DelayTime);
            m_strWeight = rollWeightParas.Weight;
            // The threshold is the configured weight times WeightRate. For example, Weight "2.5"
            // with a rate of 1000 gives 2500, the value that measured weights are compared with.
            m_dWeight = Convert.ToDouble(m_strWeight) * SingleInstance<WindowsManger>.GetInstance().CommonConfig.WeightRate;
            m_nContinueTime = Convert.ToInt32(rollWeightParas.ContinueTime);
            m_strForewordStartData = rollWeightParas.ForewordStartData;
            m_strForewordEndData = rollWeightParas.ForewordEndData;
            m_strRollbackStartData = rollWeightParas.RollbackStartData;
            m_strRollbackEndData = rollWeightParas.RollbackEndData;
            Init();
        }
        ~RollWeightOutput()
        {
        }

        /// <summary>
        /// Always returns 0, so the result of OpenSort is visible only in the log.
        /// </summary>
        public int Init()
        {
            OpenSort();
            return 0;
        }

        /// <summary>
        /// Applies the name and baud rate and opens the port. Returns 0 on success and -1 after
        /// logging any exception.
        /// </summary>
        private int OpenSort()
        {
            if (!m_Sort.IsOpen)
            {
                m_Sort.PortName = m_strComNum;
                m_Sort.BaudRate = m_nRate;
                try
                {
                    m_Sort.Open();
                    SingleInstance<Logger>.GetInstance().log.DebugFormat("[ComNum={0}] opened.", m_strComNum);
                    return 0;
                }
                catch (Exception e)
                {
                    SingleInstance<Logger>.GetInstance().log.Error(e);
                    return -1;
                }
            }
            else
            {
                try
                {
                    m_Sort.PortName = m_strComNum;
                    m_Sort.BaudRate = m_nRate;
                    m_Sort.Close();
                    m_Sort.Open();
                    SingleInstance<Logger>.GetInstance().log.DebugFormat("[ComNum={0}] reopened.", m_strComNum);
                    return 0;
                }
                catch (Exception e)
                {
                    SingleInstance<Logger>.GetInstance().log.Error(e);
                    return -1;
                }
            }
        }


        /// <summary>
        /// Writes the whole buffer in one call. Returns 0 on success, and -1 if the port is not
        /// open or the write throws.
        /// </summary>
        private int SendData(byte[] data)
        {
            if (m_Sort.IsOpen)
            {
                try
                {
                    m_Sort.Write(data, 0, data.Length);
                    return 0;
                }
                catch (Exception e)
                {
                    SingleInstance<Logger>.GetInstance().log.Error(e);

                }
            }
            else
            {
                SingleInstance<Logger>.GetInstance().log.Warn(string.Format("[ComNum={0}] Port is used", m_strComNum));
            }
            return -1;
        }

        public void CloseSerialPort()
        {
            try
            {
                m_Sort.Close();
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
            }
        }

        public string DoOutput(string strJsonData)
        {
            // A malformed JSON string makes DeserializeObject throw, and DoOutput does not catch
            // it.
            FusionJsonResult fusionJsonResult = JsonConvert.DeserializeObject<FusionJsonResult>(strJsonData);

            string strResult = "FAILED";

            // The delay blocks the calling thread before any command is sent. A value of 0 or less
            // skips it.
            if (m_nDelayTime > 0)
            {
                Thread.Sleep(m_nDelayTime);
            }

            // Weights at or below the threshold take the forward path and heavier ones take the
            // rollback path. With a threshold of 2500, "2400" and "2500" go forward and "2600"
            // rolls back. A null weight converts to 0 and therefore goes forward.
            if (Convert.ToDouble(fusionJsonResult.weight) <= m_dWeight)
            {
                strResult = SendForewordData();
            }
            else
            {
                strResult = SendRollbackData();
            }
            return strResult;
        }

        /// <summary>
        /// Returns "FAILED" without sending if no start data is configured, or if the start or end
        /// write fails. "OK" requires the start write to succeed and, when end data is set, the end
        /// write too. Between the two writes it sleeps for m_nContinueTime, so the device holds the
        /// started action for that long.
        /// </summary>
        public string SendForewordData()
        {
            string strResult = "FAILED";

            if (string.IsNullOrEmpty(m_strForewordStartData))
            {
                return strResult;
            }
            int nRet = SendData(HexStringToBytes(m_strForewordStartData));
            if (nRet == 0)
            {
                strResult = "OK";
            }
            else
            {
                SingleInstance<Logger>.GetInstance().log.DebugFormat("[ret={0}] Send ForewordStartData Error.", nRet);
                return strResult;
            }

            if (!string.IsNullOrEmpty(m_strForewordEndData))
            {
                if (m_nContinueTime > 0)
                {
                    Thread.Sleep(m_nContinueTime);
                }

                nRet = SendData(HexStringToBytes(m_strForewordEndData));
                if (nRet == 0)
                {
                    strResult = "OK";
                }
                else
                {
                    SingleInstance<Logger>.GetInstance().log.DebugFormat("[ret={0}] Send ForewordEndData Error.", nRet);
                    return strResult;
                }

            }
            return strResult;
        }


        /// <summary>
        /// Follows the same sequence as SendForewordData, using the rollback start and end data.
        /// </summary>
        public string SendRollbackData()
        {
            string strResult = "FAILED";

            if (string.IsNullOrEmpty(m_strRollbackStartData))
            {
                return strResult;
            }
            int nRet = SendData(HexStringToBytes(m_strRollbackStartData));
            if (nRet == 0)
            {
                strResult = "OK";
            }
            else
            {
                SingleInstance<Logger>.GetInstance().log.DebugFormat("[ret={0}] Send RollbackStartData Error.", nRet);
                return strResult;
            }

            if (!string.IsNullOrEmpty(m_strRollbackEndData))
            {
                if (m_nContinueTime > 0)
                {
                    Thread.Sleep(m_nContinueTime);
                }

                nRet = SendData(HexStringToBytes(m_strRollbackEndData));
                if (nRet == 0)
                {
                    strResult = "OK";
                }
                else
                {
                    SingleInstance<Logger>.GetInstance().log.DebugFormat("[ret={0}] Send RollbackEndData Error.", nRet);
                    return strResult;
                }

            }
            return strResult;
        }


        public int ParseCmd(string strCmdName, string ppCmd, int nCmdLen)
        {
            return 0;
        }


        /// <summary>
        /// Tokens must be hex bytes separated by exactly one space, so "01 0F" gives {0x01, 0x0F}.
        /// An empty token from doubled spaces, or a value above FF, makes Convert.ToByte throw, and
        /// the sending methods do not catch that exception.
        /// </summary>
        public static byte[] HexStringToBytes(string hs)
        {
            string[] hsList = hs.Trim().Split(' ');//去字符串两边的空格，没有这一步处理会影响到下面将数据存到数组
            byte[] buf = new byte[hsList.Length];
            for (int i = 0; i < hsList.Length; i++)
            {
                buf[i] = Convert.ToByte(hsList[i], 16);//16进制缓存数据，如“24 AA 3B”
            }
            return buf;
        }

        /// <summary>
        /// Concatenates two uppercase hex digits per byte with no separator, so {0x24, 0xAA} gives
        /// "24AA". Null gives an empty string.
        /// </summary>
        public static String byteToHexStr(byte[] bytes)
        {
            string returnStr = "";
            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    returnStr += bytes[i].ToString("X2");
                }
            }
            return returnStr;
        }

        /// <summary>
        /// Recomputes the threshold from the stored weight text and the current WeightRate. On
        /// failure the previous threshold stays in effect.
        /// </summary>
        public void RefreshWeight()
        {
            try
            {
                m_dWeight = Convert.ToDouble(m_strWeight) * SingleInstance<WindowsManger>.GetInstance().CommonConfig.WeightRate;
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
            }
        }
    }
}
