/*
 * Applies flag-pattern evaluation to a LughPanel: the object's active state, the panel's
 * interactable flag and whether the panel is open. It re-evaluates on enable and on every
 * flag-change broadcast while enabled. Defaults apply first, then every pattern whose flags are
 * all raised overrides the values in list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RaltaRix.Lugh
{
    public class LughFlagPanelControl : MonoBehaviour, ILughEventHandler<LughFlagChangeBroadcast>
    {
        public enum State { ANY, ON, OFF }

        [Serializable]
        public class Record
        {
            public  UiFlags filter;
            public  State   active     = State.ANY;
            public  State   live       = State.ANY;
            public  State   open       = State.ANY;
        }

        /// <summary>
        /// Assigned from the same object on Reset. Evaluate reads and writes it without a null
        /// check, so it must be set.
        /// </summary>
        public  LughPanel       panel;

        public  State           defaultActive               = State.ANY;
        public  State           defaultLive                 = State.ANY;
        public  State           defaultOpen                 = State.ANY;

        public  List<Record>    patterns                    = null;

        private MultiLock.Handle    iLock;

        private void Reset()
        {
            panel = GetComponent<LughPanel>();
        }

        private void OnValidate()
        {
            foreach (var p in patterns)
                p.filter.LoadCatalog(path: null);
        }

        private void Awake()
        {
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

            var newActive = ComputeState(gameObject.activeSelf, defaultActive);
            var newLive = ComputeState(panel.interactable, defaultLive);
            // A panel counts as open while OPENING or OPENED, so a panel that is still opening is
            // not treated as closed.
            var newOpen = ComputeState(panel.state == LughPanel.State.OPENING || panel.state == LughPanel.State.OPENED, defaultOpen);

            // With defaultOpen ANY the panel's current open state carries over. A panel opened by
            // a pattern with open ON therefore stays open after that flag drops, unless another
            // pattern or defaultOpen OFF closes it.
            foreach (var r in patterns)
            {
                bool matches = true;
                foreach (var f in r.filter)
                    matches &= LughSystem.activeFlags.Contains(f);
                if (matches)
                {
                    newActive = ComputeState(newActive, r.active);
                    newLive = ComputeState(newLive, r.live);
                    newOpen = ComputeState(newOpen, r.open);
                }
            }

            gameObject.SetActive(newActive);
            panel.interactable = newLive;
            // Open or Close is called on every evaluation, not only when the computed state
            // changes.
            if (newOpen)
                panel.Open(false);
            else
                panel.Close(false);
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
