/*
 * Runs one Lugh input system as a Unity component. It registers itself with LughSystem on Awake,
 * and each Update it picks an active input module from its module list and lets that module
 * process input unless the application lacks focus. Modules call back into Focus, Target, Select,
 * Activate, Trigger, Drag, Scroll and Navigate. These turn input into Lugh event structs that
 * climb the hierarchy through LughEventDispatcher, or are broadcast through LughSystem when there
 * is no target object. isRunning is true only while Update is inside its processing block, which
 * is how LughSystem.running finds the system currently processing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RaltaRix.Lugh
{
    public class LughEventSystem : MonoBehaviour, ILughEventSystem
    {
        /// <summary>
        /// The selected tag is this system's actor. LughSystem.GetRelevant matches it against a
        /// widget's actor zone, and the navigation lookups receive it.
        /// </summary>
        public SingleTag _actor = new SingleTag();
        /// <summary>
        /// EvaluateModules walks this list front to back, so an earlier module wins both the
        /// requested switch and the fallback slot.
        /// </summary>
        public IProxy<ILughInputModule, ILughInputModuleProxy>.IList modules = new IProxy<ILughInputModule, ILughInputModuleProxy>.IList();
        
        [Header("Debug"),SerializeField]
        bool logOperations;

        /// <summary>
        /// Serialized backing store for selection. Reads go through the selection getter, which
        /// hides a value that LughNavUtility.IsHot does not report as hot.
        /// </summary>
        [SerializeField]
        GameObject _selection;
        
        /// <summary>
        /// Set while Focus is dispatching. If Guard.IsRaised reports it already set, a second Focus
        /// call returns early and focus is left unchanged.
        /// </summary>
        bool setFocusGuard;

        public TagAsset actor => _actor.selected;
        public bool isRunning { get; private set; }
        public ILughInputModule activeModule { get; private set; }

        protected virtual void Awake()
        {
            LughSystem.Register(this);
        }

        protected virtual void OnDestroy()
        {
            LughSystem.Unregister(this);
        }

        protected virtual void Update()
        {
            // While LughSystem.suspended is set, no module is evaluated or processed, and
            // isRunning stays false.
            if (LughSystem.suspended)
                return;

            // The finally block clears isRunning even when a module throws, so LughSystem.running
            // never keeps reporting a stale system.
            try
            {
                isRunning = true;

                EvaluateModules();
                
                // The flag is cleared after module evaluation and before Process. A refresh
                // requested during the previous frame is therefore still visible while modules are
                // evaluated, and one requested during Process survives into the next frame.
                pointerRefreshRequired = false;

                // While the application is unfocused, the active module is kept but not processed.
                if (SinkSignals(activeModule))
                    return;

                activeModule?.Process(this);
            }
            finally
            {
                isRunning = false;
            }
        }

        /// <summary>
        /// Refreshes the priority level of input modules and switches to a new active module when necessary.
        /// </summary>
        public void RefreshModuleSelection()
        {
            EvaluateModules();
        }

        protected void OnEnable()
        {
            // Focus changes are handled when they happen rather than on the next Update. The
            // subscription is removed again in OnDisable.
            Application.focusChanged += this.ProcessFocusChange;
            EvaluateModules();
        }

        protected void OnDisable()
        {
            Application.focusChanged -= this.ProcessFocusChange;

            // The module is stopped so that it can release its own state. The next OnEnable
            // chooses a module from scratch.
            activeModule?.StopModule(this);
            activeModule = null;
        }

        private void ProcessFocusChange(bool hasFocus)
        {
            // On losing application focus the active module is told to clear its state. On
            // regaining focus it processes immediately.
            if (SinkSignals(activeModule))
            {
                activeModule?.ClearState(this);
                return;
            }

            this.activeModule?.Process(this);
        }

        protected virtual void EvaluateModules()
        {
            // A disabled or cancelled active module, or one removed from the list, is dropped
            // first. SwitchModule(null) cannot be refused, because only a non-null target is asked
            // to start.
            if (activeModule != null)
            {
                if (!activeModule.enabled || activeModule.IsCancelled() || !modules.Contains(activeModule))
                {
                    SwitchModule(null);
                }
            }

            // The first module that could take control, whether or not it is requested. It is used
            // only if no module is active after the loop. Example: with modules [A, B], neither
            // requested and A supported, A becomes the fallback and is started after the loop.
            ILughInputModule fallback = null;
            
            foreach (var module in modules)
            {
                bool canClaimControl = true;

                // The active module never competes with itself, so a still-valid active module is
                // kept unless another module is requested and accepts the switch.
                canClaimControl &= module != activeModule;
                canClaimControl &= !SinkSignals(module);
                // Modules that are not MonoBehaviours pass this check. A behaviour must be enabled
                // and active in the hierarchy.
                canClaimControl &= !(module is MonoBehaviour _behavior) || 
                                   (_behavior.enabled && _behavior.gameObject.activeInHierarchy);
                canClaimControl &= module.IsSupported();
                canClaimControl &= !module.IsCancelled();

                if (canClaimControl && fallback == null)
                    fallback = module;

                // Logging runs only while no module is active, that is on evaluations where one is
                // being chosen.
                if(logOperations && activeModule == null)
                {
                    Debug.Log(
                        $"{name}: Evaluating module {module.name}: " +
                        $"sink={SinkSignals(module)}, " +
                        $"active={(!(module is MonoBehaviour _behaviour) || (_behaviour.enabled && _behaviour.gameObject.activeInHierarchy))}, " +
                        $"requested={module.IsRequested()}, " +
                        $"isFallback={(module == fallback)}"
                    );
                }

                // The requested check comes after the fallback choice. An unrequested module can
                // therefore still be the fallback, but it cannot preempt a valid active module.
                canClaimControl &= module.IsRequested();

                // If the module's StartModule refuses, the loop moves on to the next module. The
                // first accepted switch ends the loop.
                if (canClaimControl && SwitchModule(module))
                    break;
            }

            // The fallback also covers the case where every requested module refused to start.
            if (activeModule == null && fallback != null)
                SwitchModule(fallback);
        }

        /// <summary>
        /// Switches to a new active input module as long as the previously active module is okay with being
        /// switched away from.
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        protected virtual bool SwitchModule(ILughInputModule target)
        {
            if (logOperations)
                Debug.Log($"{name}: Switching input module from {activeModule?.name ?? "none"} to {target?.name ?? "none"}");

            // The old module is stopped only after the new one has accepted. If StartModule
            // returns false, nothing changes and no broadcast is sent.
            var transitionFrom = activeModule;
            
            if (target != null && !target.StartModule(this))
                return false;
            
            transitionFrom?.StopModule(this);
            activeModule = target;

            // Every successful switch, including a switch to no module, broadcasts the context.
            // activeScheme is read after the assignment, so it carries the new module's scheme, or
            // null.
            LughSystem.Broadcast(new LughContextBroadcast()
            {
                system = this,
                scheme = activeScheme
            });

            return true;            
        }

        protected bool SinkSignals(ILughInputModule module)
        {
            // The result depends only on application focus; the module argument is not consulted.
            return !Application.isFocused;
        }
            
        public GameObject focus { get; private set; }
        public GameObject target { get; private set; }
        public GameObject selection
        {
            get => LughNavUtility.IsHot(_selection) ? _selection : null;
            private set => _selection = value;
        }

        public IAssetSelection activeScheme => activeModule?.controlScheme;

        /// <summary>
        /// DeltaDispatch sends the unhighlight event along the exit chain from the old focus and
        /// the highlight event along the enter chain to the new focus. The shared trunk is reached
        /// only when exactly one side was handled.
        /// </summary>
        public void Focus(ILughInputModule module,GameObject target)
        {
            if (target == focus)
                return;

            if (Guard.IsRaised(ref setFocusGuard,$"Attempting to focus {target} while already focusing {focus}."))
                return;

            LughHighlightEvent unhighlight = new LughHighlightEvent() { state = false };
            LughHighlightEvent highlight = new LughHighlightEvent() { state = true };

            LughEventDispatcher.DeltaDispatch(focus,target,unhighlight,highlight);

            if (logOperations)
                Debug.Log($"Setting focus to {target}");

            // Focus is assigned after the dispatch, so highlight handlers still see the old focus.
            // The guard is released only after this assignment.
            focus = target;

            Guard.Release(out setFocusGuard);
        }

        public void Target(ILughInputModule module,GameObject target)
        {
            if (logOperations)
                Debug.Log($"Setting target to {(target == null ? "NULL" : target.name)}");

            this.target = target;
        }

        /// <summary>
        /// A non-null target is selected first, without searching its children, so a press also
        /// moves the selection. The event then climbs from the target. With no target the event is
        /// broadcast, and the result reports whether a subscriber consumed it.
        /// </summary>
        public bool Activate(ILughInputModule source,GameObject target,string action,int count,Vector2 position)
        {
            LughActiveEvent activeEvent = new LughActiveEvent()
            {
                state = true,
                action = action,
                count = count,
                position = position
            };

            if(target != null)
                Select(source,target,false);

            if (target != null)
                return LughEventDispatcher.LineDispatch(target,activeEvent);
            else
                return LughSystem.Broadcast(activeEvent);
        }


        public void Deactivate(ILughInputModule module,GameObject target,string action,int count)
        {
            // The release event carries no position, and its handled result is discarded.
            if (target != null)
                LughEventDispatcher.LineDispatch(target,new LughActiveEvent() { state = false, action = action, count = count });
            else
                LughSystem.Broadcast(new LughActiveEvent() { state = false, action = action, count = count });
        }

        public bool Trigger(ILughInputModule module,GameObject target,string action,int count,Vector2 position)
        {
            if (target != null)
            {
                // The earlier selection is captured so the code can tell whether a trigger handler
                // changed the selection itself.
                var priorSelection = selection;
                bool triggered = LughEventDispatcher.LineDispatch(target,new LughTriggerEvent() { action = action, count = count });

                // Only reset selection state if selection wasn't changed by dispatched event!
                if(triggered && selection == priorSelection)
                    Select(module,target);

                return triggered;
            }
            else
                return LughSystem.Broadcast(new LughActionBroadcast()
                {
                    system = this,
                    module = module,
                    action = action
                });
        }

        public void Drag(ILughInputModule source,GameObject subject,GameObject target,string action,Vector2 position)
        {
            // The drag event starts with valid false and climbs from the subject object. Its
            // handled result is discarded.
            LughDragSrcEvent dragEvent = new LughDragSrcEvent()
            {
                state = true,
                action = action,
                position = position,
                valid = false
            };

            LughEventDispatcher.LineDispatch(subject,dragEvent);
        }

        public void Scroll(ILughInputModule module,GameObject target,Vector2 delta)
        {
            LughEventDispatcher.LineDispatch(target,new LughScrollEvent() { delta = delta });
        }

        public void Select(ILughInputModule module,GameObject target,bool checkChildren = false)
        {
            // The target is resolved to the object holding an enabled selection handler. With
            // checkChildren set, the first enabled handler in its children is used; otherwise it
            // is the nearest handler climbing from the target. Example: clicking a label under a
            // button that handles selection selects the button.
            var handler = LughEventDispatcher.GetHandler<LughSelectionEvent>(target,checkChildren);

            // Reselecting the same handler sends no events and no broadcast.
            if (selection == handler)
                return;

            // The old selection is told it is deselected before the field changes. The broadcast
            // follows the assignment, so listeners read the new selection.
            if (selection != null)
                LughEventDispatcher.LineDispatch(selection,new LughSelectionEvent() { state = false });

            selection = handler;

            LughSystem.Broadcast(new LughSelectionBroadcast() {system = this});

            if (logOperations)
                Debug.Log($"Setting selection to {selection}");

            if (selection != null)
                LughEventDispatcher.LineDispatch(selection,new LughSelectionEvent() { state = true });

            if (selection != null)
            {
                // Under motion control, selecting also moves focus and target, so highlight and
                // button presses follow selection.
                if (activeModule?.controlType == ControlType.MOTION)
                {
                    Focus(module,selection);
                    Target(module,selection);
                }
            }
        }

        /// <summary>
        /// Navigate to the next available GameObject in a specific direction. If the currently selected
        /// GameObject has an ILughSelectable component, the directional navigation will begin from there.
        /// </summary>
        /// <param name="module"></param>
        /// <param name="navDir"></param>
        /// <returns></returns>
        public bool Navigate(ILughInputModule module,LughNavDirection navDir)
        {
            // A start point is chosen in order: the current (hot) selection, then the first
            // available selectable for this actor, then the focus.
            if (selection == null)
                selection = LughNavUtility.FindFirstAvailable(actor)?.gameObject;

            if (selection == null)
                selection = this.focus;

            // With no start point, selection, focus and target are all given null, and navigation
            // reports failure.
            if (selection == null)
            {
                Select(module,selection);
                Focus(module,selection);
                Target(module,selection);
                return false;
            }

            // The climb from the selection finds the nearest enabled ILughSelectable. If there is
            // none, navigation restarts from the first available selectable, and the selection is
            // set directly without selection events.
            var selectable = LughEventDispatcher.GetBehaviour<ILughSelectable>(selection);

            if (selectable == null)
            {
                selectable = LughNavUtility.FindFirstAvailable(actor);
                selection = selectable?.gameObject;
            }

            var navEvent = new LughNavEvent()
            {
                system = this,
                source = module,
                dir = navDir
            };

            // The selection's chain gets the navigation event first. A handler returning true
            // replaces the built-in directional search.
            if (LughEventDispatcher.LineDispatch(this.selection,navEvent))
                return true;

            // Otherwise LughNavUtility.Find picks the next selectable in the direction. Focus and
            // target are then moved to the new selection, which Focus skips if Select already did
            // so under motion control.
            var availableTarget = LughNavUtility.Find(actor,selectable,navDir);

            if (availableTarget == null)
                return false;

            Select(module,availableTarget.gameObject);
            Focus(module,selection);
            Target(module,selection);

            return true;
        }

        public void SignalDisabled(GameObject target)
        {
            // Focus and selection are each passed null when LughUtility.IsChildOf relates them to
            // the object being disabled.
            if (LughUtility.IsChildOf(focus,target))
                Focus(null,null);

            if (LughUtility.IsChildOf(selection,target))
                Select(null,null);
        }

        public void SignalFocusRefresh()
        {
            // The flag is exposed through pointerRefreshRequired and cleared in the next Update
            // once modules have been evaluated.
            pointerRefreshRequired = true;
        }

        public bool pointerRefreshRequired { get; private set; }
    }
}
