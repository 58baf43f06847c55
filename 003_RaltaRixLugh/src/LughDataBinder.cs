using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RaltaRix.Lugh 
{
  /// <summary>
  /// Bit flags choosing which tables Count adds up; ALL matches the default filter.
  /// </summary>
  [Flags] public enum DataLinks
  {
    BINDING =  1 << 0,
    MIRROR = 1 << 1,
    CALLBACK = 1 << 2,
    ALL = BINDING | MIRROR | CALLBACK
  }
  
  /// <summary>
  /// Does not support propagation loops.
  /// It assumes the sources of all signals will be different.
  /// - CALLBACK events Signals back with another signal end point.
  /// - MIRROR signals back with another signal end point.
  /// - BINDING assigns the value to the binding.
  /// </summary>
  public class DataBinder 
  {
    static DataBinder _instance;
    /// <summary>
    /// Created on first access and reused afterwards.
    /// </summary>
    public static DataBinder I => _instance ?? (_instance = new DataBinder());

    /// <summary>
    /// Each list holds the end points whose source is Set when the key's point signals.
    /// </summary>
    public static readonly Dictionary<System.Object, List<EndPoint>> bindings = new();
    /// <summary>
    /// Targets listed here are signalled again rather than Set, so their own links fire too.
    /// </summary>
    public static readonly Dictionary<System.Object, List<EndPoint>> mirrors = new();
    // Only callbacks.
    public static readonly Dictionary<System.Object, List<Action<EndPoint>>> callbacks = new();
    
    /// <summary>
    /// freeBuffer collects end points Purge took out of bindings so their mirrors can be purged as
    /// well.
    /// </summary>
    readonly List<EndPoint> freeBuffer = new List<EndPoint>();
    /// <summary>
    /// signalBuffer records end points reached during one signal cascade.
    /// </summary>
    readonly List<EndPoint> signalBuffer = new List<EndPoint>();
    
    // Filled generator only for now!
    public void Bind(RectTransform widget, DataPoint point)
    {
      // The widget point's keys drive the loop, so source keys without a matching field are
      // ignored.
      DataPoint widgetDataPoint = DataPoint.Build(widget);
      widgetDataPoint.Set(point);
      foreach (string key in widgetDataPoint.Keys())
      {
        DataPoint fieldDataPoint = widgetDataPoint[key];
        DataPoint providerDataPoint = point[key];
        
        if (!fieldDataPoint.isValid) continue;

        fieldDataPoint.Set(providerDataPoint); 
        // A missing source key still sets the field, from an invalid point, but creates no link.
        if (providerDataPoint.isValid) I.Bind(providerDataPoint, fieldDataPoint);
      }

      if (point.isLiteral)
      {
        // The null key addresses the widget's default field, which receives a literal point as a
        // whole and is linked to it.
        DataPoint defaultDataPoint = widgetDataPoint[null];
        if (!defaultDataPoint.isValid) return;
        defaultDataPoint.Set(point);
        I.Bind(point, defaultDataPoint);
      }
    }

    // Cleans all simple bindings with this widget!
    public void Free(RectTransform widget)
    {
      // Unlike Bind, a null widget is accepted and nothing happens.
      if (widget == null) return;
      
      DataPoint widgetDataPoint = DataPoint.Build(widget);
      
      foreach (string key in widgetDataPoint.Keys())
      {
        DataPoint fieldDataPoint = widgetDataPoint[key];
        if (!fieldDataPoint.isValid) continue;
        Free(fieldDataPoint);
      }
      DataPoint defaultDataPoint = widgetDataPoint[null];
      if (!defaultDataPoint.isValid) return;
      
      Free(defaultDataPoint);
    }
    
    // Assumes A can produce events, and
    public void Bind(DataPoint pointA, DataPoint pointB)
    {
      // Links run in each direction the end points allow, e.g. a readable A and a writable B
      // register B under A's id, and two read-write points are each registered under the other.
      EndPoint targetA = pointA;
      EndPoint targetB = pointB;
      
      // Invalid points throw instead of being skipped.
      if (!targetA.isValid || !targetB.isValid) throw new NotImplementedException();
      
      if(targetA.readable && targetB.writable)
      {
        // AddUnique keeps repeated Bind calls from duplicating a link.
        bindings.ForceGet(targetA.id, () => new List<EndPoint>()).AddUnique((EndPoint)pointB);
      }
      if(targetA.writable && targetB.readable)
      {
        bindings.ForceGet(targetB.id, () => new List<EndPoint>()).AddUnique((EndPoint)pointA);
      }
      
      // A proxy end point also mirrors A to its proxy, so a signal on A signals the proxy again.
      if (targetA.isProxy) Mirror(pointA, targetA.proxy);
    }

    public void Bind(DataPoint point, Action<EndPoint> callback)
    {
      EndPoint target = (EndPoint) point;
      if (!target.isValid || callback == null) throw new NotImplementedException();

      // Callbacks are stored only for readable points; for any other point the call registers
      // nothing.
      if (target.readable)
      {
        callbacks.ForceGet(target.id, () => new List<Action<EndPoint>>()).AddUnique(callback);
      }
    }

    /// <summary>
    /// / Make a mirror that links to another point.
    /// </summary>
    /// <param name="reference">Makes references to other.</param>
    /// <param name="other">Receives events when reference changes</param>
    public void Mirror(DataPoint reference, DataPoint other)
    {
      EndPoint targetReference = (EndPoint)reference;
      EndPoint targetOther = (EndPoint) other;
      if (!targetReference.isValid || !targetOther.isValid) throw new NotImplementedException();
      
      if(targetReference.readable && targetOther.writable)
      {
        mirrors.ForceGet(targetReference.id, () => new List<EndPoint>()).AddUnique((EndPoint)other);
      }
      
      if(targetReference.writable && targetOther.readable)
      {
        mirrors.ForceGet(targetOther.id, () => new List<EndPoint>()).AddUnique((EndPoint) reference);
      }
    }

    public void Free(DataPoint point, Action<EndPoint> callback)
    {
      EndPoint target = (EndPoint)point;

      // Only the given delegate is removed, and the point's entry is dropped once its list is
      // empty.
      if (!callbacks.TryGetValue(target.id, out List<Action<EndPoint>> list)) return;
      list.Remove(callback);
      if(list.Count == 0) callbacks.Remove(target.id);
    }
    
    public void Free(DataPoint target)
    {
      EndPoint point = target;
      if (!point.isValid) throw new NotImplementedException();
      
      // Purge fills freeBuffer with the target and any partner whose binding list emptied, and
      // those end points then lose their mirror entries too.
      Purge(bindings, target, freeBuffer);
      foreach (EndPoint freeable in freeBuffer)
      {
        Purge(mirrors, freeable);
      }
      // Since this (in theory) should only be the node who produces the callback.
      // Callbacks is always one directional one point can only get callbacks.
      callbacks.Remove(point.id);
    }
    

    public void Signal(object variable)
    {
      // Builds a point by reflection from the argument and signals it; the next two overloads do
      // the same for a member named on a type or on an instance.
      DataPoint point = ReflectionExplorer.Build(variable);
      I.Signal(point);
    }

    public void Signal(Type type, string varName)
    {
      DataPoint point = ReflectionExplorer.Build(type, varName, DataPoint.INVALID);
      I.Signal(point);
    }
    
    public void Signal(System.Object instance, string varName)
    {
      DataPoint point = ReflectionExplorer.Build(instance, varName, DataPoint.INVALID);
      I.Signal(point);
    }
    
    public void Signal(DataPoint changed)
    {
      // Both an invalid data point and a point whose end point is invalid are ignored.
      if (!changed.isValid) return;
      EndPoint point = changed;
      if (!point.isValid) return;

      // Only the outermost call finds the buffer empty, so only it clears the buffer in finally,
      // even if a handler throws; nested calls from mirrors add to the same buffer.
      bool first = signalBuffer.Count == 0;
      signalBuffer.Add(point);
      
      try
      {
        if(mirrors.TryGetValue(point.id, out var targetsA))
        {
          foreach(EndPoint endPoint in targetsA)
          {
            // This check stops an end point being signalled twice in one cascade, e.g. when A and
            // B mirror each other, signalling A signals B, whose mirror back to A is skipped.
            if(signalBuffer.Contains(endPoint)) continue;
            Signal(endPoint.source);
          }
        }
        
        if(bindings.TryGetValue(point.id, out var targetsB))
        {
          foreach(EndPoint endPoint in targetsB)
          {
            // Targets already in the buffer are not written, and unlike mirrors a written target
            // is not signalled from here.
            if (!signalBuffer.Contains(endPoint)) endPoint.source.Set(changed);
          }
        }
				
        if(callbacks.TryGetValue(point.id, out List<Action<EndPoint>> list))
        {
          foreach (Action<EndPoint> callback in list)
          {
            // Callbacks get the changed point itself; the list is enumerated directly, so adding
            // or removing callbacks for this point from inside a callback would break the
            // enumeration.
            callback.Invoke(changed);
          }
        }
      } // try
      finally
      {
        if (first) signalBuffer.Clear();
      }// finally
    }
    
    /// <summary>
    /// Adds up link counts for the selected tables, e.g. two bindings and one callback give 3 with
    /// the default filter.
    /// </summary>
    public int Count(DataPoint reference, DataLinks filter = DataLinks.BINDING | DataLinks.MIRROR | DataLinks.CALLBACK)
    {
      EndPoint target = (EndPoint)reference;
      int count = 0;
      if (filter.IsSet(DataLinks.BINDING))
      {
        count += bindings.TryGetValue(target.id, out var links) ? links.Count : 0;
      }
      if (filter.IsSet(DataLinks.MIRROR))
      {
        count += mirrors.TryGetValue(target.id, out var links) ? links.Count : 0;
      }
      if (filter.IsSet(DataLinks.CALLBACK))
      {
        count += callbacks.TryGetValue(target.id, out var links) ? links.Count : 0;
      }

      return count;
    }
    
    /// <summary>
    /// Removes the target's own list, the reverse entries its partners hold, then any remaining
    /// occurrence of the target in every other list, reporting removed keys through removed.
    /// </summary>
    void Purge(Dictionary<object, List<EndPoint>> from, EndPoint target, List<EndPoint> removed = null)
    {
      removed?.Clear();
      if (from.TryGetValue(target.id, out var referenceTargets))
      {
        foreach (EndPoint endPoint in referenceTargets)
        {
          // Removes the reverse entry for each partner and drops a partner whose list is now
          // empty; a one-way partner has no list of its own.
          if (!from.TryGetValue(endPoint.id, out List<EndPoint> subdoubleReferences)) continue;
          subdoubleReferences.Remove(target);
          if (subdoubleReferences.Count != 0) continue;
          from.Remove(endPoint.id);
          removed?.AddUnique(endPoint);
        }
        referenceTargets.Clear();
        from.Remove(target.id);
        removed?.AddUnique(target);
      }

      // By brute force because onFree should
      // be trigger most on widget destruction.
      var keys = from.Keys.ToList();
      // Iterates over a copy of the keys because lists that empty are removed from the dictionary
      // inside the loop.
      foreach (object key in keys)
      {
        List<EndPoint> values = from[key];
        // Counts down so RemoveAt does not shift items still to be checked.
        for (int x = values.Count - 1; x >= 0; x--)
        {
          if (values[x].Equals(target)) values.RemoveAt(x);
        }
        if (values.Count == 0) from.Remove(key);
      }
    }
  }
}
