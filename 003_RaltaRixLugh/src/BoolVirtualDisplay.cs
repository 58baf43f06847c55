/*
 * Shows a bool only through events: Set invokes onChange with the value, then onTrue or onFalse,
 * and always returns true.
 */
using UnityEngine;
using UnityEngine.Events;

namespace RaltaRix.Lugh
{
  public class BoolVirtualDisplay: MonoBehaviour, IDisplay<bool>
  {
    [System.Serializable] public class BoolEvent: UnityEvent<bool>{}
    public BoolEvent onChange;
    public UnityEvent onTrue;
    public UnityEvent onFalse;

    GameObject IField.gameObject => gameObject;

    public bool Set(bool value)
    {
      onChange.Invoke(value);
      if (value) onTrue.Invoke();
      else onFalse.Invoke();
      return true;
    }
  }
}
