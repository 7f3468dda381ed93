namespace PluginUserControl.UserControls
{
    /// <summary>
    /// 条码分隔方式: the values of CodeCfgControl.SplitType.
    /// </summary>
    public enum CodeSplitType
    {
        /// <summary>
        /// Codes joined with the middle delimiter.
        /// </summary>
        Middle = 0,
        /// <summary>
        /// Each code wrapped in the front and back delimiters.
        /// </summary>
        FrontBack = 1
    }
}
