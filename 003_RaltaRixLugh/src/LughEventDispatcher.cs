using System;
using System.Collections.Generic;
using UnityEngine;

namespace RaltaRix.Lugh
{
    /// <summary>
    /// Provides event dispatch methods for Lugh systems.
    /// </summary>
    /// <remarks>
    ///     Event dispatch is performed along various 'line chains'. A line chain is a linear collection of
    ///     GameObjects that are examined in order, looking for receivers of specific event types. Note that the
    ///     GameObject making the actual dispatch call is not included in any line chain. It is this calling
    ///     GameObject which introduces the dynamics of the dispatch.
    ///     
    ///     Depending on the nature of the call, line chains will arise from different scenarios. They are described as
    ///     follows:
    ///     
    ///     Trunk
    ///         This is a dynamic chain built starting at the caller's parent, and proceeding upwards until the root
    ///         of the hierarchy is reached. The trunk is typically used to implement a top-down dispatch strategy,
    ///         which can be useful when an event must be given the opportunity to be captured at an early point in
    ///         the hierarchy.
    /// 
    ///     Branch
    ///         This is a dynamic chain built starting at the caller, and proceeding upwards until the root of the
    ///         hierarchy is reached. The branch is typically used to implement a bottom-up dispatch strategy, which
    ///         is more common for non-motion interaction.
    /// 
    ///	    BuildStateChains(exit and enter)
    ///         These are two dynamic chains built as a pair. First, climbing the hierarchy is done from both the
    ///         source and destination GameObject simultaneously until a common ancestor is reached. This ancestral
    ///         GameObject does not become part of either chain. The remainder of the climb is stored in the
    ///         individual chains, starting in each case with the first child of the common ancestor. It is important
    ///         to note that no repeat elements are ever added to either chain. For example, consider the following
    ///         GameObject hierarchy:
    ///         
    ///         A
    ///           B
    ///             C
    ///             D
    ///               E
    /// 
    ///         If event data is to be dispatched while moving from C to E, the chains will be constructed like this:
    ///         
    ///         Exit: C, B
    ///         Enter: D, E
    /// 
    ///         Observe how A is not included in either chain; observe also how B and D are only in single chains, and
    ///         never the both.
    /// </remarks>
    public static class LughEventDispatcher
    {
        /// <summary>
        /// Shared scratch lists reused by the handler lookups to avoid allocating; each dispatch
        /// builds its own chains, so a nested dispatch from inside a handler leaves them alone.
        /// </summary>
        static readonly List<Component> components = new List<Component>();
        static readonly List<GameObject> trunkChain = new List<GameObject>();

        /// <summary>
        /// Builds a branch dispatch chain.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="chain"></param>
        /// <remarks>
        ///     See remarks on LughEventDispatcher class.
        /// </remarks>
        public static void BuildLineChain(GameObject target,IList<GameObject> chain)
        {
            // Any previous contents are dropped, so the caller's list only ever holds this one
            // branch, starting with the target itself.
            chain.Clear();
            target.ClimbHierarchy(chain);
        }

        /// <summary>
        /// Builds trunk, exit, and enter dispatch chains.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="trunk"></param>
        /// <param name="exit"></param>
        /// <param name="enter"></param>
        /// <remarks>
        ///     See remarks on LughEventDispatcher class.
        /// </remarks>
        public static void BuildStateChains(GameObject from, GameObject to, IList<GameObject> trunk, IList<GameObject> exit, IList<GameObject> enter)
        {
            // All three lists are cleared first, so an early return below leaves them empty rather
            // than stale.
            trunk.Clear();
            enter.Clear();
            exit.Clear();

            // Moving to the same object yields no chains, so no exit or enter events are
            // published.
            if (from == to)
                return;

            // Both climbs end at the root, so shared ancestors sit at the tail of each list and
            // can be peeled off from the end.
            from.ClimbHierarchy(exit);
            to.ClimbHierarchy(enter);

            // Strip common ancestors from the root downward. Each one is inserted at the front of
            // the trunk, so the trunk ends up ordered nearest ancestor first. With the class
            // example (C to E), A and then B are moved, leaving exit C and enter D, E, with trunk
            // B, A.
            while (exit.Count > 0 && enter.Count > 0 && exit[exit.Count - 1] == enter[enter.Count - 1])
            {
                // Inserting at index 0 puts the deepest common ancestor first, giving a bottom-up
                // order along the trunk.
                trunk.Insert(0,exit[exit.Count - 1]);
                exit.RemoveAt(exit.Count - 1);
                enter.RemoveAt(enter.Count - 1);
            }
        }

        /// <summary>
        /// Searches for the nearest handler of a given type.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="checkChildren"></param>
        /// <returns></returns>
        public static GameObject GetHandler<T>(GameObject from,bool checkChildren = false) where T : struct
        {
            // When children are checked, the first enabled handler anywhere under the object wins
            // over any ancestor, in Unity's child search order.
            if (checkChildren)
            {
                var components = from.GetComponentsInChildren<ILughEventHandler<T>>();
                foreach (var component in components)
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if (behaviour != null && behaviour.enabled)
                        return behaviour.gameObject;
                }
            }

