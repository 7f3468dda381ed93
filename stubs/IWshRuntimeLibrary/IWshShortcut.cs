// Stand-in for the COM interop interface IWshShortcut (Windows Script Host): the shortcut properties the client sets or reads, and Save.
namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string WorkingDirectory { get; set; }
        int WindowStyle { get; set; }
        string Description { get; set; }
        string IconLocation { get; set; }
        void Save();
    }
}
