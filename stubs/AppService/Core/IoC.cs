// Stand-in for the maker's AppService library: the framework's container.
using AppService.Component;
using TS.MvvmLight.Ioc;

namespace AppService.Core
{
    /// <summary>
    /// Holds the framework's defaults (the language service, a trace log) and what the application
    /// registers in RegisterRequiredTypes; every type resolves to one instance.
    /// </summary>
    public static class IoC
    {
        private static readonly SimpleIoc _container = CreateContainer();

        internal static ISimpleIoc Container
        {
            get
            {
                return _container;
            }
        }

        public static T Get<T>() where T : class
        {
            return _container.GetInstance<T>();
        }

        /// <summary>
        /// The registered instance of T. An unregistered T is created; with isRegister it is kept as
        /// the instance later calls get.
        /// </summary>
        public static T GetOrNewSigton<T>(bool isRegister) where T : class, new()
        {
            if (_container.IsRegistered<T>())
            {
                return _container.GetInstance<T>();
            }
            if (!isRegister)
            {
                return new T();
            }
            _container.Register<T>();
            return _container.GetInstance<T>();
        }

        private static SimpleIoc CreateContainer()
        {
            SimpleIoc container = new SimpleIoc();
            container.Register<ILanguageService, LanguageService>();
            container.Register<ILog, TraceLog>();
            return container;
        }
    }
}
