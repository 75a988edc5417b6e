// Stand-in for the maker's AppService library: runs work on the UI thread.
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;

namespace AppService.Core
{
    /// <summary>
    /// Without a running TSApplication (no UI thread) the work runs at once on the calling thread.
    /// </summary>
    public static class Execute
    {
        private static SynchronizationContext _uiContext;
        private static int _uiThreadId;

        public static bool InDesignMode
        {
            get
            {
                return DesignerProperties.GetIsInDesignMode(new DependencyObject());
            }
        }

        internal static bool HasUIThread
        {
            get
            {
                return _uiContext != null;
            }
        }

        /// <summary>
        /// Runs action on the UI thread and waits for it.
        /// </summary>
        public static void OnUIThread(Action action)
        {
            if (_uiContext == null || Thread.CurrentThread.ManagedThreadId == _uiThreadId)
            {
                action();
            }
            else
            {
                _uiContext.Send(state => action(), null);
            }
        }

        /// <summary>
        /// Queues action on the UI thread and returns at once.
        /// </summary>
        public static void UIThreadBeginInvoke(Action action)
        {
            if (_uiContext == null)
            {
                action();
            }
            else
            {
                _uiContext.Post(state => action(), null);
            }
        }

        internal static void Init(SynchronizationContext uiContext, int uiThreadId)
        {
            _uiContext = uiContext;
            _uiThreadId = uiThreadId;
        }
    }
}
