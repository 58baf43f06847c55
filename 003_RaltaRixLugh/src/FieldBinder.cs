/*
 * Binds one field, taken from a serialized proxy, to a data binding while enabled: OnEnable builds
 * a DataPoint for the field, copies the binding's current point into it and registers the link,
 * and OnDisable frees it.
 */
using UnityEngine;

namespace RaltaRix.Lugh 
{
  public class FieldBinder : MonoBehaviour
  {
    [SerializeField]
    private IFieldProxy _field;
    public IField field => _field.value;
    public DataBinding binding;
    
    DataPoint dataPoint { get; set; }


    void OnEnable()
    {
      if (field != null)
      {
        dataPoint = FieldMapExplorer.Build(field);
        dataPoint.Set(binding.point);
        DataBinder.I.Bind(binding, dataPoint);
      }
    }

    void OnDisable()
    {
      // Only a field that OnEnable bound is freed.
      if (dataPoint.isValid)
        DataBinder.I.Free(dataPoint);
    }
  }
}
