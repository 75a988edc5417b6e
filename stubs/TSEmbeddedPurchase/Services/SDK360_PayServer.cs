// Stand-in for the maker's TSEmbeddedPurchase library: the third-party pay environment some
// builds start. Nothing is paid here; the stand-in only logs the calls.
using log4net;

namespace TSEmbeddedPurchase.Services
{
    public static class SDK360_PayServer
    {
        private static readonly ILog _logger = LogManager.GetLogger("loginfo");

        public static void InitializeEnv(string appId, ulong userKey)
        {
            _logger.Info("TSEmbeddedPurchase: pay environment not started (no pay service here), app id \"" + appId + "\".");
        }

        public static void UnInitializeEnv()
        {
            _logger.Info("TSEmbeddedPurchase: pay environment closed.");
        }
    }
}
