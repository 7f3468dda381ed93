/*
 * Pulls car IDs out of fixed-length byte frames read from a TCP stream and hands them to the
 * protocol stack. SetProcessCarIdParam must run first: it stores the protocol and loads the start
 * and end bytes, offsets, lengths, function code and decoding mode from the business parameters.
 * ProcessCarIdMsg then joins each read with the bytes left in m_lReceiveBuffer and scans it for
 * frames. It checks the optional function code and decodes the ID as ASCII text or as a hex number
 * before passing it to SetCarCode. A trailing partial frame stays in m_lReceiveBuffer for the next
 * call, so that buffer is state shared between calls.
 */
using PriteNex.Common;
using IPluginProtocol;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TcpOutputPluginWithCarId
{
    class ProcessCarId:SingleInstance<ProcessCarId>
    {
        #region 成员变量
        /// <summary>
        /// Default frame layout: start byte 0x02, end byte 0x03, car ID at frame offset 2 for 4
        /// bytes; SetProcessCarIdParam replaces all of these.
        /// </summary>
        private byte m_bCarIdStart = 0x02;
        private byte m_bCarIdEnd = 0x03;
        private int m_nCarIdLocal = 2;
        private int m_nCarIdLength = 4;
        /// <summary>
        /// 内部协议栈
        /// </summary>
        private TcpProtocol _protocol = null;
        /// <summary>
        /// 默认车牌
        /// </summary>
        private string defaultCarId;
        /// <summary>
        /// 功能码
        /// </summary>
         private bool m_bFuctionCodeEnable = false;
         /// <summary>
         /// Offset and length of the function code inside a frame, counted from the start byte;
         /// read only when m_bFuctionCodeEnable is true.
         /// </summary>
         private int m_nFuctionCodeLocal = 1;
         private int m_nFuctionCodeLength = 1;
        /// <summary>
         /// 0ASCII，1Hex(16)
        /// </summary>
        private int m_nCarCodeType = 0;
        /// <summary>
        /// 功能码
        /// </summary>
        private byte[] m_szFuctionCode = null;
        /// <summary>
        /// 传入数据消息长度
        /// </summary>
        private int m_nCarMsgLength = 10;
        /// <summary>
        /// 车牌上报结果
        /// </summary>
        public readonly int CarCodeMsg = 11002;
     /// <summary>
     /// 车辆信息接收缓存
     /// </summary>
        public List<byte> m_lReceiveBuffer=new List<byte>();
        /// <summary>
        /// 默认车牌
        /// </summary>
        public string DefaultCarId { get { return defaultCarId; } set { defaultCarId = value; } }
     
        /// <summary>
        /// ocr接口回调类型
        /// </summary>
        private int OCROutputType;
        /// <summary>
        /// ocr接口回调类型
        /// </summary>
        public int OutputType { get { return OCROutputType; } set { OCROutputType = value; } }
        #endregion
        #region 公共方法
       
        /// <summary>
        /// 设置协议栈
        /// </summary>
        /// <param name="BussineeParam">企业参数</param>
        /// <param name="protocol">协议栈</param>
        public void SetProcessCarIdParam(ParamModel BussineeParam, TcpProtocol protocol = null)
        {
            try
            {    
                // A null protocol keeps whichever protocol was stored before, so later calls can
                // update parameters without passing it again.
                if (protocol != null)
                {
                    _protocol = protocol;
                }
              
                // Split always yields at least one element, and HexStringToByteArray returns a
                // one-byte zero array on error, so indexing [0] does not throw; a bad marker
                // string becomes 0x00.
                m_bCarIdStart = HexStringToByteArray(BussineeParam.CarIdMsgStart)[0];
                m_bCarIdEnd = HexStringToByteArray(BussineeParam.CarIdMsgEnd)[0];
               
                m_nCarIdLocal = BussineeParam.CarIdLocal;
                m_nCarIdLength = BussineeParam.CarIdLength;
                defaultCarId = BussineeParam.DefaultCarCode;
                m_bFuctionCodeEnable = BussineeParam.FuctionCodeEnable;
                m_nFuctionCodeLength = BussineeParam.FuctionCodeLength;
                m_nFuctionCodeLocal = BussineeParam.FuctionCodeLocal;
                m_nCarCodeType = BussineeParam.CarMessageType;
                // CheckByteEquals compares lengths first, so this string must hold exactly
                // m_nFuctionCodeLength bytes or no frame will match.
                m_szFuctionCode = HexStringToByteArray(BussineeParam.FunctionCode);
                OutputType = BussineeParam.CarIdOutputType;
                m_nCarMsgLength = BussineeParam.CarMsgLength;
            }
            catch (Exception ex)
            {
                // An exception here skips every assignment after the failing one, leaving those
                // fields at their earlier values.
                SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").Error(ex);
            }
        }
        /// <summary>
        /// 字符串转16进制
        /// </summary>
        /// <param name="strHex">以空格分隔的十六进制字符串</param>
        public static byte[] HexStringToByteArray(string strHex)//转换十六进制
        {
            // Splits on single spaces and converts each token as hex, e.g. "02 3 1F" gives 0x02,
            // 0x03, 0x1F.
            try
            {
               
            string[] strHexValueSplit = strHex.Split(' ');
            byte[] bytes = new byte[strHexValueSplit.Count()];

            for (int i = 0; i < strHexValueSplit.Count(); i++)
            {
                // A single digit is padded, so "3" is read as "03".
                if (strHexValueSplit[i].Length == 1)
                {
                    strHexValueSplit[i] = "0" + strHexValueSplit[i];
                }
                if (strHexValueSplit[i].Length == 2)//格式为十六进制(ox)
                {
                    bytes[i] = Convert.ToByte(strHexValueSplit[i], 16);
                }
                else
                {
                    // Tokens of any other length, such as "123" or the empty tokens from doubled
                    // spaces, become 0 instead of failing.
                    bytes[i] = 0;
                }
            }
            return bytes;
            }catch(Exception ex)
            {
                // Convert.ToByte throws on a non-hex token like "zz", and Split throws on null;
                // both land here.
                SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").ErrorFormat("[{0}]ProcessHexError[{1}]",ex,strHex);
                // A one-byte zero array is returned so callers that read element [0] still get a
                // value.
                byte[] szErr=new byte[1];
                return szErr;
            }
        }

        /// <summary>
        /// 判断是否为16进制字符串
        /// </summary>
        public static bool UserfulHexString(string input)
        {
            // Null or empty input is rejected before any parsing.
            if (string.IsNullOrEmpty(input)) return false;
            byte b = 0;
            // Spaces are removed first, so pairs come from the joined digits: "A 1B" becomes
            // "A1B", is padded to "0A1B" and parsed as 0x0A, 0x1B.
            input = input.Replace(" ", "");
            if (input.Length % 2 != 0) input = "0" + input;
            for (int i = 0; i < input.Length; i += 2)
            {
                if (!byte.TryParse(input.Substring(i, 2), System.Globalization.NumberStyles.HexNumber, null, out b)) return false;
            }
            return true;
        }

        /// <summary>
        /// Frames one TCP read into car IDs. Bytes carried over from the previous call are placed
        /// in front of the read, and each complete frame is decoded and passed on. A frame cut off
        /// at the end of the read is kept back for the next call.
        /// </summary>
        public void ProcessCarIdMsg(byte[] szRecv)
        {
            try
            {
                
                // A read shorter than one frame waits in the buffer until enough bytes have
                // arrived; with length 10, reads of 6 and then 5 bytes are processed together as
                // 11 bytes.
                if (szRecv.Length < m_nCarMsgLength)
                {
                  
                    m_lReceiveBuffer.AddRange(szRecv);
                    if (m_lReceiveBuffer.Count < m_nCarMsgLength)
                    {
                        return;
                    }
                    szRecv = m_lReceiveBuffer.ToArray();
                    m_lReceiveBuffer.Clear();
                }
                // Reaches this only for reads of at least a full frame; leftover bytes from the
                // last call are put in front so a frame split across reads is rejoined.
                if (m_lReceiveBuffer.Count > 0)
                {
                    _protocol.SendDebugInfoToClient(string.Format("ListCount[{0}]",m_lReceiveBuffer.Count), DebugInfoTypeEnum.Normal);
                    m_lReceiveBuffer.AddRange(szRecv);
                    szRecv = m_lReceiveBuffer.ToArray();
                    m_lReceiveBuffer.Clear();
                }
             
                // Scan state for the frame currently being tried; it is reset after each accepted
                // frame.
                int nFirstMsgHead=0;
                int nTailPos = 0;
                bool bFindHrad = false;
                bool bFindTail = false;
                for (int i = 0; i < szRecv.Length; i++)
                {

                    
                    if (szRecv[i] == m_bCarIdStart&&!bFindHrad)
                    {
                        nFirstMsgHead = i;
                        bFindHrad = true;
                       
                        // A head too close to the end of the buffer to hold a whole frame is kept
                        // (below the loop) and completed by the next read.
                        if (i + m_nCarMsgLength > szRecv.Length)
                        {
                            break;
                        }
                        // The tail is checked at the fixed offset head + m_nCarMsgLength - 1; with
                        // the default length 10, a head at index 3 needs the tail at index 12.
                        if (szRecv[i + m_nCarMsgLength - 1] == m_bCarIdEnd)
                        {
                       
                            nTailPos = i + m_nCarMsgLength - 1;
                            bFindTail = true;
                        }
                        else
                        {
                            // A start byte without the end byte at the expected offset is dropped,
                            // and the scan resumes at the next byte, so a start value inside data
                            // is skipped.
                            bFindHrad = false;
                        }
                    }

                    // With header and tail checking off, the read is cut into frames of
                    // m_nCarMsgLength bytes from i on; a shorter rest is kept for the next read.
                    if (!_protocol.BussinessParam.HeaderTailEnable)
                    {

                        bFindHrad = true;
                        nFirstMsgHead = i;
                        if (i + m_nCarMsgLength > szRecv.Length)
                        {
                            break;
                        }
                        bFindTail = true;
                        nTailPos = i + m_nCarMsgLength - 1;
                    }
                    // With header and tail checking on, nothing is taken unless a head and tail
                    // were found and the span exceeds the ID length; with length 10, tail minus
                    // head is 9, which passes for an ID length of 4.
                    if (((!bFindHrad)||(!bFindTail)||(nTailPos <= nFirstMsgHead) || ((nTailPos - nFirstMsgHead) < (m_nCarIdLength+1))) && _protocol.BussinessParam.HeaderTailEnable)
                    {
                        continue;
                    }
                    // The frame copy starts at the start byte, so m_nCarIdLocal and
                    // m_nFuctionCodeLocal are offsets from index 0 of the frame.
                    byte[] szFrame = new byte[nTailPos - nFirstMsgHead + 1];
                    Array.Copy(szRecv, nFirstMsgHead, szFrame, 0, (nTailPos - nFirstMsgHead + 1));
                    bool bFuctionCodeMatch = true;
                    if (m_bFuctionCodeEnable)
                    {
                        byte[] szFuctionCode = new byte[m_nFuctionCodeLength];
                        // If offset plus length runs past the frame, Array.Copy throws; the outer
                        // catch logs it and the rest of this read, including any partial frame, is
                        // not kept.
                        Array.Copy(szFrame, m_nFuctionCodeLocal, szFuctionCode, 0, m_nFuctionCodeLength);
                        if (!CheckByteEquals(szFuctionCode, m_szFuctionCode))
                        {
                            bFuctionCodeMatch = false;
                        }
                    }
                    if (bFuctionCodeMatch)
                    {
                    string szCarCodeValue = string.Empty;
                    byte[] szCarId = new byte[m_nCarIdLength];
                    Array.Copy(szFrame, m_nCarIdLocal, szCarId, 0, m_nCarIdLength);
                    // Type 0 reads the bytes as ASCII, e.g. 31 32 33 34 gives "1234"; any other
                    // type reads them as one hex number, e.g. 00 00 04 D2 gives "000004D2" and
                    // then "1234".
                    if (m_nCarCodeType==0)
                    {
                        szCarCodeValue = Encoding.ASCII.GetString(szCarId);
                    }
                    else
                    {
                        szCarCodeValue = BitConverter.ToString(szCarId).Replace("-", "");
                        // Convert.ToInt32 with base 16 treats eight digits as two's complement, so
                        // FF FF FF FF gives "-1"; more than 4 ID bytes overflows and throws.
                        szCarCodeValue = Convert.ToInt32(szCarCodeValue, 16).ToString();
                    }
                
                        if (_protocol != null)
                        {

                            _protocol.SetCarCode(szCarCodeValue);
                            _protocol.SendDebugInfoToClient(string.Format("Recv CarId,CallBack CarId:[{0}]", szCarCodeValue), DebugInfoTypeEnum.Normal);
                        }
                        SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").InfoFormat("Recv CarId,CallBack CarId:[{0}]", szCarCodeValue);
                    }
                        // A frame that fails the function-code check is still consumed here. i
                        // then moves to the frame's last byte, so the loop's i++ lands on the next
                        // frame's first byte; a head at 3 with length 10 sets i to 12, and
                        // scanning resumes at 13.
                        nFirstMsgHead = 0;
                        nTailPos = 0;
                        bFindHrad = false;
                        bFindTail = false;
                        i = i + m_nCarMsgLength - 1;
                 
                    

                }
                // bFindHrad remains true when the scan broke on a frame that would run past the
                // end. Its bytes from the head on are saved, and bytes before the head, or a read
                // with no start byte, are discarded.
                if (bFindHrad)
                {
                    byte[] szDataHex = new byte[szRecv.Length - nFirstMsgHead];
                    Array.Copy(szRecv, nFirstMsgHead, szDataHex, 0, szDataHex.Length);
                    m_lReceiveBuffer.AddRange(szDataHex);
                }
              
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexTCPWithCarIdPlugin").Error(ex);
            }
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// Returns false if either array is null or the lengths differ; otherwise it compares byte
        /// by byte.
        /// </summary>
        private bool CheckByteEquals(byte[] sz1, byte[] sz2)
        {
            if (sz1==null||sz2==null)
            {
                return false;
            }
            if (sz1.Length!=sz2.Length)
            {
                return false;
            }
            for (int i = 0; i < sz1.Length; i++)
            {
                if (sz1[i] != sz2[i])
                {
                    return false;
                }
            }
            return true;
        }
        #endregion
    }
}
