namespace UpdateCom.EnumAndTemplateSelector
{
    /// <summary>
    /// The updater window's states. The default value means that no check has run yet.
    /// </summary>
    public enum UpdateState
    {
        None = 0,
        Checking,
        CheckDone_Fail,
        CheckDone_HasNew,
        CheckDone_Latest,
        Downloading,
        DownloadDone_Fail,
        DownloadDone_Success
    }
}
