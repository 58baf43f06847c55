/*
 * Declares serializable proxy types for displays of bool, int, float, string, Sprite, IList and
 * Color values. It also declares a write-only display interface that is contravariant in T. The
 * untyped IField path unwraps a DataPoint and forwards it to the typed Set.
 */
using UnityEngine;
using System;
using System.Collections;

namespace RaltaRix.Lugh
{
	[Serializable]
    public class IBoolDisplayProxy   : IProxy<IDisplay<bool>   , IBoolDisplayProxy   > {}
	[Serializable]
    public class IIntDisplayProxy    : IProxy<IDisplay<int>    , IIntDisplayProxy    > {}
	[Serializable]
    public class IFloatDisplayProxy  : IProxy<IDisplay<float>  , IFloatDisplayProxy  > {}
	[Serializable]
    public class IStringDisplayProxy : IProxy<IDisplay<string> , IStringDisplayProxy > {}
	[Serializable]
    public class ISpriteDisplayProxy : IProxy<IDisplay<Sprite> , ISpriteDisplayProxy > {}
	[Serializable]
    public class ISetDisplayProxy    : IProxy<IDisplay<IList> , ISetDisplayProxy > {}
	[Serializable]
    public class IColorDisplayProxy  : IProxy<IDisplay<Color>  , IColorDisplayProxy  > {}

    public interface IDisplay<in T> : IField, IDisplay
    {
        bool Set(T value);
        /// <summary>
        /// The value is read with point.Get&lt;T&gt;(), and the typed Set's boolean result is
        /// returned unchanged.
        /// </summary>
        bool IField.Set(DataPoint point) => Set(point.Get<T>());
    }
}
