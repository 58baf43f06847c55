/*
 * Turns a bound bool into UnityEvents. On enable it registers FireEvents as a DataBinder callback
 * for the binding and fires once with the current value; on disable it removes that callback.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace RaltaRix.Lugh 
{
  public class BoolDataHook : MonoBehaviour
  {
    public DataBinding binding;
    [Serializable] public class BoolEvent : UnityEvent<bool> { }
    [Space] 
    public BoolEvent onChange;
    public UnityEvent onTrue;
    public UnityEvent onFalse;


    void OnEnable()
    {
      DataBinder.I.Bind(binding, FireEvents);
      FireEvents(binding.point);
    }

    void OnDisable()
    {
      DataBinder.I.Free(binding, FireEvents);
    }

    void FireEvents(EndPoint point)
    {
      // The value is read fresh from the end point's source on each call; onChange fires first,
      // then exactly one of onTrue or onFalse.
      bool value = point.source.Get<bool>();
      onChange?.Invoke(value);
      if (value) onTrue?.Invoke();
      else onFalse?.Invoke();
    }
  }
}
