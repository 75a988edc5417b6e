namespace ReiBoot.Helper.BugSplat
{
    /// <summary>
    /// Ends crash reporting when the program closes normally.
    /// </summary>
    public static class BugsplatHelper
    {
        public static void ExitDestroyed()
        {
            UnhandledExceptionHandler.Remove();
        }
    }
}
