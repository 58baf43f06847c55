/*
 * Keeps one tab of a group switched on and its panel open. On enable it hooks each tab toggle's
 * onApply, so every requested toggle change passes through ApplyConstraint. That method picks the
 * selected tab, switches every other toggle off and closes its panel, opens the selected tab's
 * panel and records its index. Prev and Next step that index with wrap-around and ask the new
 * tab's toggle to switch on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RaltaRix.Messaging;
using UnityEngine;

namespace RaltaRix.Lugh
{
    public class LughTabGroup : MonoBehaviour
    {
        [Serializable]
        public class Tab
        {
            [SerializeField]
            private IBoolControlProxy           _toggle                     = null;
            public IControl<bool>               toggle
            {
                get { return  _toggle.value; }
                set { _toggle.value = value; }
            }

            public LughPanel                    panel                       = null;
        }

        public List<Tab>    tabs                        = null;

        [Space]
        public bool         applyOnEnable               = true;

        [SerializeField]
        private IBoolControlProxy           _defaultTab                 = null;
        public  IControl<bool>              defaultTab
        {
            get { return  _defaultTab.value; }
            set { _defaultTab.value = value; }
        }

        /// <summary>
        /// Index into tabs of the last selected tab; Prev and Next start from it.
        /// </summary>
        private int                         currentTab                  = 0;
        private LughPanel                   currentPanel                = null;

        private IPushHandle                 toggledHandle               = null;

        public void Prev()
        {
            if (tabs.Count == 0)
                return;

            // Wraps around: with three tabs, Prev from index 0 goes to 2.
            currentTab = currentTab <= 0 ? tabs.Count - 1 : currentTab - 1;
            tabs[currentTab].toggle.Try(true);
        }

        public void Next()
        {
            if (tabs.Count == 0)
                return;

            currentTab = currentTab >= tabs.Count - 1 ? 0 : currentTab + 1;
            tabs[currentTab].toggle.Try(true);
        }

        private void OnEnable()
        {
            foreach (var tab in tabs)
            {
                var capturedTab = tab;
                // The lambda binds this tab's toggle, so each of its requests is checked against
                // the whole group.
                tab.toggle.onApply += v => ProcessRequest(capturedTab.toggle, v);
            }

            if (applyOnEnable)
                ApplyConstraint(changed: null, value: false);
        }

        private void ProcessRequest(IControl<bool> toggle, ValuePayload<bool> payload)
        {
            // The payload's result is replaced with the constraint's answer, so a request can be
            // overturned.
            payload.result = ApplyConstraint(toggle, payload.result);
        }

        private bool ApplyConstraint(IControl<bool> changed, bool value)
        {
            if (tabs.Count == 0)
                return  false;

            // see if any are already on first
            var selected = changed ?? tabs.FirstOrDefault(c => c.toggle.value)?.toggle ?? defaultTab ?? tabs[0].toggle;
            // When a tab is switched off, the first tab still reading as on stays selected, or the
            // changed one when none does.
            if (changed != null && value == false)
                selected = tabs.FirstOrDefault(c => c.toggle.value)?.toggle ?? changed;

            for (int i = 0; i < tabs.Count; ++i)
            {
                var tab = tabs[i];
                // Toggles are compared by reference.
                if (tab.toggle != selected)
                {
                    tab.toggle.Set(false);
                    tab.panel?.Close(false, callback: null);
                }
                else
                {
                    tab.panel?.Open(false, callback: null);
                    currentTab = i;
                }
            }

            // the result for the originating toggle is different from the others because their values will be controlled automatically due to the workflow
            if (changed != null && changed == selected)
                return  true;
            else 
            {
                // With no tab changing, the selected tab is switched on.
                if (changed == null)
                    selected.Set(true);
                // The changed toggle's result becomes false whenever another tab ends up selected.
                return  false;
            }
        }
    }
}
