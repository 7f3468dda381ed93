/*
 * Drives the native HTTP module through one stored handle. HttpInit must run first to create it,
 * HttpPostMsg and HttpGetMsg send requests with it, and HttpDeInit deletes it. Requests copy
 * managed strings into native memory, pass pointers, and read the returned pointer back as
 * NUL-terminated text. The methods report 0 on success and -1 on failure, and they catch and log
 * exceptions rather than throw them.
 */
using PriteNex.Common;
using IPluginProtocol;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace HttpOutputPlugin
{
    internal class HttpOutPutManager
    {
       
        /// <summary>
        /// Stays -1 until HttpInit succeeds; HttpPostMsg refuses to send while it is negative.
        /// </summary>
        private int m_nHandle = -1;

        /// <summary>
        /// Sends strData and puts the decoded reply in strResp. strResp stays unchanged when the
        /// call fails or the handle is invalid.
        /// </summary>
        public int HttpPostMsg(string strUrl, string strData, int nDataLen, int nTimeOut, List<string> lsHeader, int nHeaderLen, ref string strResp)
        {
            int result = 0;
            IntPtr ptrData = IntPtr.Zero;
            int headerCount = lsHeader.Count;
            // Headers go in fixed-width slots: with two headers and nHeaderLen 256 the buffer is
            // 512 bytes, and the second header starts at offset 256. Unused bytes stay zero, so a
            // header shorter than its slot ends in NUL. A header running past the end of the
            // buffer makes Array.Copy throw, giving -1.
            byte[] arrHeader = new byte[headerCount * nHeaderLen];
            //获取列表header所在内存
            System.Runtime.InteropServices.GCHandle handle = GCHandle.Alloc(arrHeader, GCHandleType.Pinned);
            try
            {
                IntPtr ptrHeader = IntPtr.Zero;
                int index = 0;
                foreach (var item in lsHeader)
                {
                    byte[] header = Encoding.Default.GetBytes(item);
                    Array.Copy(header, 0, arrHeader, index * nHeaderLen, header.Length);
                    index++;
                }

                ptrHeader = Marshal.UnsafeAddrOfPinnedArrayElement(arrHeader, 0);

                // The length sent is the UTF-8 byte count, so "é" counts as two bytes.
                byte[] arrData = Encoding.UTF8.GetBytes(strData);
                ptrData = Marshal.AllocHGlobal(arrData.Length);
                Marshal.Copy(arrData, 0, ptrData, arrData.Length);

                if (m_nHandle >= 0)
                {
                    // The scheme of the URL chooses the HTTPS call.
                    if (strUrl.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                    {
                        IntPtr pRes = HttpDLLOutPut.HttpsModulePost(m_nHandle, strUrl, ptrData, arrData.Length, nTimeOut, ptrHeader, nHeaderLen, headerCount);
                        strResp = MarshalNativeToManaged(pRes);

                    }
                    else
                    {
                        IntPtr pRes = HttpDLLOutPut.HttpModulePost(m_nHandle, strUrl, ptrData, arrData.Length, nTimeOut, ptrHeader, nHeaderLen, headerCount);
                        strResp = MarshalNativeToManaged(pRes);
                        SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").DebugFormat("get Res:{0}", strResp);
                    }
                }
                else
                {
                    result = -1;
                    SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").Error("Error,invalid handle!");
                }
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").Error(ex);
                result = -1;

            }
            finally
            {
                //释放list header 内存
                handle.Free();

            }
            // Freed after the finally block, once the native call has returned. A failure before
            // AllocHGlobal leaves the pointer zero and skips this step.
            if (ptrData != IntPtr.Zero)
            {
                //释放post data内存
                Marshal.FreeHGlobal(ptrData);
            }

            return result;
        }


        /// <summary>
        /// Copies bytes up to the first zero byte and decodes them as UTF-8; for example, the bytes
        /// 'o', 'k', 0 give "ok". A null pointer gives an empty string.
        /// </summary>
        public string MarshalNativeToManaged(IntPtr pNativeData)
        {
            if(pNativeData == IntPtr.Zero)
            {
                return "";
            }
            List<byte> bytes = new List<byte>();
            int offset = 0;
            while (true)
            {
                byte data = Marshal.ReadByte(pNativeData, offset);
                if (data == '\0')
                    break;
                else
                    bytes.Add(data);
                offset++;
            }
            return Encoding.UTF8.GetString(bytes.ToArray(), 0, bytes.Count);
        }

        /// <summary>
        /// Creates the module with type 0 and keeps its handle; a negative handle or an exception
        /// returns -1.
        /// </summary>
        public int HttpInit()
        {
            try
            {
                int result = 0;


                m_nHandle = HttpDLLOutPut.HttpModuleCreate(0);
                SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").ErrorFormat("m_nHandle；{0}", m_nHandle);
                if (m_nHandle < 0)
                {
                    result = -1;
                }

                return result;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").Error(ex);
                return -1;
            }
        }

        public int HttpDeInit()
        {
            try
            {
                return HttpDLLOutPut.HttpModuleDelete(m_nHandle);
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").Error(ex);
                return -1;
            }

        }

        /// <summary>
        /// Reads the reply as ANSI text and returns 0 unless an exception is caught.
        /// </summary>
        public int HttpGetMsg(string strUrl, int nTimeOut, ref string strResp)
        {
            try
            {
                IntPtr pRes = HttpDLLOutPut.HttpModuleGet(m_nHandle, strUrl, nTimeOut);
                strResp = Marshal.PtrToStringAnsi(pRes);

                return 0;
            }
            catch (Exception ex)
            {
                SingleInstance<logger>.GetInstance().log("PriteNexHttpPlugin").Error(ex);
                return -1;
            }
        }
    }
}
