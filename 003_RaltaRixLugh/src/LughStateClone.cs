/*
 * Copies four named states of an interactable onto animator bool parameters of the same names,
 * every frame.
 */
using UnityEngine;

namespace RaltaRix.Lugh
{
    public class LughStateClone : MonoBehaviour
    {
        public Animator animator;
        [SerializeField, Space]
        private ILughInteractableProxy _interactable = new ILughInteractableProxy();
        public ILughInteractable interactable
        {
            get { return  _interactable.value; }
            set { _interactable.value = value; }
        }

        public bool autoFill = false;

        private void Reset()
        {
            animator = GetComponent<Animator>();
        }

        private void Update()
        {
            // With autoFill set, the interactable is looked up again every frame on this object or
            // its children, and can become null.
            if (autoFill)
                interactable = GetComponentInChildren<ILughInteractable>();

            // can't clone an interactable to an animator if one of them doesn't exist
            if (interactable == null || animator == null)
                return;

            // Each state is read by name and written to the parameter with that name, for all four
            // states on every frame.
            AnimatorX.SetBoolSafe(animator, "interactable", interactable.GetState("interactable"));
            AnimatorX.SetBoolSafe(animator, "highlighted", interactable.GetState("highlighted"));
            AnimatorX.SetBoolSafe(animator, "activated", interactable.GetState("activated"));
            AnimatorX.SetBoolSafe(animator, "toggled", interactable.GetState("toggled"));
        }
    }
}
