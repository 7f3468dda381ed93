namespace CodeMasterCli.Utils
{
    /// <summary>
    /// 调试信息类型. Sent as a number in DebugInfo.Type, with the values the gateway and the plug-ins use
    /// for the same field (IPluginProtocol.DebugInfoTypeEnum).
    /// </summary>
    public enum DebugInfoTypeEnum
    {
        Normal = 0,
        Warn = 1,
        Error = 2,
        Exception = 3,
        Operation = 4,
    }
}
