/*
 * Three version reports, one per SDK family: each has an SDK version string, and two of them add a
 * pair of algorithm version strings.
 */
namespace CodeMasterCli.Model.ComponentMsg
{
    public class SDKVersionIndustrial
    {
        public string SDKVersion;
        public string BcrAlgorithmVersion;
        public string DcrAlgorithmVersion;
    }

    public class SDKVersionSmart
    {
        public string SDKVersion;
    }

    public class SDKVersionVolume
    {
        public string SDKVersion;
        public string BinocularAlgorithmVersion;
        public string LineLaserAlgorithmVersion;
    }
}
