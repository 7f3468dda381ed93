/*
 * Declares three entry points of the native CMDebugInfoSDK.dll, imported with the Cdecl calling
 * convention and ANSI string marshalling. It also declares DebugInfo, a plain record that carries
 * a module name, a type, a time, a message and a package ID.
 */
using System;
using IPluginProtocol;

namespace PriteNexServerWPF.Utils
{
    public class CMDebugInfoSDKUtils
    {
        /// <summary>
        /// Each import hands back the native int unchanged (PreserveSig) and does not record the
        /// last Win32 error, so a failure shows up only in the return value.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        [System.Runtime.InteropServices.DllImport("CMDebugInfoSDK.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = false, PreserveSig = true)]
        public static extern int CMDebugInfoInit();

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        [System.Runtime.InteropServices.DllImport("CMDebugInfoSDK.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = false, PreserveSig = true)]
        public static extern int CMDebugInfoDeInit();

        /// <summary>
        /// nLen is passed beside the array, so the caller states how many bytes of str to send
        /// rather than the marshaller taking the array's length.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        [System.Runtime.InteropServices.DllImport("CMDebugInfoSDK.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = false, PreserveSig = true)]
        public static extern int CMDebugInfoSendData(byte[] str, int nLen);

    }

    /// <summary>
    /// Holds public fields only and has no behaviour. Time is a string, so its format is whatever
    /// the producer writes.
    /// </summary>
    public class DebugInfo
    {
        /// <summary>
        /// 模块名称，指任务控制（JobControl）、称重（Weighing）、抓拍（SnapPicture）、图像识别（PictureRecognization）
        /// </summary>
        public string ModuleName;

        /// <summary>
        /// 数据类型，指调试信息的类型值
        /// </summary>
        public DebugInfoTypeEnum Type;

        /// <summary>
        /// 时间，指调试信息的发布时间
        /// </summary>
        public string Time;

        /// <summary>
        /// 消息， 指调试信息的具体信息内容，比如是称台状态信息的数据
        /// </summary>
        public string Msg;

        /// <summary>
        /// 图片ID， 指和调试信息相关联的图片ID
        /// </summary>
        public string PackageId;
    }
}
