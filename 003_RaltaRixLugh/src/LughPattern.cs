/*
 * Applies a preset UI arrangement: it opens and closes the listed panels with transitions,
 * activates and deactivates the listed transforms, and takes an interaction lock from each locked
 * item, keeping the handles. Release reverses the panel and GameObject changes and frees the
 * handles.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RaltaRix.Lugh {
    public class LughPattern: MonoBehaviour {
        public List<LughPanel> open;
        public List<LughPanel> closed;

        public List<RectTransform> active;
        public List<RectTransform> inactive;
        
        [SerializeField]
        
        IProxy<ILughInteractable, ILughInteractableProxy>.IList _locked;
        public IList<ILughInteractable> locked => _locked;
        readonly List<MultiLock.Handle> handles = new List<MultiLock.Handle>();
        
        public void Apply() {
            open.ForEach(p => p.Open(false));
            closed.ForEach(p => p.Close(false));
            active.ForEach(t => t.gameObject.SetActive(true));
            inactive.ForEach(t => t.gameObject.SetActive(false));

            // Handles from the previous Apply are released first, so repeated Apply calls hold
            // only one lock per item.
            handles.ForEach(h => h.Release());
            handles.Clear();
            foreach(var l in locked)
                handles.Add(l.interactionLock.GetLock(true));
        }
        
        public void Release() {
            open.ForEach(p => p.Close(false));
            closed.ForEach(p => p.Open(false));
            active.ForEach(t => t.gameObject.SetActive(false));
            inactive.ForEach(t => t.gameObject.SetActive(true));

            // Release frees the locks without taking new ones.
            handles.ForEach(h => h.Release());
            handles.Clear();
        }
    }
}
