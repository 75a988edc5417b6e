// Stand-in for the maker's iTunesRepairCLR library (reinstalls the Apple driver that wakes a
// device stuck in DFU): nothing is reinstalled here; the call is logged.
using log4net;

namespace iTunesRepairCLR
{
    public class iTunesRepairManager
    {
        private static readonly ILog _logger = LogManager.GetLogger("loginfo");

        public void ReinstallKis()
        {
            _logger.Info("iTunesRepairCLR: the Apple DFU driver is not reinstalled (no driver repair here).");
        }
    }
}
