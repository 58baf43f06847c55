/*
 * Declares serializable proxy types for bool, int, float and string controls, and a control
 * interface that extends a display with a current value, a Try request and apply/force callbacks.
 */
using UnityEngine;
using System;

namespace RaltaRix.Lugh
{
	[Serializable]
    public class IBoolControlProxy   : IProxy<IControl<bool>   , IBoolControlProxy   > {}
	[Serializable]
    public class IIntControlProxy    : IProxy<IControl<int>    , IIntControlProxy    > {}
	[Serializable]
    public class IFloatControlProxy  : IProxy<IControl<float>  , IFloatControlProxy  > {}
	[Serializable]
    public class IStringControlProxy : IProxy<IControl<string> , IStringControlProxy > {}

	
    public interface IControl<T> : IDisplay<T>, IControl
    {
	    T value { get; }
	    void Try(T value);
	    Action<ValuePayload<T>> onApply { get; set; }
	    Action<ValuePayload<T>> onForce { get; set; }
	    /// <summary>
	    /// The non-generic IControl value is served by boxing the typed value.
	    /// </summary>
	    object IControl.value => value;
    }
}
