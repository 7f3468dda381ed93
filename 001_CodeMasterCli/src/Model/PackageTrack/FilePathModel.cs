/*
 * Holds a single file path in the public field filePath.
 */
namespace CodeMasterCli.Model.PackageTrack
{
    public class FilePathModel
    {
        public string filePath;
    }
}
