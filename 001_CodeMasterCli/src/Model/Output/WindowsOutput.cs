/*
 * Calls a native output DLL through P/Invoke; strings are marshalled as ANSI and the stdcall
 * convention is used. Every public method catches exceptions, logs them and returns a fallback
 * value (-1 or "FAILED"), so native errors do not reach callers as exceptions. The code treats a
 * return of 0 from the native calls as success and logs any other value.
 */
namespace CodeMasterCli.Model.Output
{
    using CodeMasterCli.Utils;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    using System.Windows;

    /// <summary>
    /// Windows模式进行数据输出
    /// </summary>
    public class WindowsOutput
    {
        /// <summary>
        /// windows输出dll初始化
        /// </summary>
        /// <param name="strFileName"></param>
        /// <returns></returns>
        [DllImport(@"OutputModule/WindowsOutputModule.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "WindowsOutputInit")]
        private static extern int WindowsOutputInit(String strFileName);

        /// <summary>
        /// windows输出dll反初始化
        /// </summary>
        [DllImport(@"OutputModule/WindowsOutputModule.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "WindowsOutputDeInit")]
        private static extern void WindowsOutputDeInit();

        /// <summary>
        /// Windows消息输出
        /// </summary>
        /// <param name="strMsg"></param>
        /// <returns></returns>
        [DllImport(@"OutputModule/WindowsOutputModule.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "WindowsOutputMessage")]
        private static extern IntPtr WindowsOutputMessage(String strMsg);

        /// <summary>
        /// Passes the interval through unchanged; its unit is set by the native side.
        /// </summary>
        [DllImport(@"OutputModule/WindowsOutputModule.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, EntryPoint = "WindowsOutputSetTimeInterval")]
        private static extern int WindowsOutputSetTimeInterval(int nTime);

        /// <summary>
        /// On .NET Framework 4 and later this attribute lets the catch below receive
        /// corrupted-state exceptions, such as access violations raised inside the native call.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public int InitWindows(String strFileName)
        {
            try
            {
                // De-initializing first lets InitWindows be called again without a separate
                // DeInitWindows call.
                WindowsOutputDeInit();
                int nRet = WindowsOutputInit(strFileName);
                if (nRet != 0)
                {
                    SingleInstance<Logger>.GetInstance().log.DebugFormat("[ret={0}] open windows error.", nRet);
                }
                // The native code is returned as is, so callers see 0 on success and the native
                // error value otherwise.
                return nRet;
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                // -1 marks a managed exception, as distinct from codes the native call returns.
                return -1;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public void DeInitWindows()
        {
            try
            {
                WindowsOutputDeInit();
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public String DoOutput(String strJsonData)
        {
            // Returned when the native call throws; if it returns a null pointer, the result is
            // null instead.
            String ret = "FAILED";
            try
            {
                IntPtr ptr = WindowsOutputMessage(strJsonData);
                // Reads a null-terminated ANSI string from the pointer; this code never frees the
                // pointer.
                ret = Marshal.PtrToStringAnsi(ptr);
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }

            return ret;
        }

        [HandleProcessCorruptedStateExceptions]
        public int SetTimeInterval(int time)
        {
            try
            {
                int nRet = WindowsOutputSetTimeInterval(time);
                if(nRet != 0)
                {
                    SingleInstance<Logger>.GetInstance().log.DebugFormat("[ret={0}] WindowsOutput SetTimeInterval Wrror.", nRet);
                }
                return nRet;
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                // Same -1 convention as InitWindows for a managed exception.
                return -1;
            }
        }
    }
}
