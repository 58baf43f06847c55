/*
 * Draws an int as a bar of slots. Set stores the filled count, an optional sizeSource binding
 * supplies the total slot count, and each change destroys the children and rebuilds them with
 * filled prefabs first and empty ones after.
 */
using UnityEngine;
using UnityEngine.Events;

namespace RaltaRix.Lugh 
{
  // Meant to be foolprooof stupid.
  public class IntSlotBarDisplay : MonoBehaviour, IDisplay<int>
  {
    public DataBinding sizeSource;
    public RectTransform filledSlotPrefab;
    public RectTransform emptySlotPrefab;
    GameObject IField.gameObject => gameObject;
    
    private DataPoint sizeDataPoint;
    private int count = 0;
    private int size = 0;

    private void OnEnable()
    {
      if(sizeSource.isSet)
      {
        DataBinder.I.Bind(sizeSource, UpdateSize);
        UpdateSize(sizeSource.point);
      }
    }

    private void OnDisable()
    {
      if(sizeSource.isSet)
      {
        DataBinder.I.Free(sizeSource, UpdateSize);
      }
    }

    void UpdateSize(EndPoint endPoint)
    {
      size = endPoint.source.Get<int>();
      UpdateVisual();
    }

    public bool Set(int value)
    {
      count = value;
      UpdateVisual();
      return true;
    }

    private void UpdateVisual()
    {
      transform.DestroyChildren();
      // The count is clamped to size, e.g. count 7 with size 5 gives five filled slots and no
      // empty ones, while count 2 gives two filled and three empty; without sizeSource size stays
      // 0 and nothing is drawn.
      int filled = Mathf.Min(count, size);
      for(int x = 0; x < filled; x++)
      {
        Instantiate(filledSlotPrefab, transform, false);
      }
      for(int x = filled; x < size; x++)
      {
        Instantiate(emptySlotPrefab, transform, false);
      }
    }
  }
}
