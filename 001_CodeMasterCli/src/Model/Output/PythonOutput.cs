/*
 * Drives a native extension DLL that loads a Python file and runs functions from it, so that
 * output data can be processed by a script. SetFilePath loads the file and must come first.
 * CheckDataIsCorrect and DoOutput then call functions by name with a string argument. Every native
 * call and every read of the stored path runs under one static lock, so calls from all instances
 * and threads are serialized. Native failures are logged, and exceptions become -1 or "Failed".
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using CodeMasterCli.Utils;

namespace CodeMasterCli.Model.Output
{
    public class PythonOutput
    {
        /// <summary>
        /// The lock is static, so it guards the process-wide native state for every instance, while
        /// m_strFilePath below belongs to each instance.
        /// </summary>
        private static Object oLockDll = new object();

        public PythonOutput()
        {
        }

        [DllImport("CPythonExtend.dll", CharSet = CharSet.Ansi, EntryPoint = "CPythonLoadExtendFile")]
        private static extern int CPythonLoadExendFile(String filePath);
        [DllImport("CPythonExtend.dll", CharSet = CharSet.Ansi, EntryPoint = "CPythonProcessData")]
        private static extern IntPtr CPythonProcessData(String funcName, String inputmsg);
        [DllImport("CPythonExtend.dll", CharSet = CharSet.Ansi, EntryPoint = "CPythonCheckDataIsCorrect")]
        private static extern int CPythonCheckDataIsCorrect(String funcName, String inputmsg);

        private string m_strFilePath = "";
        public string GetFilePath()
        {
            // Monitor.Enter sets bTaken only once the lock is really held, so the finally block
            // never releases a lock it did not take.
            bool bTaken = false;
            try
            {
                Monitor.Enter(oLockDll, ref bTaken);
                return m_strFilePath;
            }
            finally
            {
                if (bTaken)
                {
                    Monitor.Exit(oLockDll);
                }
            }
        }

        /// <summary>
        /// The path is stored before loading, so GetFilePath reports it even when the native load
        /// returns a non-zero code or throws. Exceptions are logged, not rethrown.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public void SetFilePath(string filePath)
        {
            int nResult = 0;
            bool bTaken = false;
            try
            {
                Monitor.Enter(oLockDll, ref bTaken);
                try
                {
                    m_strFilePath = filePath;
                    nResult = CPythonLoadExendFile(m_strFilePath);
                    if (nResult != 0)
                    {
                        SingleInstance<Logger>.GetInstance().log.ErrorFormat("[path={0}] Load Python File Error.", m_strFilePath);
                    }
                    else
                    {
                        SingleInstance<Logger>.GetInstance().log.InfoFormat("[path={0}] Load Python File Success.", m_strFilePath);
                    }
                }
                catch (Exception e)
                {
                    SingleInstance<Logger>.GetInstance().log.ErrorFormat("Load Python File error {0}", e.Message);
                }
            }
            finally
            {
                if (bTaken)
                {
                    Monitor.Exit(oLockDll);
                }
            }
        }

        /// <summary>
        /// Returns the native result for funcName unchanged, or -1 if the call throws.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public int CheckDataIsCorrect(string funcName, string inputmsg)
        {
            try
            {
                bool bTaken = false;
                try
                {
                    Monitor.Enter(oLockDll, ref bTaken);
                    return CPythonCheckDataIsCorrect(funcName, inputmsg);
                }
                finally
                {
                    if (bTaken)
                    {
                        Monitor.Exit(oLockDll);
                    }
                }
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
                return -1;
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public string DoOutput(string strData)
        {
            try
            {
                bool bTaken = false;
                try
                {
                    Monitor.Enter(oLockDll, ref bTaken);
                    // Always calls the script function named "ProcessData". The returned pointer
                    // is read as a null-terminated ANSI string, and a null pointer yields a null
                    // string.
                    IntPtr p = CPythonProcessData("ProcessData", strData);
                    return Marshal.PtrToStringAnsi(p);
                }
                finally
                {
                    if (bTaken)
                    {
                        Monitor.Exit(oLockDll);
                    }
                }
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
                // This failure string is "Failed", not the "FAILED" used by the other outputs, so
                // callers comparing exact text must allow for it.
                return "Failed";
            }
        }
    }
}
