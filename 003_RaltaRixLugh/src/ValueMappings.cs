/*
 * Closes the generic DisplayMapping and ControlMapping types over concrete value types, pairing
 * each with its matching proxy interface and labelling it with a ShorthandName string. The result
 * is a set of serializable non-generic classes.
 */
using Unity.Mathematics;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace RaltaRix.Lugh {
	[System.Serializable]
	[ShorthandNameAttribute("Display - Bool")]
	public class BoolDisplayMapping : DisplayMapping<bool, IBoolDisplayProxy> {}
	[System.Serializable]
	[ShorthandNameAttribute("Display - Int")]
	public class IntDisplayMapping : DisplayMapping<int, IIntDisplayProxy> {}
	[System.Serializable]
	[ShorthandNameAttribute("Display - Float")]
	public class FloatDisplayMapping : DisplayMapping<float, IFloatDisplayProxy> {}
	[System.Serializable]
	[ShorthandNameAttribute("Display - String")]
	public class StringDisplayMapping : DisplayMapping<string, IStringDisplayProxy> {}
	/// <summary>
	/// Takes the non-generic System.Collections.IList as its value type rather than a typed list.
	/// </summary>
	[System.Serializable]
	[ShorthandNameAttribute("Display - Set")]
	public class SetDisplayMapping : DisplayMapping<System.Collections.IList, ISetDisplayProxy> {}
	[System.Serializable]
	[ShorthandNameAttribute("Display - Color")]
	public class ColorDisplayMapping : DisplayMapping<Color, IColorDisplayProxy> {}
	[System.Serializable]
	[ShorthandNameAttribute("Display - Sprite")]
	public class SpriteDisplayMapping : DisplayMapping<Sprite, ISpriteDisplayProxy> {}

	/// <summary>
	/// Controls are declared only for bool, int, float and string, while the displays above also
	/// cover sets, colours and sprites.
	/// </summary>
	[System.Serializable]
	[ShorthandNameAttribute("Control - Bool")]
	public class BoolControlMapping : ControlMapping<bool, IBoolControlProxy> {}
	[System.Serializable]
	[ShorthandNameAttribute("Control - Int")]
	public class IntControlMapping : ControlMapping<int, IIntControlProxy> {}
	[System.Serializable]
	[ShorthandNameAttribute("Control - Float")]
	public class FloatControlMapping : ControlMapping<float, IFloatControlProxy> {}
	[System.Serializable]
	[ShorthandNameAttribute("Control - String")]
	public class StringControlMapping : ControlMapping<string, IStringControlProxy> {}
}
