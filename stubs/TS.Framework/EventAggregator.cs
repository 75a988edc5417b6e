// Stand-in for the maker's TS.Framework library: hands each published message, on the publishing
// thread, to every subscriber that implements IHandle<T> for the message's type (or a type it
// derives from), in the order they subscribed.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace TS.Framework.Core
{
    public class EventAggregator : IEventAggregator
    {
        private readonly List<object> _subscribers = new List<object>();

        public void Subscribe(object subscriber)
        {
            if (subscriber == null)
            {
                throw new ArgumentNullException("subscriber");
            }
            lock (_subscribers)
            {
                if (!_subscribers.Contains(subscriber))
                {
                    _subscribers.Add(subscriber);
                }
            }
        }

        public void Publish(object message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }
            object[] subscribers;
            lock (_subscribers)
            {
                subscribers = _subscribers.ToArray();
            }
            Type messageType = message.GetType();
            foreach (object subscriber in subscribers)
            {
                foreach (Type handler in subscriber.GetType().GetInterfaces())
                {
                    if (handler.IsGenericType && handler.GetGenericTypeDefinition() == typeof(IHandle<>)
                        && handler.GetGenericArguments()[0].IsAssignableFrom(messageType))
                    {
                        try
                        {
                            handler.GetMethod("Handle").Invoke(subscriber, new[] { message });
                        }
                        catch (TargetInvocationException ex)
                        {
                            ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                        }
                    }
                }
            }
        }
    }
}
