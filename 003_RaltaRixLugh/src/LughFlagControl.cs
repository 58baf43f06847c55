/*
 * Drives an object's active state, its interactable's enabled flag and its interactable's
 * interaction lock from the UI flags currently raised in LughSystem. On enable and on each
 * flag-change broadcast, Evaluate applies the defaults to the current values. Every pattern whose
 * flags are all raised then overrides them in list order. A lock handle is reacquired on each
 * evaluation and released on disable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RaltaRix.Messaging;
using UnityEngine;
using UnityEngine.Events;
using Application = UnityEngine.Application;

namespace RaltaRix.Lugh
{
    public class LughFlagControl : MonoBehaviour, ILughEventHandler<LughFlagChangeBroadcast>
    {
        /// <summary>
        /// ANY keeps the incoming value, ON forces true and OFF forces false.
        /// </summary>
        public enum State { ANY, ON, OFF }

        [Serializable]
        public class Record
        {
            /// <summary>
            /// A pattern matches only when every flag in filter is raised, so an empty filter
            /// matches every time.
            /// </summary>
            public  UiFlags filter;
            public  State   active     = State.ANY;
            public  State   enabled    = State.ANY;
            public  State   live       = State.ANY;
        }

        [SerializeField]
        private ILughInteractableProxy           _interactable             = new ILughInteractableProxy();

        [Space]
        public  List<Record>        patterns                    = new List<Record>();

        [Space]
        public  State               defaultActive               = State.ANY;
        public  State               defaultEnabled              = State.ANY;
        public  State               defaultLive                 = State.ANY;

        /// <summary>
        /// Held on the interactable's interactionLock. Active means locked, which is why the live
        /// value is stored inverted.
        /// </summary>
        private MultiLock.Handle    iLock;

        public ILughInteractable    interactable
        {
            get
            {
                return  _interactable.value;
            }
            set
            {
                _interactable.value = value;
            }
        }

        private void Reset()
        {
            // Reset runs when the component is added in the editor, so the interactable defaults
            // to one on the same object.
            interactable = GetComponent<ILughInteractable>();
        }

        private void OnValidate()
        {
            foreach (var p in patterns)
                p.filter.LoadCatalog(path: null);
        }

        private void Awake()
        {
            // Subscribed in Awake and removed in OnDestroy, so a disabled control still receives
            // flag changes; Evaluate then returns at once because enabled is false.
            LughSystem.Subscribe<LughFlagChangeBroadcast>(this);
        }

        private void OnDestroy()
        {
            LughSystem.UnsubscribeAll(this);
        }

        private void OnEnable()
        {
            Evaluate();
        }

        private void OnDisable()
        {
            iLock.Release();
        }

        public bool Handle(LughFlagChangeBroadcast eventData)
        {
            Evaluate();
            return true;
        }

        private void Evaluate()
        {
            if (!enabled)
                return;
            if (interactable != null)
                iLock = interactable.interactionLock.Reacquire(iLock);

            var newActive = ComputeState(gameObject.activeSelf, defaultActive);
            var newEnabled = interactable != null ? ComputeState(interactable.enabled, defaultEnabled) : false;
            // Live is the inverse of locked, so an unlocked interactable starts with live true.
            var newLock = ComputeState(!iLock.active, defaultLive);

            // Later matching patterns override earlier ones. Example: on an active object with
            // defaultActive ANY, pattern 1 has filter {A} and active OFF, and pattern 2 has filter
            // {A,B} and active ON. With A and B raised the result is ON; with only A raised it is
            // OFF.
            foreach (var r in patterns)
            {
                bool matches = true;
                foreach (var f in r.filter)
                    matches &= LughSystem.activeFlags.Contains(f);
                if (matches)
                {
                    newActive = ComputeState(newActive, r.active);
                    newEnabled = ComputeState(newEnabled, r.enabled);
                    newLock = ComputeState(newLock, r.live);
                }
            }

            gameObject.SetActive(newActive);
            if (interactable != null)
                interactable.enabled = newEnabled;
            // Writing the inverse back locks the interactable whenever the result is not live.
            iLock.active = !newLock;
        }

        private bool ComputeState(bool current, State state)
        {
            switch (state)
            {
                case State.ANY:
                    return  current;
                case State.ON:
                    return  true;
                case State.OFF:
                    return  false;
                default:
                    return  false;
            }
        }
    }
}
