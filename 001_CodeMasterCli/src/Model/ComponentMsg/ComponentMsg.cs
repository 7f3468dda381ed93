namespace CodeMasterCli.Model.ComponentMsg
{
    /// <summary>
    /// Status report of one component by ID, name and int status.
    /// </summary>
    public class ComponentMsg
    {
        /// <summary>
        /// 组件状态
        /// </summary>
        public int ComponentStatus;

        /// <summary>
        /// 组件名称
        /// </summary>
        public string ComponentName;

        /// <summary>
        /// 组件ID
        /// </summary>
        public int ComponentID;
    }
}
