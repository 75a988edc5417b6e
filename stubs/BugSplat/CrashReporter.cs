// Stand-in for the BugSplat crash reporter: the crash report that would be sent is written to the
// program's log.
using System.Threading;
using log4net;

namespace BugSplat
{
    public static class CrashReporter
    {
        private static readonly ILog _logger = LogManager.GetLogger("loginfo");

        public static void ApplicationThreadException(object sender, ThreadExceptionEventArgs e)
        {
            _logger.Error("Crash report (not sent: no crash service here), from " + (sender?.GetType().FullName ?? "unknown sender") + ":", e?.Exception);
        }
    }
}
