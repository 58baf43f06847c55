/*
 * Serializable, non-generic event and proxy types, so scroll fields can be declared in the
 * inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace RaltaRix.Lugh
{
    #region Events
    [Serializable]
    public class ScrollEvent : UnityEvent<float> { }
    #endregion

    [Serializable] public class IScrollerProxy : IProxy<IScroller, IScrollerProxy> { }
}
