/*
 * Declares the exports of CMComponentSDK.dll and wraps each one in a static method that turns
 * managed exceptions into a log entry and a -1 result. Outgoing text is encoded as UTF-8 and sent
 * with its byte count. Replies and message callbacks return native pointers, which ConvertPtrToStr
 * copies out. The two short helpers build on CMPostMessageToServer and
 * CMPostMessageToDstComponent, and CMSetCallback hands three managed delegates to the native side.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using IPluginProtocol;
using PriteNex.Common;

namespace PriteNexServerWPF.Utils
{
	/// <summary>
	/// Thin wrappers over the component messaging library (after 001 CMComponentSDKUtils). Each
	/// public wrapper catches managed exceptions, logs them and returns a failure value (-1 or
	/// nothing) instead of throwing, so callers must check the return code.
	/// </summary>
	public class CMComponentSDKUtils
	{
		#region CMComponentSDK
		/// <summary>
		/// Every import uses StdCall and CharSet.Ansi, so the only plain string argument, the
		/// method name of CMGetDstComponentInfo, crosses as ANSI text; message bodies go as byte
		/// arrays.
		/// </summary>
		[DllImport("CMComponentSDK.dll", EntryPoint = "CMComponentInit", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
		private static extern Int32 CMComponentInitSDK();

		[DllImport("CMComponentSDK.dll", EntryPoint = "CMComponentDeInit", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
		private static extern Int32 CMComponentDeInitSDK();

		[DllImport("CMComponentSDK.dll", EntryPoint = "CMComponentRegister", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
		private static extern Int32 CMComponentRegisterSDK();

		[DllImport("CMComponentSDK.dll", EntryPoint = "CMComponentUnRegister", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
		private static extern Int32 CMComponentUnRegisterSDK();

		/// <summary>
		/// The reply comes back as a native pointer in strRecvMsg, with its byte length in
		/// nRecvLen. ConvertPtrToStr turns it into text.
		/// </summary>
		[DllImport("CMComponentSDK.dll", EntryPoint = "CMGetDstComponentInfo", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
		private static extern Int32 CMGetDstComponentInfoSDK(Int32 nDstComponentId, string strMethodName, byte[] strMsg, Int32 nMsgLen, ref IntPtr strRecvMsg, ref int nRecvLen, Int32 nTimeout);

		[DllImport("CMComponentSDK.dll", EntryPoint = "CMPostMessageToDstComponent", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
		private static extern int CMPostMessageToDstComponentSDK(Int32 nDstComponentId, Int32 nSeq, Int32 nMsgType, byte[] strMsg, Int32 nMsgLen);

		[DllImport("CMComponentSDK.dll", EntryPoint = "CMPostMessageToServer", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
		private static extern int CMPostMessageToServerSDK(Int32 nMsgType, byte[] strMsg, Int32 nMsgLen);

        /// <summary>
        /// The marshaler creates native function pointers for the delegates but does not keep them
        /// alive. The caller must hold references to them for as long as the native side may call
        /// back.
        /// </summary>
        [DllImport("CMComponentSDK.dll", EntryPoint = "CMSetCallback", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        private static extern void CMSetCallbackSDK(CMComponentSDKMessageCallback fMsgCallback, CMComponentSDKMethodCallback fMethodCallback, CMComponentSDKEventCallback fEventCallback, IntPtr instanceCur);
        #endregion

        #region CMComponentSDK
        /// <summary>
        /// On .NET Framework this attribute lets the catch below also receive corrupted-state
        /// exceptions, such as access violations inside the native call, so they are logged and
        /// returned as -1.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public static Int32 CMComponentInit()
		{
			try
			{
				return CMComponentInitSDK();
			}
			catch (System.Exception ex)
			{
				SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
				return -1;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		public static Int32 CMComponentDeInit()
		{
			try
			{
				return CMComponentDeInitSDK();
			}
			catch (System.Exception ex)
			{
				SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
				return -1;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		public static Int32 CMComponentRegister()
		{
			try
			{
				return CMComponentRegisterSDK();
			}
			catch (System.Exception ex)
			{
				SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
				return -1;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		public static Int32 CMComponentUnRegister()
		{
			try
			{
				return CMComponentUnRegisterSDK();
			}
			catch (System.Exception ex)
			{
				SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
				return -1;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		public static Int32 CMGetDstComponentInfo(Int32 nDstComponentId, string strMethodName, string strMsg, Int32 nMsgLen, ref IntPtr strRecvMsg, ref int nRecvLen, Int32 nTimeout)
		{
			try
			{
				// A null strMsg makes GetBytes throw, and the catch returns -1. The length sent is
				// the UTF-8 byte count, so "中" counts as 3.
				byte[] bytes = Encoding.UTF8.GetBytes(strMsg);
				// The native call fills strRecvMsg and nRecvLen. When the catch returns -1, they
				// keep whatever values the caller passed in.
				return CMGetDstComponentInfoSDK(nDstComponentId, strMethodName, bytes, bytes.Length, ref strRecvMsg, ref nRecvLen, nTimeout);
			}
			catch (System.Exception ex)
			{
				SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
				return -1;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		public static Int32 CMPostMessageToDstComponent(Int32 nDstComponentId, Int32 nSeq, Int32 nMsgType, string strMsg, Int32 nMsgLen)
		{
			try
			{
				byte[] bytes = Encoding.UTF8.GetBytes(strMsg);
				return CMPostMessageToDstComponentSDK(nDstComponentId, nSeq, nMsgType, bytes, bytes.Length);
			}
			catch (System.Exception ex)
			{
				SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
				return -1;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		public static Int32 CMPostMessageToServer(Int32 nMsgType, string strMsg, Int32 nMsgLen)
		{
			try
			{
				byte[] bytes = Encoding.UTF8.GetBytes(strMsg);
				return CMPostMessageToServerSDK(nMsgType, bytes, bytes.Length);
			}
			catch (System.Exception ex)
			{
				SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
				return -1;
			}
		}

		/// <summary>
		/// The form the gateway and the plugins' componentMsgCallback use: the length is always
		/// the UTF-8 byte count, so it is not passed.
		/// </summary>
		public static Int32 CMPostMessageToServer(Int32 nMsgType, string strMsg)
		{
			// Null becomes "", so an empty message is posted instead of taking the -1 path.
			return CMPostMessageToServer(nMsgType, strMsg ?? string.Empty, 0);
		}

		/// <summary>
		/// 回复方法调用. The SDK's export for answering a method call is not declared anywhere in
		/// this code; the reply goes back to the calling component with the call's sequence number.
		/// </summary>
		public static Int32 CMResponseMethod(Int32 nSrcId, Int32 nSeq, string strMsg)
		{
			// The reply goes to nSrcId with the caller's sequence number and message type 0; null
			// text becomes empty.
			return CMPostMessageToDstComponent(nSrcId, nSeq, 0, strMsg ?? string.Empty, 0);
		}

		/// <summary>
		/// Copies a native UTF-8 reply of len bytes; a zero pointer gives "".
		/// </summary>
		public static String ConvertPtrToStr(IntPtr ptr, int len)
		{
			// A zero pointer or a length of zero or less yields "" without reading memory. A
			// 6-byte reply holding two three-byte characters decodes to two characters.
			if (ptr == IntPtr.Zero || len <= 0)
			{
				return "";
			}
			byte[] bytes = new byte[len];
			// Exactly len bytes are read, so no terminating zero is needed, and the native buffer
			// is not released here.
			Marshal.Copy(ptr, bytes, 0, len);
			return Encoding.UTF8.GetString(bytes);
		}

        //回调函数
        public delegate void CMComponentSDKMessageCallback(Int32 nMsgType, Int32 nSrcId, Int32 nDstId, Int32 nSeq, IntPtr strMsg, Int32 nLen, IntPtr user);
        /// <summary>
        /// With no UnmanagedFunctionPointer attribute, these delegates use the platform default
        /// convention and ANSI strings. strMethod and strMsg therefore arrive as ANSI text, unlike
        /// the message callback, whose body is a raw pointer.
        /// </summary>
        public delegate void CMComponentSDKMethodCallback(string strMethod, Int32 nSrcId, Int32 nDstId, Int32 nSeq, string strMsg, Int32 nLen, IntPtr user);
        public delegate void CMComponentSDKEventCallback(Int32 nEventType, string strMsg, Int32 nLen, IntPtr user);

        [HandleProcessCorruptedStateExceptions]
        public static void CMSetCallback(CMComponentSDKMessageCallback fMsgCallback, CMComponentSDKMethodCallback fMethodCallback, CMComponentSDKEventCallback fEventCallback, IntPtr instanceCur)
        {
            try
            {
                // Failures are only logged, since no return code is given back to the caller.
                CMSetCallbackSDK(fMsgCallback, fMethodCallback, fEventCallback, instanceCur);
            }
            catch (System.Exception ex)
            {
                SingleInstance<logger>.GetInstance().log(CGatewayConfig.LOG_NAME).Error(ex);
            }
        }
        #endregion
    }
}
