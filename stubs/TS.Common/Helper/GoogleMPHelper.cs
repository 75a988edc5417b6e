// Stand-in for the maker's analytics report (measurement protocol): writes what it would send
// to the program's log and sends nothing.
using log4net;

namespace TS.Common.Helper
{
    public class GoogleMPHelper
    {
        private static readonly ILog _log = LogManager.GetLogger("loginfo");

        public void DataReport(string measurementId, string apiSecret, string eventName, string productName, string label)
        {
            _log.Info(string.Format("GoogleMP report (not sent): id={0} event={1} product={2} label={3}", measurementId, eventName, productName, label));
        }
    }
}
