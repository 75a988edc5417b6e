// Stand-in for the maker's TS.Framework library: passes messages to the subscribers that handle
// them.
namespace TS.Framework.Core
{
    public interface IEventAggregator
    {
        void Subscribe(object subscriber);

        void Publish(object message);
    }
}
