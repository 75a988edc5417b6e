using System;
using System.Diagnostics;
using System.Linq;

namespace ReiBoot.Helper.Watchdog
{
    public enum StartupUrl
    {
        None,
        AutoKillActiveRunning,
        AutoKillAlreadyRunning
    }

    /// <summary>
    /// Tells at start whether a web page is due: on the first run, or when the program is already
    /// running in another process.
    /// </summary>
    public static class StartupUrlHelper
    {
        public static StartupUrl CheckOnStart(int mainPid, string productName, string version, string site)
        {
            Process current = Process.GetCurrentProcess();
            if (Process.GetProcessesByName(current.ProcessName).Any(p => p.Id != current.Id))
            {
                return StartupUrl.AutoKillAlreadyRunning;
            }
            // No first run is recorded yet: the recorded time reads back as the 1970 epoch.
            if (GARecordHelper.Instance.FirstRunDateTime() == TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)))
            {
                return StartupUrl.AutoKillActiveRunning;
            }
            return StartupUrl.None;
        }
    }
}
