/*
 * Writes a Windows minidump of the current process through DbgHelp's MiniDumpWriteDump. The short
 * overload names the file from the local time and delegates to the full overload. That overload
 * opens the file, gathers the current thread id and any exception pointers, and picks one of two
 * P/Invoke signatures depending on whether an exception is being handled. The Win32 call's boolean
 * result is returned.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;

namespace PriteNexServerWPF.Utils
{
    public class MiniDumpUtils
    {
        #region MiniDump工具

        /// <summary>
        /// 线程代码
        /// </summary>
        /// <returns></returns>
        [DllImport("kernel32.dll")]
        private static extern int GetCurrentThreadId();

        /// <summary>
        /// 写转储文件(windows提供的接口)
        /// </summary>
        /// <param name="hProcess"></param>
        /// <param name="processId"></param>
        /// <param name="fileHandle"></param>
        /// <param name="dumpType"></param>
        /// <param name="excepInfo"></param>
        /// <param name="userInfo"></param>
        /// <param name="extInfo"></param>
        /// <returns></returns>
        [DllImport("DbgHelp.dll", EntryPoint = "MiniDumpWriteDump")]
        private static extern bool MiniDumpWriteDump(IntPtr hProcess,
            int processId,
            IntPtr fileHandle,
            MiniDumpType dumpType,
            ref MiniDumpExceptionInfo excepInfo,
            IntPtr userInfo,
            IntPtr extInfo);

        /// <summary>
        /// 写转储文件(windows提供的接口)
        /// </summary>
        /// <param name="hProcess"></param>
        /// <param name="processId"></param>
        /// <param name="fileHandle"></param>
        /// <param name="dumpType"></param>
        /// <param name="excepParam"></param>
        /// <param name="userInfo"></param>
        /// <param name="extInfo"></param>
        /// <returns></returns>
        [DllImport("DbgHelp.dll", EntryPoint = "MiniDumpWriteDump")]
        private static extern bool MiniDumpWriteDump(IntPtr hProcess,
            int processId,
            IntPtr fileHandle,
            MiniDumpType dumpType,
            IntPtr excepParam,
            IntPtr userInfo,
            IntPtr extInfo);


        /// <summary>
        /// 尝试记录dmp
        /// </summary>
        /// <param name="dmpType"></param>
        /// <returns></returns>
        public static bool TryWriteMiniDump(MiniDumpType dmpType)
        {
            // The name has the form yyyyMMddHHmmss.dmp and is relative to the current directory,
            // so two dumps within the same second open the same file.
            string dmpFileName = $"{DateTime.Now:yyyyMMddHHmmss}.dmp";
            return TryWriteMiniDump(dmpFileName, dmpType);
        }

        /// <summary>
        /// 尝试创建dmp
        /// </summary>
        /// <param name="dmpFileName">dmp 文件名</param>
        /// <param name="dmpType">转储文件类型</param>
        /// <returns></returns>
        public static bool TryWriteMiniDump(string dmpFileName, MiniDumpType dmpType)
        {
            using (FileStream fs = new FileStream(dmpFileName, FileMode.OpenOrCreate))
            {
                var process = Process.GetCurrentProcess();
                // Marshal.GetExceptionPointers returns IntPtr.Zero when no exception is being
                // handled. ClientPointers = true states that the pointers belong to the address
                // space of the process being dumped, which here is this process.
                var exceptionInfo = new MiniDumpExceptionInfo()
                {
                    ThreadId = GetCurrentThreadId(),
                    ExceptionPointers = Marshal.GetExceptionPointers(),
                    ClientPointers = true
                };
                if (fs.SafeFileHandle != null)
                {
                    // With no exception in flight, the overload that takes IntPtr.Zero is used, so
                    // the dump carries no exception record. Otherwise the struct is passed by
                    // reference.
                    return exceptionInfo.ExceptionPointers == IntPtr.Zero
                        ? MiniDumpWriteDump(process.Handle, process.Id, fs.SafeFileHandle.DangerousGetHandle(), dmpType, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero)
                        : MiniDumpWriteDump(process.Handle, process.Id, fs.SafeFileHandle.DangerousGetHandle(), dmpType, ref exceptionInfo, IntPtr.Zero, IntPtr.Zero);
                }
                else
                {
                    return false;
                }

            }
        }
        #endregion
    }
}
