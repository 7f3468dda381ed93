/*
 * Maps a component id to a newly created factory object, deciding which BaseFactory subclass
 * handles a component. Ids are matched either as literal numbers or as CMEnum.ModuleCodeType
 * members cast to int, and an id with no case yields null. The class is a singleton through
 * SingleInstance, but each call builds a new factory rather than reusing one.
 */
using CodeMasterCli.Factory;
using CodeMasterCli.Model.ComponentModule;

namespace CodeMasterCli.Utils
{
    /// <summary>
    /// 工厂类上下文容器
    /// </summary>
    public class FactoryContext : SingleInstance<FactoryContext>
    {
        /// <summary>
        /// Holds only the result of the latest GetFactory call.
        /// </summary>
        BaseFactory factory;
        /// <summary>
        /// 根据组件id创建对应的工厂
        /// </summary>
        /// <param name="componentId"></param>
        /// <returns></returns>
        public BaseFactory GetFactory(int componentId)
        {
            // Clearing first matters because the field outlives a call: without it, an unmatched
            // id would return the factory made by the previous call.
            factory = null;
            switch (componentId)
            {
                case 20005:
                    factory = new CoreFactory();
                    break;
                case (int)CMEnum.ModuleCodeType.BarcodeScanning:
                    factory = new ScanFactory();
                    break;
                case (int)CMEnum.ModuleCodeType.PacketIdentification:
                    factory = new StaticFactory();
                    break;
                case (int)CMEnum.ModuleCodeType.VideoCompletion:
                    factory = new DynamicFactory();
                    break;
                case (int)CMEnum.ModuleCodeType.WeightModule:
                    factory = new WeightFactory();
                    break;
                case (int)CMEnum.ModuleCodeType.PackageDataRecord:
                    factory = new HistoryFactory();
                    break;
                case (int)CMEnum.ModuleCodeType.DASClient:
                    factory = new DASClientFactory();
                    break;
                case (int)CMEnum.ModuleCodeType.DWSPLCClient:
                    factory = new DWSPLCFactory();
                    break;
                case (int)CMEnum.ModuleCodeType.SaveImage:
                    factory = new SaveImageFactory();
                    break;
                case 40001:
                    factory = new IndustryCameraFactory();
                    break;
                case 40002:
                    factory = new SmartCameraFactory();
                    break;
                case (int)CMEnum.ModuleCodeType.PlcPackageScan:
                    factory = new PlcPackageFactory();
                    break;
                case (int)CMEnum.ModuleCodeType.PlcWeight:
                    factory = new PlcWeightFactory();
                    break;
                case (int)CMEnum.ModuleCodeType.PanoramicCamera:
                    factory = new PanoCameraFactory();
                    break;
                case (int)CMEnum.ModuleCodeType.PackageTrack:
                    factory = new PackageTrackFactory();
                    break;
                case 45002:
                    factory = new LineScanCleaningFactory();
                    break;
            }

            // Callers must handle null, which is what any id outside the listed cases produces.
            return factory;
        }
    }
}
