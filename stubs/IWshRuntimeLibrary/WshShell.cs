// Stand-in for the COM interop class WshShell (Windows Script Host): creates the real "WScript.Shell" object by ProgID and hands back its shortcuts as IWshShortcut.
using System;
using System.Reflection;

namespace IWshRuntimeLibrary
{
    public class WshShell
    {
        private readonly object _shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell", true));

        /// <summary>
        /// Opens the .lnk file when it exists, otherwise a new shortcut that Save writes there.
        /// </summary>
        public object CreateShortcut(string pathLink)
        {
            object shortcut = _shell.GetType().InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null, _shell, new object[] { pathLink });
            return new WshShortcut(shortcut);
        }
    }
}
