// Stand-in for Prism.Forms: Prism.Events event aggregator and PubSubEvent<T> (weak subscriptions, publisher's thread).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// Internal here, whereas Prism's EventAggregator is public, so outside code can reach it only
    /// through IEventAggregator.
    /// </summary>
    internal class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var found))
                {
                    found = new TEventType();
                    _events.Add(typeof(TEventType), found);
                }

                return (TEventType)found;
            }
        }
    }

    public abstract class EventBase
    {
    }

    public sealed class SubscriptionToken : IDisposable
    {
        private Action _unsubscribe;

        internal SubscriptionToken(Action unsubscribe)
        {
            _unsubscribe = unsubscribe;
        }

        public void Dispose()
        {
            _unsubscribe?.Invoke();
            _unsubscribe = null;
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        /// <summary>
        /// Only the one-argument overload exists: Prism also offers overloads that take a
        /// ThreadOption, a filter and keepSubscriberReferenceAlive, plus Unsubscribe(action) and
        /// Contains.
        /// </summary>
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            var subscription = new Subscription(action);
            lock (_subscriptions)
            {
                _subscriptions.Add(subscription);
            }

            return new SubscriptionToken(() =>
            {
                lock (_subscriptions)
                {
                    _subscriptions.Remove(subscription);
                }
            });
        }

        public void Publish(TPayload payload)
        {
            var actions = new List<Action<TPayload>>();
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(subscription =>
                {
                    var action = subscription.Action;
                    if (action != null)
                    {
                        actions.Add(action);
                    }

                    return action == null;
                });
            }

            actions.ForEach(action => action(payload));
        }

        private sealed class Subscription
        {
            private readonly WeakReference _target;
            private readonly MethodInfo _method;
            private readonly Action<TPayload> _static;

            public Subscription(Action<TPayload> action)
            {
                if (action.Target == null)
                {
                    _static = action;
                }
                else
                {
                    _target = new WeakReference(action.Target);
                    _method = action.Method;
                }
            }

            public Action<TPayload> Action
            {
                get
                {
                    if (_static != null)
                    {
                        return _static;
                    }

                    var target = _target.Target;
                    return target == null ? null : (Action<TPayload>)_method.CreateDelegate(typeof(Action<TPayload>), target);
                }
            }
        }
    }
}
