/*
 * Declares the entry points of the native HttpModule.dll, called with stdcall and with the URL
 * marshalled as an ANSI string. Create returns an int handle that the other calls take. The post
 * and get calls return a pointer that HttpOutPutManager reads as NUL-terminated text.
 */
using IPluginProtocol;
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace HttpOutputPlugin
{
    internal class HttpDLLOutPut
    {
        [HandleProcessCorruptedStateExceptions]
        [DllImport("HttpModule.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int HttpModuleCreate(int nType);

        [HandleProcessCorruptedStateExceptions]
        [DllImport("HttpModule.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int HttpModuleDelete(int nHandle);

        /// <summary>
        /// data is a byte buffer of dataLen bytes. header points to headerSize fixed slots of
        /// headerLen bytes each, packed that way by HttpPostMsg.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        [DllImport("HttpModule.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr HttpModulePost(int nHandle, string url, IntPtr data, int dataLen, int timeOut, IntPtr header, int headerLen, int headerSize);

        [HandleProcessCorruptedStateExceptions]
        [DllImport("HttpModule.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr HttpsModulePost(int nHandle, string url, IntPtr data, int dataLen, int timeOut, IntPtr header, int headerLen, int headerSize);

        [HandleProcessCorruptedStateExceptions]
        [DllImport("HttpModule.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr HttpModuleGet(int nHandle, string url, int timeOut);
    }
}
