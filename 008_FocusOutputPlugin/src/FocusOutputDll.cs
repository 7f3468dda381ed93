/*
 * Declares the four native entry points of FocusOutputModule.dll with the StdCall convention and
 * ANSI strings. The library is loaded on the first call, so a missing module shows up then as a
 * DllNotFoundException, which each FocusOutput method catches and logs.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace FocusOutputPlugin
{
    public class FocusOutputDll
    {
        [DllImport(".\\Components\\PriteNexServer\\Plugins\\FocusOutputPlugin\\FocusOutputModule.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        [HandleProcessCorruptedStateExceptions]
        public static extern int FocusOutputInit(int nLanguage);

        [DllImport(".\\Components\\PriteNexServer\\Plugins\\FocusOutputPlugin\\FocusOutputModule.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        [HandleProcessCorruptedStateExceptions]
        public static extern void FocusOutputDeInit();

        [DllImport(".\\Components\\PriteNexServer\\Plugins\\FocusOutputPlugin\\FocusOutputModule.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        [HandleProcessCorruptedStateExceptions]
        public static extern int FocusOutputMessage(string strData);

        /// <summary>
        /// Character interval and Enter delay in milliseconds; nMode is a FOCUS_OUTPUT_MODE value.
        /// </summary>
        [DllImport(".\\Components\\PriteNexServer\\Plugins\\FocusOutputPlugin\\FocusOutputModule.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        [HandleProcessCorruptedStateExceptions]
        public static extern int FocusOutputSetTimeandMode(int nTime, int nMode, int nEnterDelayTime);
    }
}
