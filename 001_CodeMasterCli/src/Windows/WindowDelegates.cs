namespace CodeMasterCli.Windows
{
    /// <summary>
    /// ImagePreviewWindow: the enlarged view changed size, so the render target must be set again.
    /// </summary>
    public delegate void EnlargeSizeChanged();

    /// <summary>
    /// ImagePreviewWindow: the enlarged view was closed.
    /// </summary>
    public delegate void ImageWimdowClose();
}
