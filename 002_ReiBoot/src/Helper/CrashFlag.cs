namespace ReiBoot.Helper
{
    /// <summary>
    /// The run flags that tell whether the last run closed normally.
    /// </summary>
    public enum CrashFlag
    {
        Start,
        Close
    }
}
