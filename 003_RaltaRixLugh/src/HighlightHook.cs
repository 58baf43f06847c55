/*
 * Exposes a LughControl's highlighted state as a read-only bool control. It listens to the
 * control's highlight-on and highlight-off events and, while the control is hot, signals the
 * DataBinder with a point built for this component so links from it are notified; value reads the
 * state on demand.
 */
using UnityEngine;
using UnityEngine.Events;

namespace RaltaRix.Lugh 
{
  public class HighlightHook: MonoBehaviour, IControl<bool>
  {
    [System.Serializable] public class BoolEvent: UnityEvent<bool>{}
    public LughControl control;
    

    private void OnEnable()
    {
      control.onHighlightOn.AddListener(ProcessChange);
      control.onHighlightOff.AddListener(ProcessChange);
      // Signals once on enable so listeners start from the current state.
      ProcessChange();
    }

    private void OnDisable()
    {
      control.onHighlightOn.RemoveListener(ProcessChange);
      control.onHighlightOff.RemoveListener(ProcessChange);
    }

    void ProcessChange()
    {
      if (!control.isHot) return;
      DataPoint dataPoint = DataPoint.Build(this);
      DataBinder.I.Signal(dataPoint);
    }

    public bool value => control.GetState("highlighted");

    /// <summary>
    /// Try and Set change nothing; value always follows the control's own state.
    /// </summary>
    public void Try(bool value) { }

    public bool Set(bool value)
    {
      return true;
    }
    
    GameObject IField.gameObject => gameObject;
    
    public System.Action<ValuePayload<bool>> onApply { get; set; }
    public System.Action<ValuePayload<bool>> onForce { get; set; }
  }
}
