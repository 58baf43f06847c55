/*
 * Runs the onApply and onForce hooks of an IControlSet through pooled IndexPayload objects: each
 * call takes a payload from GenericPool, lets the hooks read the index and rewrite result, and
 * releases it when the using block ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Pool;

namespace RaltaRix.Lugh 
{

  public static class IControlSetX
  {
    public static bool ProcessOnApply<T>(this IControlSet<T> set, int index, ref T target)
    {
      using (IndexPayload<T> payload = IndexPayload<T>.Build(index, target))
      {
        set.onApply?.Invoke(payload);
        // result is copied out before disposal, since a released payload can be handed to the next
        // caller of Build.
        target = payload.result;
        // Returns true only when the rewritten target differs from the current entry, as the
        // single-control version does.
        return !EqualityComparer<T>.Default.Equals(set[index], target);
      }
    }

    public static void ProcessOnForce<T>(this IControlSet<T> set, int index, T target) where T: struct
    {
      using (IndexPayload<T> payload = IndexPayload<T>.Build(index, target))
      {
        // Force hooks may rewrite result, but it is not read back.
        set.onForce?.Invoke(payload);
      }
    }
  }

  public class IndexPayload<T>: System.IDisposable
  {
    public int index;
    public T result;
    
    /// <summary>
    /// Build overwrites both fields, so stale values from an earlier use do not leak into a new
    /// payload.
    /// </summary>
    public static IndexPayload<T> Build(int index, T target)
    {
      IndexPayload<T> payload = GenericPool<IndexPayload<T>>.Get();
      payload.index = index;
      payload.result = target;
      return payload;
    }

    public void Dispose() => GenericPool<IndexPayload<T>>.Release(this);
  }
}
