/*
 * Lazily created, process-wide singleton. The private constructor blocks outside construction, and
 * Instance uses double-checked locking on _lock so concurrent first calls create just one
 * instance.
 */
namespace ReiBoot.ViewModel
{
    public class ViewModelLocator
    {
        #region Instance

        /// <summary>
        /// 独享锁
        /// </summary>
        private static readonly object _lock = new object();

        private static ViewModelLocator _instance = null;

        /// <summary>
        /// 单例模式
        /// </summary>
        public static ViewModelLocator Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists; the inner check stops a
                // thread that waited on the lock from creating a second one.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ViewModelLocator();
                        }
                    }
                }
                return _instance;
            }
        }

        private ViewModelLocator() { }
        #endregion
    }
}
