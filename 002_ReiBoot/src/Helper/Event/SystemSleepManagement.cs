using System;
using System.Runtime.InteropServices;

namespace ReiBoot.Helper.Event
{
    /// <summary>
    /// Keeps the computer (and, if asked, the display) awake while the program runs, so a repair
    /// is not cut off by sleep.
    /// </summary>
    public static class SystemSleepManagement
    {
        private const uint ES_CONTINUOUS = 0x80000000;
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;
        private const uint ES_DISPLAY_REQUIRED = 0x00000002;

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint esFlags);

        public static void PreventSleep(bool includeDisplay)
        {
            try
            {
                SetThreadExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED | (includeDisplay ? ES_DISPLAY_REQUIRED : 0));
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("PreventSleep", ex);
            }
        }

        public static void ResotreSleep()
        {
            try
            {
                SetThreadExecutionState(ES_CONTINUOUS);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("ResotreSleep", ex);
            }
        }
    }
}
