/*
 * Groups six ModuleStatusShow entries. The constructor creates all of them, so none starts null,
 * and the public setters let any of them be replaced later.
 */
using CodeMasterCli.Model.ResourcesManger;
using CodeMasterCli.Model.WindowsModule;

namespace CodeMasterCli.Model.Show
{
    /// <summary>
    /// 底部状态栏相关显示数据
    /// </summary>
    public class ModuleStatusShowList
    {
        public ModuleStatusShow CodeCameraStatus { set; get; }

        public ModuleStatusShow PanoCameraStatus { set; get; }
 
        public ModuleStatusShow VolCameraStatus { set; get; }
 
        public ModuleStatusShow PLCWeightStatus { set; get; }

        public ModuleStatusShow WeightStatus { set; get; }

        public ModuleStatusShow PLCStatus { set; get; }

        public ModuleStatusShowList()
        {
            // The three camera entries are built with true and the other three with false;
            // ModuleStatusShow defines what the flag means.
            CodeCameraStatus = new ModuleStatusShow(true);
            PanoCameraStatus = new ModuleStatusShow(true);
            VolCameraStatus = new ModuleStatusShow(true);
            PLCWeightStatus = new ModuleStatusShow(false);
            WeightStatus = new ModuleStatusShow(false);
            PLCStatus = new ModuleStatusShow(false);
        }
    }
}
