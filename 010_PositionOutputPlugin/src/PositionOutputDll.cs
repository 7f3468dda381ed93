/*
 * Declares the native entry points of the position-output module that `PositionOutput` calls.
 * Every import uses the StdCall convention and ANSI string marshalling.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace PositionOutputPlugin
{
    public class PositionOutputDll
    {
        /// <summary>
        /// The DLL path is relative, so where the module is found depends on the process's current
        /// directory when the first call loads it. If it cannot be found, that call throws.
        /// </summary>
        [DllImport(".\\Components\\PriteNexServer\\Plugins\\PositionOutputPlugin\\PositionOutputModule.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        [HandleProcessCorruptedStateExceptions]
        public static extern int PositionOutputInit(int nLanguage);

        [DllImport(".\\Components\\PriteNexServer\\Plugins\\PositionOutputPlugin\\PositionOutputModule.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        [HandleProcessCorruptedStateExceptions]
        public static extern void PositionOutputDeInit();

        /// <summary>
        /// With `CharSet.Ansi`, `strData` is converted to the system ANSI code page, so characters
        /// outside that code page do not reach the module unchanged.
        /// </summary>
        [DllImport(".\\Components\\PriteNexServer\\Plugins\\PositionOutputPlugin\\PositionOutputModule.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        [HandleProcessCorruptedStateExceptions]
        public static extern int PositionOutputMessage(string strData);

        [DllImport(".\\Components\\PriteNexServer\\Plugins\\PositionOutputPlugin\\PositionOutputModule.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        [HandleProcessCorruptedStateExceptions]
        public static extern int PositionOutputSetTimeInterval(int nTime);
    }
}
