// Stand-in for the maker's TS.MvvmLight library: the container an application registers its types in.
namespace TS.MvvmLight.Ioc
{
    public interface ISimpleIoc
    {
        void Register<TInterface, TClass>()
            where TInterface : class
            where TClass : class, TInterface;
    }
}
