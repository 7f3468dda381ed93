/*
 * Writes a Windows minidump of the running process through DbgHelp's MiniDumpWriteDump.
 * TryWriteMiniDump names the file inside the given folder using the current local time, to the
 * second. If it is called while an exception is being handled, it uses the overload that attaches
 * the exception details; otherwise it uses the plain overload.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace CodeMasterCli.Utils
{
    /// <summary>
    /// dmp相关文件工具类
    /// </summary>
    public class MiniDumpUtils
    {
        [DllImport("kernel32.dll")]
        static extern int GetCurrentThreadId();

        [DllImport("DbgHelp.dll")]
        static extern bool MiniDumpWriteDump(IntPtr hProcess, int processId,
            IntPtr fileHandle, MiniDumpType dumpType,
            ref MiniDumpExceptionInfo excepInfo,
            IntPtr userInfo, IntPtr extInfo);

        [DllImport("DbgHelp.dll")]
        static extern bool MiniDumpWriteDump(IntPtr hProcess, int processId,
            IntPtr fileHandle, MiniDumpType dumpType,
            IntPtr excepParam, IntPtr userInfo, IntPtr extInfo);

        public static bool TryWriteMiniDump(string path, MiniDumpType dmpType)
        {
            var dmpPath = string.Format("{0}\\CodePlatformClient_{1:yyyyMMddHHmmss}.dmp", path, DateTime.Now);
            // OpenOrCreate reuses an existing file of the same name, which happens when two dumps
            // fall in the same second. A missing folder makes this constructor throw, and that
            // exception is not caught here.
            using (var nativeDmpStream = new FileStream(dmpPath, System.IO.FileMode.OpenOrCreate))
            {
                Process process = Process.GetCurrentProcess();

                var excepInfo = new MiniDumpExceptionInfo();
                excepInfo.ThreadId = GetCurrentThreadId();
                // This is IntPtr.Zero when no exception is currently being handled, which selects
                // the plain overload below.
                excepInfo.ExceptionPointers = Marshal.GetExceptionPointers();
                // True tells DbgHelp that the exception pointers refer to memory in the dumped
                // process, which here is the caller itself.
                excepInfo.ClientPointers = true;

                // The result is MiniDumpWriteDump's own success flag, so false means the native
                // write failed.
                return nativeDmpStream.SafeFileHandle != null
                    && (excepInfo.ExceptionPointers == IntPtr.Zero
                        // No exception available, writing a normal dump.
                        ? MiniDumpWriteDump(process.Handle,
                                        process.Id,
                                        nativeDmpStream.SafeFileHandle.DangerousGetHandle(),
                                        dmpType,
                                        IntPtr.Zero,
                                        IntPtr.Zero, IntPtr.Zero)
                        : MiniDumpWriteDump(process.Handle,
                                        process.Id,
                                        nativeDmpStream.SafeFileHandle.DangerousGetHandle(),
                                        dmpType,
                                        ref excepInfo,
                                        IntPtr.Zero, IntPtr.Zero));
            }
        }
    }
}
