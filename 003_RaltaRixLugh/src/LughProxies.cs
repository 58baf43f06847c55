/*
 * Declares serializable proxy classes, each based on the generic IProxy for one of three
 * interfaces.
 */
using System;

namespace RaltaRix.Lugh {
    [Serializable] public class IGuiComponentProxy : IProxy<IGuiComponent, IGuiComponentProxy> {}
    [Serializable] public class ILughInteractableProxy : IProxy<ILughInteractable, ILughInteractableProxy> {}
    [Serializable] public class ILughSelectableProxy : IProxy<ILughSelectable, ILughSelectableProxy> {}
}
