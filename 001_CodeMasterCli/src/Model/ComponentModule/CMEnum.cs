using CodeMasterCli.Model.ComponentMsg;

namespace CodeMasterCli.Model.ComponentModule
{
    /// <summary>
    /// 组件分类, by component id (the values of ModuleIdEnum). FactoryContext matches 20005, 40001,
    /// 40002 and 45002 as raw numbers, so no member may take one of those values.
    /// </summary>
    public class CMEnum
    {
        public enum ModuleCodeType
        {
            BarcodeScanning = ModuleIdEnum.ModuleScanFusion,
            PacketIdentification = ModuleIdEnum.ModuleStaticFusion,
            DWSPLCClient = ModuleIdEnum.ModulePLCFusion,
            VideoCompletion = ModuleIdEnum.ModuleDynamicFusion,
            WeightModule = ModuleIdEnum.ModuleWeight,
            PlcWeight = ModuleIdEnum.ModuleWeightPLC,
            PlcPackageScan = ModuleIdEnum.ModulePackagePLC,
            PackageDataRecord = ModuleIdEnum.ModuleHistory,
            SaveImage = ModuleIdEnum.ModuleSaveImage,
            DASClient = ModuleIdEnum.ModuleDASServerClient,
            PanoramicCamera = ModuleIdEnum.ModulePanoramicIndustrialCamera,
            PackageTrack = ModuleIdEnum.ModulePackageTrack,
        }
    }
}
