namespace CodeMasterCli.Model
{
    /// <summary>
    /// Progress of a manual re-upload: the number of packages handled so far.
    /// </summary>
    public delegate void AutoReuploadProgressChanged(int current);
}
