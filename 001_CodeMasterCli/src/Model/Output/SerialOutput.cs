/*
 * Wraps the native serial output module. OpenSerialPort starts it on a named port and baud rate,
 * DoOutput sends strings through it, and CloseSerialPort shuts it down. Native status 0 means
 * success, while other codes and exceptions are logged and turned into -1 or "FAILED" rather than
 * thrown.
 */
using System;
using System.Runtime.InteropServices;
using CodeMasterCli.Utils;

namespace CodeMasterCli.Model.Output
{
    public class SerialOutput
    {
        #region DLL Import
        /// <summary>
        /// strComNum is passed to the native module as an ANSI string, and this class does not
        /// build or check the port name.
        /// </summary>
        [DllImport("OutputModule/SerialOutputModule.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "SerialOutputInit")]
        private static extern int SerialOutputInit(string strComNum,int nRate);

        [DllImport("OutputModule/SerialOutputModule.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "SerialOutputDeInit")]
        private static extern void SerialOutputDeInit();

        [DllImport("OutputModule/SerialOutputModule.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "SerialOutputMessage")]
        private static extern int SerialOutputMessage(string inputmsg);
        #endregion

        #region Open,Close,DoOutput
        /// <summary>
        /// The attribute lets the catch block receive access violations and similar corrupted-state
        /// exceptions raised inside the native module.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public int OpenSerialPort(string strComNum,int nRate)
        {
            try
            {
                // Deinitialising first lets OpenSerialPort be called again to switch port or rate
                // without a separate close.
                SerialOutputDeInit();
                int nRet = SerialOutputInit(strComNum, nRate);
                if (nRet != 0)
                {
                    SingleInstance<Logger>.GetInstance().log.DebugFormat("[ret={0}] Open Serial Port Error.", nRet);
                }
                return nRet;
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
                return -1;
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public void CloseSerialPort()
        {
            try
            {
                SerialOutputDeInit();

            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
            }
        }

        /// <summary>
        /// Unlike PositionOutput.DoOutput, an exception here also yields "FAILED", so there are
        /// only two outcomes.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public string DoOutput(string strData)
        {
            string strResult = "FAILED";
            try
            {
                int nRet = SerialOutputMessage(strData);
                if (nRet == 0)
                {
                    strResult = "OK";
                }
            }
            catch (Exception e)
            {
                SingleInstance<Logger>.GetInstance().log.Error(e);
            }
            return strResult;
        }
        #endregion
    }
}
