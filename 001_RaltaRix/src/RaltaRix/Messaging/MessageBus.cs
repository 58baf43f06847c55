/*
 * Routes struct messages by their type to three kinds of subscriber: IMessageHandler objects and
 * Action delegates receive each message immediately during Publish, while pull subscribers each
 * get a Guid-keyed queue that Publish fills and the returned handle drains with Pull. Subscribe
 * and Unsubscribe calls made while any Publish is running, including a nested Publish from a
 * handler, are recorded in delayedOps instead of changing the sets being iterated, and CatchUp
 * applies them in order once the outermost Publish finishes. Handles returned by Subscribe call
 * back into the bus to unsubscribe. Pull queues are reused through a static per-type pool shared
 * by all bus instances.
 */
using System;
using System.Collections.Generic;


namespace RaltaRix.Messaging
{
    /// <summary>
    /// A simple message bus with implementations for Push and Pull design.
    /// </summary>
    public class MessageBus : IMessageBus
    {
        enum SubscriptionTypes
        {
            HANDLER,
            PROCESSOR,
            GUID
        }
        enum DelayedOps
        {
            ADD,
            REMOVE
        }
        
        /// <summary>
        /// Each entry records the message type, add or remove, which channel set it targets, the
        /// handler, delegate or Guid, and for Guid adds the queue to insert.
        /// </summary>
        readonly List<(Type type, DelayedOps op, SubscriptionTypes channel, object id, object id2)> 
            delayedOps = new List<(Type type, DelayedOps op, SubscriptionTypes channel, object id, object id2)>();
        /// <summary>
        /// Depth of Publish calls currently on the stack; nonzero means the channel sets must not
        /// be modified directly.
        /// </summary>
        private int publishLock = 0;
        
        readonly Dictionary<Type, HashSet<object>> handlerChannels = new Dictionary<Type, HashSet<object>>();
        readonly Dictionary<Type, HashSet<object>> processorChannels = new Dictionary<Type, HashSet<object>>();
        readonly Dictionary<Type, Dictionary<Guid, object>> guidChannels = new Dictionary<Type, Dictionary<Guid, object>>();

        /// <summary>
        /// Static, so queues released by one bus can be reused by another; keyed by message type
        /// and storing each Queue&lt;T&gt; as object.
        /// </summary>
        static readonly Dictionary<Type, List<object>> queuePools = new Dictionary<Type, List<object>>();

        static Queue<T> RetrieveQueue<T>() where T : struct
        {
            var type = typeof(T);
            
            if (!queuePools.TryGetValue(type, out var list))
            {
                list = new List<object>();
                queuePools.Add(type, list);
            }

            // Reuses the oldest pooled queue and clears it in case it still holds messages.
            if (list.Count > 0)
            {
                var ret = (Queue<T>) list[0];
                list.RemoveAt(0);
                ret.Clear();
                return ret;
            }

            return new Queue<T>();
        }

        static void ReleaseQueue(Type type, object queue)
        {
            // The pool entry exists once RetrieveQueue has run for the type; a queue of a type
            // without one is dropped.
            if (!queuePools.TryGetValue(type, out var list)) return;

            list.Add(queue);
        }
        
        public IPushHandle Subscribe<T>(IMessageHandler<T> messageHandler) where T : struct
        {
            IPushHandle result;
            var type = typeof(T);
            // Creating the per-type set up front lets CatchUp index handlerChannels[type] without
            // a lookup check.
            if (!handlerChannels.TryGetValue(type, out var container))
            {
                container = new HashSet<object>();
                handlerChannels.Add(type, container);
            }

            // During Publish the add is deferred and a handle is returned even if the handler is
            // already subscribed.
            if (publishLock != 0)
            {
                delayedOps.Add((type, DelayedOps.ADD, SubscriptionTypes.HANDLER, messageHandler, null));
                result = new PushHandleCallback<T> {bus = this, identifier = messageHandler};
            }
            else
            {
                if (!container.Contains(messageHandler))
                {
                    container.Add(messageHandler);
                    result = new PushHandleCallback<T> {bus = this, identifier = messageHandler};
                }
                else
                {
                    // A handler already in the set yields a null handle, so callers must check
                    // before calling Release.
                    result = null;
                }
            }

            return result;
        }

