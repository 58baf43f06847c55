/*
 * Maps string keys to field mappings so data can be read from and written to UI fields by name,
 * with a null key meaning the defaultField entry. Typed Get and Set go through IControlMapping<T>
 * and IDisplayMapping<T>, while the DataPoint overloads hand a point to the mapping's FieldToData
 * or DataToField. SetAll writes each keyed sub-point of a source into the field with the same key,
 * after raising onValid or onInvalid. When staticBinding is set, the component binds its own
 * RectTransform to it while enabled, and root prefers it over a point given through SetBinding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace RaltaRix.Lugh
{
  public class FieldMap : MonoBehaviour, IDataSource, IFieldMapper
  {
    public DataBinding staticBinding;
    
    
    [Serializable] public class Mappings: ReferenceList<IFieldMapping>{ }
    public string defaultField;
    public Mappings mappings;

    GameObject IFieldMapper.gameObject => gameObject;

    public UnityEvent onInvalid;
    public UnityEvent onValid;

    DataPoint dataPoint { get; set; }
    
    void OnEnable()
    {
      if (staticBinding.isSet)
      {
        // Possible to bind all values, because there is no default.
        DataBinder.I.Bind(this.rectTransform(), staticBinding);
        // Storing the static binding here makes GetBinding return it as well.
        dataPoint = staticBinding;
      }
    }

    private void OnDisable()
    {
      // Frees every field link of this RectTransform, matching the Bind made in OnEnable.
      if(staticBinding.isSet)
        DataBinder.I.Free(this.rectTransform()); 
    }

    public T Get<T>(string key = null)
    {
      // A key with no mapping, or a mapping for another value type, fails the cast and yields
      // default(T), e.g. 0 for int.
      IControlMapping<T> controlMapping = Find(key) as IControlMapping<T>;
      if (controlMapping == null) return default;
      return controlMapping.control.value;
      
    }

    public void Set<T>(T value, string key = null)
    {
      IDisplayMapping<T> displayMapping = Find(key) as IDisplayMapping<T>;
      // A missing or mismatched mapping is ignored, and the display's return value is discarded.
      displayMapping?.display.Set(value);
    }

    public void Get(DataPoint binding, string key = null)
    {
      IControlMapping controlMapping = Find(key) as IControlMapping;
      controlMapping?.FieldToData(binding);
    }

    public IReadOnlyList<string> Keys()
    {
      // Keys come back in mapping order and may repeat; lookups always use the first mapping with
      // a key.
      return mappings.Select(m => m.key).ToList();
    }

    public void Set(DataPoint binding, string key = null)
    {
      IDisplayMapping displayMapping = Find(key) as IDisplayMapping;
      displayMapping?.DataToField(binding);
    }

    public IField Field(string key = null)
    {
      return Find<IFieldMapping>(key)?.field;
    }

    public IDisplay<T> Display<T>(string key = null)
    {
      return Find<IDisplayMapping<T>>(key)?.display;
    }

    public IControl<T> Control<T>(string key = null)
    {
      return Find<IControlMapping<T>>(key)?.control;
    }

    // All bindings must be set on initialization only.
    // Static.
    public bool SetBinding(DataPoint point)
    {
      dataPoint = point;
      return true;
    }

    public DataPoint GetBinding()
    {
      return dataPoint;
    }
    
    IFieldMapping Find(string key = null)
    {
      // A null key looks up defaultField; FirstOrDefault returns null when nothing matches.
      if(key == null) return mappings.FirstOrDefault(m => m.key == defaultField);
      else return mappings.FirstOrDefault(m => m.key == key);
    }
    
    T Find<T>(string key = null) where T: class, IFieldMapping
    {
      if(key == null) return mappings.FirstOrDefault(m => m.key == defaultField) as T;
      else return mappings.FirstOrDefault(m => m.key == key) as T;
    }

    public void SetAll(DataPoint point)
    {
      if (!point.isValid)
      {
        onInvalid?.Invoke();
        return;
      }
      
      onValid?.Invoke();
      // The entry point names this map and has no parent, so each field point below is built
      // beneath it.
      DataPoint entryDataPoint = new DataPoint(this, FieldMapExplorer.I, default, name);
      
      foreach (IFieldMapping fieldMapping in mappings)
      {
        // A mapping without a field becomes INVALID and is skipped by the check below.
        DataPoint fieldDataPoint = fieldMapping.field == null ? DataPoint.INVALID : new DataPoint(fieldMapping.field, FieldMapExplorer.I, entryDataPoint);
        DataPoint providerDataPoint = point[fieldMapping.key];

        if (!fieldDataPoint.isValid) continue;
        // A key the source lacks gives an invalid provider point, and the field is then set from a
        // default DataPoint instead of keeping its previous value.
        fieldDataPoint.Set(providerDataPoint.isValid ? providerDataPoint : default);
      }

      if (point.isLiteral)
      {
        // A literal source is also written to whatever the null key resolves to under the entry
        // point, when that is valid.
        DataPoint literalDataPoint = entryDataPoint[null];
        if (!literalDataPoint.isValid) return;
        literalDataPoint.Set(point);
      }
    }

    /// <summary>
    /// staticBinding wins whenever it is set; otherwise the point stored by SetBinding is returned.
    /// </summary>
    public DataPoint root => staticBinding.isSet ? staticBinding : dataPoint;
  }
}