            // The filtered climb keeps only objects that can handle T, so index 0 is the nearest
            // qualifying object, starting with the object itself.
            from.ClimbHierarchy(trunkChain,go => CanHandle<T>(go));

            if (trunkChain.Count <= 0)
                return null;

            return trunkChain[0];
        }

        /// <summary>
        /// Determines whether the given GameObject has an enabled component of type ILughEventHandler&lt;T&gt;
        /// </summary>
        /// <param name="go"></param>
        /// <returns></returns>
        public static bool CanHandle<T>(GameObject go) where T : struct
        {
            // GetComponents with a list overwrites the shared list's contents, so no clearing is
            // needed between calls.
            go.GetComponents(typeof(ILughEventHandler<T>),components);

            foreach (var component in components)
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                // Components that are not MonoBehaviours never count, even when they implement the
                // handler interface.
                if (behaviour != null && behaviour.enabled)
                    return true;
            }

            return false;
        }


        /// <summary>
        /// Searches for a specific component type. GameObjects that are disabled will not qualify as hits.
        /// </summary>
        /// <typeparam name="T">The type of behaviour to search for.</typeparam>
        /// <param name="from">The GameObject to start the search from.</param>
        /// <returns>A component of the requested type.</returns>
        public static T GetBehaviour<T>(GameObject from) where T:class
        {
            // Only objects with an enabled component of type T remain, so the first entry is the
            // nearest match.
            from.ClimbHierarchy(trunkChain,go => HasActiveBehaviour<T>(go));

            if (trunkChain.Count <= 0)
                return default;

            // GetComponent may return a disabled instance when the object also has an enabled one
            // of the same type.
            return trunkChain[0].GetComponent<T>();
        }

        static bool HasActiveBehaviour<T>(GameObject go)
        {
            go.GetComponents(typeof(T),components);

            foreach (var component in components)
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null && behaviour.enabled)
                    return true;
            }

            return false;
        }

        static bool Publish<T>(List<GameObject> targets,T eventData) where T:struct
        {
            bool handled = false;

            foreach (var target in targets)
            {
                // Stops at the first object whose handlers report handled. Later objects in the
                // chain never see the event.
                if (handled = Publish(target,eventData))
                    break;
            }

            return handled;
        }

        static bool Publish<T>(GameObject target,T eventData) where T : struct
        {
            if (target == null)
                return false;

            bool handled = false;

            // Every enabled handler on one object runs, even after one reports handled, because
            // the results are OR-ed together.
            var handlerList = target.GetComponents<ILughEventHandler<T>>();

            foreach (ILughEventHandler<T> handler in handlerList)
            {
                if (handler.enabled)
                {
                    try
                    {
                        handled |= handler.Handle(eventData);
                    }
                    catch (Exception _exception)
                    {
                        Debug.LogError(_exception);
                    }
                }
            }

            return handled;
        }

        /// <summary>
        /// Publishes eventData along a branch line chain.
        /// </summary>
        /// <param name="subject"></param>
        /// <param name="event"></param>
        /// <typeparam name="TEvent"></typeparam>
        /// <returns></returns>
        public static bool LineDispatch<TEvent>(GameObject subject,TEvent @event) where TEvent:struct
        {
            var chain = new List<GameObject>();
            BuildLineChain(subject,chain);
            return LughEventDispatcher.Publish<TEvent>(chain,@event);
        }

        /// <summary>
        /// Publishes state-change event data along exit and enter dispatch chains.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="exitEvent"></param>
        /// <param name="enterEvent"></param>
        /// <typeparam name="TExit"></typeparam>
        /// <typeparam name="TEnter"></typeparam>
        /// <remarks>
        ///     This method publishes the exitEvent data along the exit chain and the enterEvent data along the enter
        ///     chain, each until a GameObject is found which handles it. If only the enterEvent was handled, the
        ///     exitEvent is also published on the GameObjects in the trunk chain. If only the exitEvent was handled,
        ///     the enterEvent is also published on the GameObjects in the trunk chain.
        /// </remarks>
        public static void DeltaDispatch<TExit,TEnter>(GameObject from,GameObject to,TExit exitEvent,TEnter enterEvent)
            where TExit:struct
            where TEnter:struct
        {
            // Fills the trunk, exit and enter lists that the publishes below read from.
            List<GameObject> trunk = new List<GameObject>(), exit = new List<GameObject>(), enter = new List<GameObject>();
            BuildStateChains(from,to,trunk,exit,enter);

            // Both sides are always published, so the enter side still runs even when the exit
            // side was handled.
            bool hitExit = LughEventDispatcher.Publish(exit,exitEvent);
            var hitEnter = LughEventDispatcher.Publish(enter,enterEvent);

            // When only one side found a handler, the other event continues up through the shared
            // ancestors, so a common container still sees the matching half of the transition.
            if (!hitExit && hitEnter)
                LughEventDispatcher.Publish(trunk,exitEvent);

            if (hitExit && !hitEnter)
                LughEventDispatcher.Publish(trunk,enterEvent);
        }
    }
}
