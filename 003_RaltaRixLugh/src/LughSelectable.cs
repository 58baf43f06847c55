/*
 * Makes a widget selectable for Lugh navigation. It holds a selection lock, navigation settings
 * and a link to an ILughInteractable through a serialized proxy, and passes selection events to
 * LughSelectableHelper together with that control. Reset fills the control from a component on the
 * same object, Awake and OnEnable initialise and enable through the helper, Update refreshes the
 * control lock each frame, and OnDisable disables.
 */
using RaltaRix;
using UnityEngine;

namespace RaltaRix.Lugh 
{
  [SelectionBase]
  [DisallowMultipleComponent]
  public class LughSelectable : MonoBehaviour, 
  ILughSelectable, ILughEventHandler<LughSelectionEvent>
  {
    public MultiLock selectionLock { get; } = new MultiLock();

    [SerializeField]
    private LughNavSettings _navigation = LughNavSettings.defaultNavigation;

    [SerializeField]
    private ILughInteractableProxy _control = null;

    /// <summary>
    /// Hacky works for now!
    /// </summary>
    public ILughInteractable control
    {
      get => _control.value;
      set => _control.value = value;
    }
    
    [Space] 
    [SerializeField] private bool _selectable = false;
    public virtual bool selectableSelf
    {
      get => _selectable;
      set
      {
        _selectable = value;
        LughSelectableHelper.UpdateSelfLock(this, value);
      }
    }
    
    protected virtual void Reset()
    {
      control = this.GetComponent<ILughInteractable>();
    }

    protected virtual void Awake()
    {
      LughSelectableHelper.Initialize(this, control);
    }

    // Needed to handle how groupBlocksRaycasts is a stack.
    protected virtual void OnEnable()
    {
      // The serialized flag is applied to the lock each time the component is enabled.
      LughSelectableHelper.UpdateSelfLock(this, _selectable);
      LughSelectableHelper.Enable(this, control);
    }
    protected virtual void Update()
    {
      LughSelectableHelper.UpdateControlLock(this, control);
    }

    protected virtual void OnDisable()
    {
      LughSelectableHelper.Disable(this);
    }
    
    
    
    public LughNavSettings navigation { get => _navigation; set => _navigation = value; }
    public bool Handle(LughSelectionEvent eventData)
    {
      return LughSelectableHelper.Process(control, eventData);
    }
    GameObject ILughSelectable.gameObject => gameObject;
    bool ILughEventHandler<LughSelectionEvent>.enabled => enabled;
  }
}
