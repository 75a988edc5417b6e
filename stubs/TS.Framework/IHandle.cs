// Stand-in for the maker's TS.Framework library: a subscriber to messages of type T.
namespace TS.Framework.Core
{
    public interface IHandle<T>
    {
        void Handle(T message);
    }
}
