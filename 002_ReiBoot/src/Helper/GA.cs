namespace ReiBoot.Helper
{
    /// <summary>
    /// The analytics client. The analytics service is not reached here: each message is written
    /// to the program's log instead of being sent.
    /// </summary>
    public class GA
    {
        private static readonly GA _instance = new GA();

        public static GA GetInstance()
        {
            return _instance;
        }

        public void SendMessageToGA(GAMessage message)
        {
            if (message != null)
            {
                LogHelper.WriteLog("GA " + message);
            }
        }
    }
}
