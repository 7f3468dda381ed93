namespace CodeMasterCli.UserControls
{
    /// <summary>
    /// 配置页面基类: the plug-in pages' base (PropertyChanged, NotifyPropertyChanged, language
    /// loading) plus the change check ConfigWindow asks before leaving a page.
    /// </summary>
    public class UserControlBase : PluginUserControl.UserControls.UserControlBase
    {
        /// <summary>
        /// 页面内容是否已修改. Pages with edits to lose override this.
        /// </summary>
        public virtual bool Chanaged()
        {
            return false;
        }
    }
}
