// Stand-in for the maker's iTunesRepairCommon library: the check that the Apple device drivers
// work without a full iTunes. Nothing is checked or changed here.
using log4net;

namespace iTunesRepairCommon.Helpers
{
    public static class iTunesNoDependHelper
    {
        private static readonly ILog _logger = LogManager.GetLogger("loginfo");

        public static void CheckiTunesNoDepend()
        {
            _logger.Info("iTunesRepairCommon: the Apple driver set-up is not checked (no driver repair here).");
        }
    }
}
