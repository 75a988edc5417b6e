namespace ReiBoot.Dialog
{
    /// <summary>
    /// The kinds of message MessageNewDialog shows.
    /// </summary>
    public enum MessageDialogNewType
    {
        None
    }

    /// <summary>
    /// The button MessageNewDialog was closed with; None when it was closed another way.
    /// </summary>
    public enum MessageDialogNewResult
    {
        None,
        OK,
        Cancel,
        StopDownload,
        Repair,
        Share
    }
}
