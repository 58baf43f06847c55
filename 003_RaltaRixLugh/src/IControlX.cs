/*
 * Single-control counterpart of IControlSetX: a pooled ValuePayload lets onApply rewrite the
 * target, ProcessOnApply reports whether the result differs from control.value, and ProcessOnForce
 * ignores payload changes.
 */
using System.Collections.Generic;
using UnityEngine.Pool;

namespace RaltaRix.Lugh 
{
  public static class IControlX
  {
    public static bool ProcessOnApply<T>(this IControl<T> control, ref T target)
    {
      using(ValuePayload<T> payload = ValuePayload<T>.Build(control, target))
      {
        control.onApply?.Invoke(payload);
        target = payload.result;
        return !EqualityComparer<T>.Default.Equals(control.value, target);
      }
    }
    
    public static void ProcessOnForce<T>(this IControl<T> control, T target)
    {
      using(ValuePayload<T> payload = ValuePayload<T>.Build(control, target))
      {
        control.onForce?.Invoke(payload);
      }
    }
  }
}
