// Stand-in for the maker's AppService library: the framework's services, one instance each.
using AppService.Core;

namespace AppService.Component
{
    public static class Components
    {
        private static AppConfig _appConfig;

        /// <summary>
        /// The ILog the application registered (RegisterRequiredTypes), else a trace log.
        /// </summary>
        public static ILog Logger
        {
            get
            {
                return IoC.Get<ILog>();
            }
        }

        /// <summary>
        /// The same instance as IoC.Get&lt;ILanguageService&gt;().
        /// </summary>
        public static ILanguageService LanSer
        {
            get
            {
                return IoC.Get<ILanguageService>();
            }
        }

        /// <summary>
        /// The application's InitCustomConfig() when it returns one, else read from appSettings.
        /// </summary>
        public static AppConfig AppConfig
        {
            get
            {
                return _appConfig ?? (_appConfig = AppConfig.FromAppSettings());
            }
            internal set
            {
                _appConfig = value;
            }
        }
    }
}
