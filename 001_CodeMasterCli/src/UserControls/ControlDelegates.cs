namespace CodeMasterCli.UserControls
{
    /// <summary>
    /// RangeSliderCustom: the lower or upper value was changed.
    /// </summary>
    public delegate void MinOrMaxValueChanged();

    /// <summary>
    /// SinglePreviewUserControl: the window handle its preview renders into has changed.
    /// </summary>
    public delegate void HandleChangedAction();

    /// <summary>
    /// SinglePreviewUserControl: show this preview alone (enlarge true) or return to the grid.
    /// </summary>
    public delegate void FullViewAction(SinglePreviewUserControl ctrl, bool enlarge);
}
