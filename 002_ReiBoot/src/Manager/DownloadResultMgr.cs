/*
 * Keeps one process-wide record of whether a download succeeded and which exception it raised,
 * reached through a lazily created, lock-guarded single instance.
 */
using System;
using ReiBoot.Enum;

namespace ReiBoot.Manager
{
    internal class DownloadResultMgr
    {
        private static object _lock = new object();
        private static DownloadResultMgr _instance;
        public static DownloadResultMgr Instance
        {
            get
            {
                if (null == _instance)
                {
                    lock (_lock)
                    {
                        if (null == _instance)
                        {
                            _instance = new DownloadResultMgr();
                        }
                    }
                }
                return DownloadResultMgr._instance;
            }
        }
        private DownloadResultMgr()
        {
        }

        /// <summary>
        /// Both values are plain settable properties, so readers see whatever was written last to
        /// the single shared instance.
        /// </summary>
        public Boolean Success { get; set; }
        public Exception Error { get; set; }
    }
}
