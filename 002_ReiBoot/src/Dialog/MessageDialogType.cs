namespace ReiBoot.Dialog
{
    /// <summary>
    /// The kinds of message MessageDialog shows.
    /// </summary>
    public enum MessageDialogType
    {
        None,
        CommonErrorTemplate
    }

    /// <summary>
    /// The button MessageDialog was closed with; None when it was closed another way.
    /// </summary>
    public enum MessageDialogResult
    {
        None,
        OK,
        Cancel,
        StopDownload,
        Repair,
        Share
    }
}
