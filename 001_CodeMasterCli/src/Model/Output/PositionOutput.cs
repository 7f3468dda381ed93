/*
 * Wraps the native position output module so the rest of the program can start it, send it
 * messages and set its interval, turning native status codes and exceptions into simple results.
 * Each wrapper calls one export of OutputModule/PositionOutputModule.dll, and a native return of 0
 * means success. InitFocus must run before DoOutput or SetTimeInterval, and DeInitFocus ends the
 * session. Failures are logged through the Logger singleton instead of being thrown.
 */
using System;
using System.Runtime.InteropServices;
using CodeMasterCli.Utils;

namespace CodeMasterCli.Model.Output
{
    public class PositionOutput
    {
        #region DLL Import
        /// <summary>
        /// StdCall with ANSI marshalling means .NET strings are converted to single-byte strings in
        /// the system code page before each native call.
        /// </summary>
        [DllImport("OutputModule/PositionOutputModule.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "PositionOutputInit")]
        private static extern int PositionOutputInit();

        [DllImport("OutputModule/PositionOutputModule.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "PositionOutputDeInit")]
        private static extern void PositionOutputDeInit();

        [DllImport("OutputModule/PositionOutputModule.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "PositionOutputMessage")]
        private static extern int PositionOutputMessage(string strMsg);

        [DllImport("OutputModule/PositionOutputModule.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "PositionOutputSetTimeInterval")]
        private static extern int PositionOutputSetTimeInterval(int nTime);
        #endregion


        #region Init&DeInit
        /// <summary>
        /// HandleProcessCorruptedStateExceptions lets the catch block below receive corrupted-state
        /// exceptions, such as an access violation inside the native module, which .NET Framework
        /// would otherwise not deliver to managed catch blocks.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public int InitFocus()
        {
            try
            {
                // Deinitialising first means a repeated InitFocus restarts the module instead of
                // initialising it twice.
                PositionOutputDeInit();
                int nRet = PositionOutputInit();
                if (nRet != 0)
                {
                    SingleInstance<Logger>.GetInstance().log.DebugFormat("[ret={0}] Open focus error.", nRet);
                }
                return nRet;
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
                // An exception is reported as -1, the same shape as a native error code.
                return -1;
            }
        }
        /// <summary>
        /// Deinit Focus
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public void DeInitFocus()
        {
            try
            {
                PositionOutputDeInit();

            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
            }
        }
        #endregion

        #region DoOutput
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public string DoOutput(string strJsonData)
        {
            try
            {
                // Native 0 maps to "OK" and any other code to "FAILED". An exception gives an
                // empty string, so callers can see three distinct outcomes.
                string strResult = "FAILED";
                int nRet = PositionOutputMessage(strJsonData);
                if (nRet == 0)
                {
                    strResult = "OK";
                }
                return strResult;
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
                return "";
            }
        }
        #endregion

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public int SetTimeInterval(int time)
        {
            try
            {
                int nRet = PositionOutputSetTimeInterval(time);
                if (nRet != 0)
                {
                    SingleInstance<Logger>.GetInstance().log.DebugFormat("[ret={0}] PositionOutput SetTimeInterval error.", nRet);
                }
                return nRet;
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
                return -1;
            }
        }
    }
}