        public IPushHandle Subscribe<T>(Action<T> processor) where T : struct
        {
            IPushHandle result;
            var type = typeof(T);
            if (!processorChannels.TryGetValue(type, out var container))
            {
                container = new HashSet<object>();
                processorChannels.Add(type, container);
            }

            if (publishLock != 0)
            {
                delayedOps.Add((type, DelayedOps.ADD, SubscriptionTypes.PROCESSOR, processor, null));
                result = new PushHandleDelegate<T> {bus = this, identifier = processor};
            }
            else
            {
                // Delegates compare by target and method, so an equal delegate passed twice counts
                // as a duplicate.
                if (!container.Contains(processor))
                {
                    container.Add(processor);
                    result =  new PushHandleDelegate<T> {bus = this, identifier = processor};
                }
                else
                {
                    result = null;
                }
            }

            return result;
        }

        public IPullHandle<T> Subscribe<T>() where T : struct
        {
            var type = typeof(T);
            if (!guidChannels.TryGetValue(type, out var container))
            {
                container = new Dictionary<Guid, object>();
                guidChannels.Add(type, container);
            }

            var guid = Guid.NewGuid();
            var handle = new PullHandle<T> {bus = this, guid = guid};
            
            if (publishLock != 0)
            {
                // The queue is taken from the pool now and stored in the delayed entry so CatchUp
                // can insert it with its Guid.
                delayedOps.Add((type, DelayedOps.ADD, SubscriptionTypes.GUID, guid, RetrieveQueue<T>()));
            }
            else
            {
                container.Add(guid, RetrieveQueue<T>());
            }

            // Unlike push subscriptions, a new Guid means this always returns a fresh handle.
            return handle;
        }

        public void Unsubscribe<T>(IMessageHandler<T> identifier) where T : struct
        {
            var type = typeof(T);
            // Nothing to remove if no subscription of this type was ever made.
            if (!handlerChannels.TryGetValue(type, out var container)) return;

            if (publishLock != 0)
            {
                delayedOps.Add((type, DelayedOps.REMOVE, SubscriptionTypes.HANDLER, identifier, null));
            }
            else
            {
                container.Remove(identifier);
            }
        }
        
        /// <summary>
        /// Removes a delegate subscriber; reached through PushHandleDelegate.Release, which passes
        /// the delegate as object.
        /// </summary>
        void Unsubscribe<T>(object identifier) where T : struct
        {
            var type = typeof(T);
            if (!processorChannels.TryGetValue(type, out var container)) return;

            if (publishLock != 0)
            {
                delayedOps.Add((type, DelayedOps.REMOVE, SubscriptionTypes.PROCESSOR, identifier, null));
            }
            else
            {
                container.Remove(identifier);
            }
        }
        
        /// <summary>
        /// Removes the Guid entry, and with it the pull subscriber's queue, from the channel.
        /// </summary>
        void Unsubscribe<T>(Guid identifier) where T : struct
        {
            var type = typeof(T);
            if (!guidChannels.TryGetValue(type, out var container)) return;

            if (publishLock != 0)
            {
                delayedOps.Add((type, DelayedOps.REMOVE, SubscriptionTypes.GUID, identifier, null));
            }
            else
            {
                container.Remove(identifier);
            }
        }

        /// <summary>
        /// Empties every channel but keeps the per-type sets; pull queues go back to the static
        /// pool before their dictionaries are cleared.
        /// </summary>
        public void Reset()
        {
            foreach (var slot in handlerChannels)
            {
                slot.Value.Clear();
            }

            foreach (var slot in processorChannels)
            {
                slot.Value.Clear();
            }

            foreach (var slot in guidChannels)
            {
                foreach (var kv in slot.Value)
                {
                    ReleaseQueue(slot.Key, kv.Value);
                }
            }
            
            foreach (var slot in guidChannels)
            {
                slot.Value.Clear();
            }
        }

        /// <summary>
        /// Returns false with a default message when the type, the Guid or a queued message is
        /// missing; otherwise dequeues the oldest.
        /// </summary>
        bool Pull<T>(Guid guid, out T message) where T : struct
        {
            var type = typeof(T);
            message = default;
            
            if (!guidChannels.TryGetValue(type, out var container))
                return false;

            if (!container.TryGetValue(guid, out var queue))
                return false;

            var tq = (Queue<T>) queue;
            if (tq.Count == 0)
                return false;
            
            message = tq.Dequeue();
            return true;
        }

        /// <summary>
        /// Discards queued messages but keeps the subscription.
        /// </summary>
        void Purge<T>(Guid guid) where T : struct
        {
            var type = typeof(T);
            
            if (!guidChannels.TryGetValue(type, out var container))
                return;

            if (!container.TryGetValue(guid, out var queue))
                return;

            var tq = (Queue<T>) queue;
            tq.Clear();
        }

