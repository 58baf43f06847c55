/*
 * Keeps static shared state for Lugh: a registry of event systems, reference-held flags, and a
 * message bus carrying event structs to subscribed handlers. Event systems register themselves.
 * fallback, running and GetRelevant return the first registered system that passes IsActive, in
 * registration order. Flags are held per owner through MultiLock handles, and a flag is active
 * while its lock reports locked. A change to the active set is broadcast as
 * LughFlagChangeBroadcast. Broadcast publishes through the bus and reports whether a handler
 * called ConsumeEvent, after which the remaining handlers of that publish are skipped.
 */
using RaltaRix.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RaltaRix.Lugh
{
    /// <summary>
    /// Provides a common interface between Lugh input components and clients.
    /// </summary>
    /// <remarks>
    ///     This class manages service subscription between clients and event publishers.
    /// </remarks>
    public static class LughSystem
    {
        /// <summary>
        /// Registration order decides which system the lookups below return first.
        /// </summary>
        static readonly List<ILughEventSystem> systems = new List<ILughEventSystem>();

        public static ILughEventSystem fallback => systems.FirstOrDefault(s => IsActive(s));
        
        public static ILughEventSystem running => systems.FirstOrDefault(s => IsActive(s) && s.isRunning);
        
        public static ILughEventSystem GetRelevant(GameObject widget)
        {
            // When the widget has an actor zone, the first active system whose actor is enabled in
            // that zone is returned. Otherwise any active system is returned. The result is null
            // when none qualifies.
            ActorZone zone = widget.GetActorZone();

            if (zone != null)
                return systems.FirstOrDefault(s => IsActive(s) && zone.actors[s.actor]);
            
            return systems.FirstOrDefault(s => IsActive(s));
        }


        public static void Register(ILughEventSystem system)
        {
            systems.AddUnique(system);
        }


        public static void Unregister(ILughEventSystem system)
        {
            systems.Remove(system);
        }


        static bool IsActive(ILughEventSystem system)
        {
            // Systems that are not MonoBehaviours always count as active.
            return !(system is MonoBehaviour _behavior) ||
                   (_behavior.enabled && _behavior.gameObject.activeInHierarchy);
        }

        /// <summary>
        /// Flags whose lock is currently held by at least one owner's handle, as reported by
        /// flagLock.locked.
        /// </summary>
        static readonly List<TagAsset> _activeFlags = new List<TagAsset>();
        
        /// <summary>
        /// One lock per flag, shared by all owners of that flag.
        /// </summary>
        static readonly Dictionary<TagAsset,MultiLock> flagLocks = new Dictionary<TagAsset, MultiLock>();

        /// <summary>
        /// Keyed by owner and flag, so each owner holds at most one handle per flag, reused across
        /// SetFlag calls.
        /// </summary>
        static readonly Dictionary<(object,TagAsset),MultiLock.Handle> flagHandles = new Dictionary<(object,TagAsset), MultiLock.Handle>();


        public static IReadOnlyCollection<TagAsset> activeFlags => _activeFlags;


        public static void SetFlag(object owner,SingleTag selector,bool state)
        {
            // A broadcast is sent only when the active set actually changed.
            if (InternalSetFlag(owner,selector.selected,state))
                Broadcast(new LughFlagChangeBroadcast());
        }


        public static void SetFlags(object owner,MultiTag selector,bool state)
        {
            bool anyChanges = false;

            // All flags are applied before any broadcast, so at most one LughFlagChangeBroadcast
            // is sent for the whole selector.
            foreach (var flag in selector)
                anyChanges |= InternalSetFlag(owner,flag as TagAsset,state);

            if (anyChanges)
                Broadcast(new LughFlagChangeBroadcast());
        }

        
        public static void ReleaseFlag(object owner,SingleTag selector)
        {
            if(InternalReleaseFlag(owner,selector.selected))
                Broadcast(new LughFlagChangeBroadcast());
        }


        public static void ReleaseFlags(object owner,MultiTag selector)
        {
            bool anyChanges = false;

            foreach (var flag in selector)
                anyChanges |= InternalReleaseFlag(owner,flag as TagAsset);

            if (anyChanges)
                Broadcast(new LughFlagChangeBroadcast());
        }


        static bool InternalReleaseFlag(object owner,TagAsset flag)
        {
            // An owner that never set the flag has nothing to release, so the call returns false.
            if (!flagHandles.TryGetValue((owner,flag),out var handle))
                return false;

            // The handle is cleared before it is released and removed. A later SetFlag by the same
            // owner creates a fresh handle.
            bool anyChanges = InternalSetFlag(owner,flag,false);
            
            handle.Release();
            flagHandles.Remove((owner,flag));

            return anyChanges;
        }


        static bool InternalSetFlag(object owner,TagAsset flag,bool state)
        {
            // Clearing a flag that is not active does nothing and creates no lock or handle.
            if (!state && !activeFlags.Contains(flag))
                return false;
                
            var flagLock = flagLocks.ForceGet(flag,() => new MultiLock());

            // The handle is created with the requested state only on the owner's first call; later
            // calls reuse it and only Set it.
            var handle = flagHandles.ForceGet((owner,flag),() => flagLock.GetLock(state));
            handle.Set(state);

            // Membership in _activeFlags is made to match the lock, and _activeFlags.Set's result
            // is what callers treat as a change.
            return _activeFlags.Set(flag,flagLock.locked);
        }
        
        
        static readonly RaltaRix.Messaging.MessageBus messageBus = new RaltaRix.Messaging.MessageBus();

        /// <summary>
        /// Push handles are kept per subscriber object so that UnsubscribeAll can release them.
        /// </summary>
        static readonly Dictionary<object,List<RaltaRix.Messaging.IPushHandle>> handles = new Dictionary<object, List<IPushHandle>>();

        public static void Subscribe<T>(ILughEventHandler<T> handler) where T:struct
        {
            var pushHandleList = handles.ForceGet(handler,() => new List<IPushHandle>());
            // Delivery goes through Bridge, so a disabled handler or an already consumed event is
            // skipped rather than unsubscribed.
            var pushHandle = messageBus.Subscribe<T>(e =>
            {
                Bridge(handler,e);
            });

            pushHandleList.Add(pushHandle);
        }

        public static void UnsubscribeAll(object handler)
        {
            // The handler must have subscribed at least once, because the dictionary indexer
            // throws KeyNotFoundException for an unknown key.
            foreach (var pushHandle in handles[handler])
                pushHandle.Release();
        }

        static bool eventConsumed = false;

        /// <summary>
        /// Broadcasts event data to all clients.
        /// </summary>
        /// <param name="eventData"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns>Whether or not any client consumed the event data.</returns>
        public static bool Broadcast<T>(T eventData) where T:struct
        {
            // The consumed flag is a single shared static, so a Broadcast nested inside a handler
            // saves and restores the outer broadcast's state.
            var outerConsumed = eventConsumed;
            eventConsumed = false;
            messageBus.Publish(eventData);

            // Example: handler H1 broadcasts a second event that H2 consumes. The inner call
            // returns true, and the outer flag is restored to false, so the outer publish
            // continues to its remaining handlers.
            var consumed = eventConsumed;
            eventConsumed = outerConsumed;
            return consumed;
        }

        static void Bridge<T>(ILughEventHandler<T> instance,T eventData) where T:struct
        {
            if (instance.enabled && !eventConsumed)
                instance.Handle(eventData);
        }

        /// <summary>
        /// Marks the event data as consumed from the calling client. If any client consumes an event, then other clients
        /// will no longer receive notification of that event.
        /// </summary>
        public static void ConsumeEvent() => eventConsumed = true;


        /// <summary>
        /// While set, every LughEventSystem's Update returns immediately.
        /// </summary>
        public static bool suspended = false;


        public static void SignalDisabled(GameObject target)
        {
            // Only active systems are notified.
            systems.Where(IsActive).ForEach(s => s.SignalDisabled(target));
        }

        public static void SignalFocusRefresh()
        {
            systems.Where(IsActive).ForEach(s => s.SignalFocusRefresh());
        }

        public static void RegisterNavScope(IUiScope navScope)
        {
            LughNavUtility.RegisterNavScope(navScope);
        }

        public static void UnregisterNavScope(IUiScope navScope)
        {
            LughNavUtility.UnregisterNavScope(navScope);
        }
    }
}
