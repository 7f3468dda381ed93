namespace CodeMasterCli.Model.ComponentMsg
{
    /// <summary>
    /// 日志级别 of LogInfo.Type: Normal shows the OK style, Major and Critical the error style.
    /// </summary>
    public enum LogType
    {
        Normal = 0,
        Major = 2,
        Critical = 3,
    }
}