        public void Publish<T>(T message) where T : struct
        {
            // Incremented first so any Subscribe or Unsubscribe made by a handler during delivery
            // is deferred rather than changing a set being enumerated, which would throw.
            publishLock++;

            try
            {
                var type = typeof(T);
                
                if (handlerChannels.TryGetValue(type, out var container)) {
                    // Delivery order within a set is the HashSet's enumeration order, not the
                    // subscription order.
                    foreach (var ch in container) {
                        var handler = (IMessageHandler<T>) ch;
                        handler.Handle(message);
                    }
                }

                if (processorChannels.TryGetValue(type, out var processors)) {
                    foreach (var proc in processors) {
                        // The type test skips any entry that is not an Action<T>.
                        if(proc is Action<T> p) p(message);
                    }
                }

                if (guidChannels.TryGetValue(type, out var internalChannels)) {
                    // Each pull subscriber gets its own copy of the message value in its own
                    // queue.
                    foreach (var channel in internalChannels) {
                        var queue = (Queue<T>) channel.Value;
                        queue.Enqueue(message);
                    }
                }

            }
            finally
            {
                // Runs even if a handler throws, so the depth count stays correct and pending
                // changes are still applied.
                publishLock--;
                // Only the outermost Publish applies the backlog; with a nested Publish the depth
                // drops from 2 to 1 first, and nothing is applied until it reaches 0.
                if (publishLock == 0)
                {
                    CatchUp();
                }
            }
        }

        void CatchUp()
        {
            // Applies entries in the order recorded, so an add followed by a remove of the same
            // subscriber leaves it removed.
            foreach (var (type, op, channel, id, id2) in delayedOps)
            {
                if (op == DelayedOps.ADD)
                {
                    switch (channel)
                    {
                        case SubscriptionTypes.HANDLER:
                            handlerChannels[type].Add(id);
                            break;
                        case SubscriptionTypes.PROCESSOR:
                            processorChannels[type].Add(id);
                            break;
                        case SubscriptionTypes.GUID:
                            guidChannels[type].Add((Guid)id, id2);
                            break;
                    }
                }
                else
                {
                    switch (channel)
                    {
                        case SubscriptionTypes.HANDLER:
                            handlerChannels[type].Remove(id);
                            break;
                        case SubscriptionTypes.PROCESSOR:
                            processorChannels[type].Remove(id);
                            break;
                        case SubscriptionTypes.GUID:
                            guidChannels[type].Remove((Guid)id);
                            break;
                    }
                }
            }
            delayedOps.Clear();
        }

        /// <summary>
        /// Handle for an IMessageHandler subscription; Release unsubscribes that handler through
        /// the public overload.
        /// </summary>
        private struct PushHandleCallback<T> : IPushHandle where T : struct
        {
            public MessageBus bus;
            public IMessageHandler<T> identifier;
            public void Release()
            {
                bus.Unsubscribe(identifier);
            }
        }
        private struct PushHandleDelegate<T> : IPushHandle where T : struct
        {
            public MessageBus bus;
            public object identifier;
            public void Release()
            {
                bus.Unsubscribe<T>(identifier);
            }
        }
        private struct PullHandle<T> : IPullHandle<T> where T : struct
        {
            public MessageBus bus;
            public Guid guid;
            /// <summary>
            /// Pull, Purge and Release all look the subscriber up by its Guid, so once it has been
            /// removed they do nothing or return false.
            /// </summary>
            public bool Pull(out T message) => bus.Pull(guid, out message);
            public void Purge() { bus.Purge<T>(guid); }
            public void Release()
            {
                bus.Unsubscribe<T>(guid);
            }
        }
    }

    public interface IPushHandle
    {
        void Release();
    }
    public interface IPullHandle<T> where T : struct
    {
        bool Pull(out T message);
        void Purge();
        void Release();
    }
    public interface IMessageBusRO
    {
        IPushHandle Subscribe<T>(IMessageHandler<T> messageHandler) where T : struct;
        IPushHandle Subscribe<T>(Action<T> processor) where T : struct;
        IPullHandle<T> Subscribe<T>() where T : struct;
        void Unsubscribe<T>(IMessageHandler<T> identifier) where T : struct;
    }

    public interface IMessageBus : IMessageBusRO
    {
        void Reset();
        void Publish<T>(T message) where T : struct;
    }

    public interface IMessageHandler<in T> where T : struct
    {
        void Handle(T message);
    }
}
