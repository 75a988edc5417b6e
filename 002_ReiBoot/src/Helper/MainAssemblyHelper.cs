using System.Reflection;

namespace ReiBoot.Helper
{
    public class MainAssemblyHelper
    {
        private static readonly object _objLock = new object();

        private static MainAssemblyHelper _instance;

        public static MainAssemblyHelper Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each building an
                // instance.
                if (_instance == null)
                {
                    lock (_objLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new MainAssemblyHelper();
                        }
                    }
                }
                return _instance;
            }
        }
        private MainAssemblyHelper()
        {
            Assembly assembly = Assembly.GetEntryAssembly();

            Title = assembly.GetCustomAttribute<AssemblyTitleAttribute>().Title;
            Trademark = assembly.GetCustomAttribute<AssemblyTrademarkAttribute>().Trademark;
            Copyright = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>().Copyright;
        }

        public string Title { get; private set; }

        public string Trademark { get; private set; }

        public string Copyright { get; private set; }

        /// <summary>
        /// The product name as the program shows it to the user.
        /// </summary>
        public string TranslateUpdateProductName
        {
            get { return Title; }
        }
    }
}
