/*
 * Process-wide holder, created lazily as a singleton, for a download's local save path and URL.
 */
namespace ReiBoot.Manager
{
    class DownloadParamesMgr
    {
        private static DownloadParamesMgr _instance = null;
        private static object _lockObj = new object();
        public static DownloadParamesMgr Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists, and the inner check
                // stops two racing threads from each creating one.
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new DownloadParamesMgr();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Protected, so outside code must use Instance, while subclasses can still construct it.
        /// </summary>
        protected DownloadParamesMgr()
        {

        }


        public string LocalSavePath { get; set; }

        public string DownloadUrl { get; set; }

    }
}
