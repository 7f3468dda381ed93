/*
 * Holds a code, a weight, a volume, three dimensions and a date as strings, all empty by default.
 */
namespace CodeMasterCli.Model
{
    class FusionJsonResult
    {
        public string code = "";
        public string weight = "";
        public string volume = "";
        public string length = "";
        public string width = "";
        public string height = "";
        public string date = "";
    }
}
