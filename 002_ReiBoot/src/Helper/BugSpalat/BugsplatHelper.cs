namespace ReiBoot.Helper.BugSpalat
{
    /// <summary>
    /// Ends crash reporting when the program closes normally.
    /// </summary>
    public static class BugsplatHelper
    {
        public static void ExitDestroyed()
        {
            FukeyException.Remove();
        }
    }
}
