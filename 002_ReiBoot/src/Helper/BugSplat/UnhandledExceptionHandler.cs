/*
 * Logs exceptions from the app domain and the dispatcher and passes them to the crash reporter.
 * Unobserved task exceptions are only logged and marked observed. Remove detaches the domain and
 * task handlers but not the dispatcher lambda.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

namespace ReiBoot.Helper.BugSplat
{
    /// <summary>
    /// Routes the exceptions nobody caught to the log and the crash reporter.
    /// </summary>
    public static class UnhandledExceptionHandler
    {
        public static void HandleException()
        {
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
            // With no WPF Application yet, Current is null and the dispatcher hook is skipped.
            if (Application.Current != null)
            {
                Application.Current.DispatcherUnhandledException += (sender, e) =>
                {
                    LogHelper.WriteLog("DispatcherUnhandledException", e.Exception);
                    global::BugSplat.CrashReporter.ApplicationThreadException(sender, new System.Threading.ThreadExceptionEventArgs(e.Exception));
                };
            }
        }

        internal static void Remove()
        {
            AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
            TaskScheduler.UnobservedTaskException -= OnUnobservedTaskException;
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception; then ex is null.
            Exception ex = e.ExceptionObject as Exception;
            LogHelper.WriteLog("UnhandledException", ex);
            global::BugSplat.CrashReporter.ApplicationThreadException(sender, new System.Threading.ThreadExceptionEventArgs(ex));
        }

        private static void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            LogHelper.WriteLog("UnobservedTaskException", e.Exception);
            // Marks the exception observed so the runtime does not escalate it.
            e.SetObserved();
        }
    }
}
