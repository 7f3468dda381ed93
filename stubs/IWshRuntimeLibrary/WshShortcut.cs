// Stand-in for the COM shortcut object of WScript.Shell: forwards each IWshShortcut member to the real COM object by late binding.
using System.Reflection;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// Only five of IWshShortcut's properties are forwarded here; the COM interface's Arguments,
    /// Hotkey, FullName and RelativePath are not.
    /// </summary>
    internal class WshShortcut : IWshShortcut
    {
        private readonly object _shortcut;

        public WshShortcut(object shortcut)
        {
            _shortcut = shortcut;
        }

        public string TargetPath { get { return (string)Get("TargetPath"); } set { Set("TargetPath", value); } }
        public string WorkingDirectory { get { return (string)Get("WorkingDirectory"); } set { Set("WorkingDirectory", value); } }
        public int WindowStyle { get { return (int)Get("WindowStyle"); } set { Set("WindowStyle", value); } }
        public string Description { get { return (string)Get("Description"); } set { Set("Description", value ?? string.Empty); } }
        public string IconLocation { get { return (string)Get("IconLocation"); } set { Set("IconLocation", value); } }

        public void Save()
        {
            _shortcut.GetType().InvokeMember("Save", BindingFlags.InvokeMethod, null, _shortcut, null);
        }

        private object Get(string name)
        {
            return _shortcut.GetType().InvokeMember(name, BindingFlags.GetProperty, null, _shortcut, null);
        }

        private void Set(string name, object value)
        {
            _shortcut.GetType().InvokeMember(name, BindingFlags.SetProperty, null, _shortcut, new object[] { value });
        }
    }
}
