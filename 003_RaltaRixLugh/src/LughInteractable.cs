/*
 * Base component for interactable widgets. It keeps an interaction lock, a serialized interactable
 * flag and optional Animator states, and handles highlight and active events by asking
 * LughInteractableHelper whether an event is valid and safe before calling the virtual On hooks
 * that subclasses override. Lock and state work is delegated to the helper, with this class
 * passing in the animator, the states dictionary and the flag. The group lock is refreshed
 * whenever the canvas group or the parent changes, and isHot reports whether the parent group
 * chain blocks raycasts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace RaltaRix.Lugh 
{
  /// <summary>
  /// A Base Lugh Script that can be controlled and can controlled and emit events.
  /// </summary>
  public class LughInteractable : MonoBehaviour, ILughInteractable, 
  ILughEventHandler<LughHighlightEvent>, ILughEventHandler<LughActiveEvent>
  {
    // Interactable lock.
    public MultiLock interactionLock
    {
      // Created once with the object; the getter always returns the same lock.
      get;
    } = new MultiLock();

    [Space] [SerializeField]
    protected bool _interactable = true;
    
    public virtual bool interactableSelf
    {
      get => _interactable;
      set
      {
        // The field is written before the helper runs so the stored flag and the lock agree.
        _interactable = value;
        LughInteractableHelper.UpdateSelfLock(this, value);
      } // setter
    } // interactableSelf

    
    public Animator animator;
    /// <summary>
    /// State values by name, handed to the helper in SetState, GetState and OnEnable.
    /// </summary>
    protected readonly Dictionary<string, bool> states = new Dictionary<string, bool>();

    [FormerlySerializedAs("highlightParent")] [SerializeField]
    bool captureHighlight;
    
    protected virtual void OnValidate()
    {
      LughInteractableHelper.Validate(this, _interactable);
    }

    protected virtual void Awake()
    {
      if (animator != null)
      {
        // Makes the Animator keep its current state when the object is disabled and enabled again.
        animator.keepAnimatorStateOnDisable = true;
      }
      LughInteractableHelper.Initialize(this);
    }

    // Needed to handle how groupBlocksRaycasts is a stack.
    protected virtual void OnEnable()
    {
      // The serialized flag reaches the lock here too, as OnValidate runs only in the editor.
      LughInteractableHelper.UpdateSelfLock(this, _interactable);
      LughInteractableHelper.Enable(animator, states);
    } // OnEnable

    protected virtual void OnCanvasGroupChanged()
    {
      LughInteractableHelper.UpdateGroupLock(this);
    }

    protected virtual void OnTransformParentChanged()
    {
      LughInteractableHelper.UpdateGroupLock(this);
    }

    
    
    
    
    public bool isHot => LughUtility.ParentGroupBlocksRaycast(transform);

    public virtual void TriggerVisualEvent(string eventName)
    {
      animator.SetTriggerSafe(eventName);
    }

    public virtual void SetState(string stateName, bool value)
    {
      LughInteractableHelper.SetState(animator, states, stateName, value);
    }

    public virtual bool GetState(string state)
    {
      return LughInteractableHelper.GetState(animator, states, state);
    }

    bool ILughEventHandler<LughHighlightEvent>.Handle(LughHighlightEvent eventData)
    {
      (bool valid, bool safe) = LughInteractableHelper.Process(this, eventData, captureHighlight);
      // Only a safe event calls a hook, while the valid flag is what gets returned, so an event
      // may be reported as handled without any hook running.
      if (safe)
      {
        if (eventData.state) OnHighlightOn();
        else OnHighlightOff();
      }
      return valid;
    }

    bool ILughEventHandler<LughActiveEvent>.Handle(LughActiveEvent eventData)
    {
      (bool valid, bool safe) = LughInteractableHelper.Process(this, eventData);
      if (safe)
      {
        if (eventData.state) OnActiveOn();
        else OnActiveOff();
      }
      return valid;
    }
    
    protected virtual void OnHighlightOn() { }
    protected virtual void OnHighlightOff() { }
    protected virtual void OnActiveOn() { }
    protected virtual void OnActiveOff() { }
    GameObject ILughInteractable.gameObject => gameObject;
    /// <summary>
    /// Explicit interface members expose the component's own gameObject and enabled to the Lugh
    /// interfaces.
    /// </summary>
    bool ILughInteractable.enabled { get => enabled; set => enabled = value; }
    bool ILughEventHandler<LughHighlightEvent>.enabled => enabled;
    bool ILughEventHandler<LughActiveEvent>.enabled => enabled;
  }
}
