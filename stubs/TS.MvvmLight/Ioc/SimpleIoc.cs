// Stand-in for the maker's TS.MvvmLight library: the container, handed on to MVVM Light's SimpleIoc.
namespace TS.MvvmLight.Ioc
{
    /// <summary>
    /// One instance per registered type. A later registration of an interface replaces the earlier
    /// one, so an application can replace the framework's defaults.
    /// </summary>
    public class SimpleIoc : ISimpleIoc
    {
        private readonly GalaSoft.MvvmLight.Ioc.SimpleIoc _container = new GalaSoft.MvvmLight.Ioc.SimpleIoc();
        private readonly object _sync = new object();

        public void Register<TInterface, TClass>()
            where TInterface : class
            where TClass : class, TInterface
        {
            lock (_sync)
            {
                if (_container.IsRegistered<TInterface>())
                {
                    _container.Unregister<TInterface>();
                }
                _container.Register<TInterface, TClass>();
            }
        }

        public void Register<TClass>()
            where TClass : class
        {
            lock (_sync)
            {
                if (!_container.IsRegistered<TClass>())
                {
                    _container.Register<TClass>();
                }
            }
        }

        public bool IsRegistered<T>()
            where T : class
        {
            return _container.IsRegistered<T>();
        }

        public T GetInstance<T>()
            where T : class
        {
            return _container.GetInstance<T>();
        }
    }
}
