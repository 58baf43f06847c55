/*
 * Shows a bool by switching two child RectTransforms: for true childTrue is activated and
 * childFalse deactivated, for false the reverse, any unassigned child is skipped, and Set always
 * reports success.
 */
using UnityEngine;
using UnityEngine.Events;

namespace RaltaRix.Lugh
{
  // Meant to be foolprooof stupid.
  public class BoolChildDisplay : MonoBehaviour, IDisplay<bool>
  {
    [System.Serializable] public class BoolEvent: UnityEvent<bool>{}
    public RectTransform childTrue;
    public RectTransform childFalse;
    GameObject IField.gameObject => gameObject;
    
    public bool Set(bool value)
    {
      if (childTrue != null)
        childTrue.gameObject.SetActive(value);
      if (childFalse != null)
        childFalse.gameObject.SetActive(!value);
      return true;
    }
  }
}
