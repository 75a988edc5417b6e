using System;
using System.Windows;

namespace ReiBoot.Helper
{
    /// <summary>
    /// Runs work on the UI thread, as the older pages and dialogs ask.
    /// </summary>
    public static class DispatcherHelper
    {
        /// <summary>
        /// Runs the action at once on the UI thread, else queues it there.
        /// </summary>
        public static void CheckBeginInvokeOnUI(Action action)
        {
            if (action == null)
            {
                return;
            }
            var dispatcher = Application.Current.Dispatcher;
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.BeginInvoke(action);
            }
        }
    }
}
