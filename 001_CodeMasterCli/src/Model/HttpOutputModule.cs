/*
 * Sends data over HTTP through a native module addressed by an integer handle. HttpOutput creates
 * the handle when it is constructed and keeps the URL, method and timeout set by its setters.
 * DoOutput routes data to DoGet or DoPost and reduces the native reply to "OK", a localized
 * timeout message, or an empty string. HttpOutputDll binds the native exports and wraps each one
 * so exceptions are logged and turned into -1 or IntPtr.Zero instead of propagating.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using CodeMasterCli.Utils;
using System.Runtime.ExceptionServices;
using System.Web;
using CodeMasterCli.Model.ResourcesManger;

namespace CodeMasterCli.Model
{
    public class HttpOutput
    {
        /// <summary>
        /// NONE, and any undefined number, makes DoOutput send nothing.
        /// </summary>
        public enum HTTPOUTPUT_TYPE
        {
            NONE = 0,
            DO_POST = 1,
            DO_GET = 2
        };
        /// <summary>
        /// Logs the url and data at debug level and returns 0; its signature matches the
        /// MessageCallback shape.
        /// </summary>
        private int HttpMessageCallBack(string url, string data, int dataLen, IntPtr param)
        {
            SingleInstance<Logger>.GetInstance().log.DebugFormat("[url={0}] {1}", url, data);
            return 0;
        }

        /// <summary>
        /// -1 marks that there is no native module: it is the starting value, what a failed create
        /// returns, and what DeInit resets to.
        /// </summary>
        int m_nHandle = -1;
        HTTPOUTPUT_TYPE m_nOutputType;
        /// <summary>
        /// Passed unchanged to every post and get call.
        /// </summary>
        int m_nTimeout = 1000;
        string m_strUrl = "";
        public HttpOutput()
        {
            m_nHandle = HttpOutputDll.HttpModuleCreate(0);
        }
        /// <summary>
        /// The finalizer releases the native module if DeInit was not called explicitly; DeInit
        /// resets the handle, so a second call does nothing.
        /// </summary>
        ~HttpOutput()
        {
            DeInit();
        }
        public void DeInit()
        {
            if (m_nHandle != -1)
            {
                HttpOutputDll.HttpModuleDelete(m_nHandle);
                m_nHandle = -1;
            }
        }
        public void SetHttpOutputUrl(string strUrl)
        {
            m_strUrl = strUrl;
        }
        /// <summary>
        /// The int is cast without checks; only 1 (post) and 2 (get) lead to a request.
        /// </summary>
        public void SetOutputType(int nType)
        {
            m_nOutputType = (HTTPOUTPUT_TYPE)nType;
        }
        public void SetOutputTimeout(int nTimeout)
        {
            m_nTimeout = nTimeout;
        }
        public string DoOutput(string strData)
        {
            try
            {
                string strRet = "";

                if (m_nOutputType == HTTPOUTPUT_TYPE.DO_GET)
                {
                    strRet = DoGet(strData);
                }
                else if (m_nOutputType == HTTPOUTPUT_TYPE.DO_POST)
                {
                    strRet = DoPost(strData);
                }
                else
                {
                    SingleInstance<Logger>.GetInstance().log.WarnFormat("[outputType={0}] don't exist.", m_nOutputType);
                    return "";
                }
                // An empty or null reply, which includes a zero pointer from the native call,
                // becomes the localized upload-timeout text. Any non-empty body, say {"code":0},
                // becomes just "OK", and its content is dropped.
                if (strRet == "" || strRet == null)
                {
                    strRet = (string)SingleInstance<LanguageResources>.GetInstance().GetResource("outPutHttpUploadOverTime");
                }
                else
                {
                    strRet = "OK";
                }
                return strRet;
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                // Returns the same empty string as an unsupported output type does.
                return "";
            }
        }

        public string DoPost(string strData)
        {
            string strRet = "";
            try
            {
                // The body is sent as UTF-8 bytes with their byte count, so "é" counts as 2, not
                // 1; no headers are passed.
                var utf8Data = Encoding.UTF8.GetBytes(strData);
                strRet = Marshal.PtrToStringAnsi(HttpOutputDll.HttpModulePost(m_nHandle, m_strUrl, utf8Data, utf8Data.Length, m_nTimeout, null, 0, 0));
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }

            return strRet;
        }

        public string DoGet(string strData)
        {
            string strRet = "";
            try
            {
                // The whole payload is URL-encoded and appended after a single '?'. So "a=1&b=2"
                // travels as one encoded token, "a%3d1%26b%3d2", not as two parameters. Empty data
                // sends the bare URL.
                strData = HttpUtility.UrlEncode(strData);
                string strGetPath = string.IsNullOrEmpty(strData) ? m_strUrl : string.Format("{0}?{1}", m_strUrl, strData);
                // The reply pointer is read as an ANSI string; a zero pointer yields null.
                strRet = Marshal.PtrToStringAnsi(HttpOutputDll.HttpModuleGet(m_nHandle, strGetPath, m_nTimeout));
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }

            return strRet;
        }
    }

#pragma warning disable 0169,0168
    /// <summary>
    /// Private externs bind the HttpModule.dll exports with ANSI strings and stdcall. The public
    /// wrappers are the entry points; they catch and log exceptions and return -1 or IntPtr.Zero
    /// instead.
    /// </summary>
    public class HttpOutputDll
    {
        /// <summary>
        /// Code that passes this delegate to HttpModuleSetServerCallback must keep it referenced
        /// for as long as native code may call it, or the garbage collector can reclaim it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]  //定义Delegate,The attribute for callback function
        public delegate int MessageCallback(string url, string data, int dataLen, IntPtr param);

        //创建模块，返回句柄
        [DllImport("HttpModule.dll", EntryPoint = "HttpModuleCreate", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int HttpModuleCreateSDK(int nType);
        //删除模块
        [DllImport("HttpModule.dll", EntryPoint = "HttpModuleDelete", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int HttpModuleDeleteSDK(int nHandle);
        //发送post请求
        [DllImport("HttpModule.dll", EntryPoint = "HttpModulePost", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr HttpModulePostSDK(int nHandle, string url, byte[] data, int dataLen, int timeOut, string[] header, int headerLen, int headerSize);
        //发送get请求
        [DllImport("HttpModule.dll", EntryPoint = "HttpModuleGet", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr HttpModuleGetSDK(int nHandle, string url, int timeOut);
        //开始监听，可以用来接收数据
        [DllImport("HttpModule.dll", EntryPoint = "HttpModuleStartListen", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int HttpModuleStartListenSDK(int nHandle, string ip, int port);
        //停止监听
        [DllImport("HttpModule.dll", EntryPoint = "HttpModuleStopListen", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int HttpModuleStopListenSDK(int nHandle);
        //注册监听回调函数
        [DllImport("HttpModule.dll", EntryPoint = "HttpModuleSetServerCallback", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int HttpModuleSetServerCallbackSDK(int nHandle, MessageCallback fCallBack, IntPtr param);

        /// <summary>
        /// The attribute lets the catch block receive corrupted-state exceptions, such as access
        /// violations raised in native code, on .NET Framework; every wrapper below carries it.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public static int HttpModuleCreate(int nType)
        {
            try
            {
                return HttpModuleCreateSDK(nType);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return -1;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public static int HttpModuleDelete(int nHandle)
        {
            try
            {
                return HttpModuleDeleteSDK(nHandle);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return -1;
            }
        }

        /// <summary>
        /// header, headerLen and headerSize are passed straight through; DoPost sends null and
        /// zeros.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public static IntPtr HttpModulePost(int nHandle, string url, byte[] data, int dataLen, int timeOut, string[] header, int headerLen, int headerSize)
        {
            try
            {
                return HttpModulePostSDK(nHandle, url, data, dataLen, timeOut, header, headerLen, headerSize);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return IntPtr.Zero;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public static IntPtr HttpModuleGet(int nHandle, string url, int timeOut)
        {
            try
            {
                return HttpModuleGetSDK(nHandle, url, timeOut);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// Listening takes an IP string and a port on an existing handle.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public static int HttpModuleStartListen(int nHandle, string ip, int port)
        {
            try
            {
                return HttpModuleStartListenSDK(nHandle, ip, port);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return -1;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public static int HttpModuleStopListen(int nHandle)
        {
            try
            {
                return HttpModuleStopListenSDK(nHandle);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return -1;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public static int HttpModuleSetServerCallback(int nHandle, MessageCallback fCallBack, IntPtr param)
        {
            try
            {
                return HttpModuleSetServerCallbackSDK(nHandle, fCallBack, param);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return -1;
            }
        }
#pragma warning restore 0169,0168
    }
}
