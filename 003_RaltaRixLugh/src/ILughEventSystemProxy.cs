/*
 * Declares a serializable IProxy specialisation over ILughEventSystem.
 */
using System;

using Unity.Mathematics;

using UnityEngine;
using UnityEngine.Events;

namespace RaltaRix.Lugh {
	[Serializable] public class ILughEventSystemProxy : IProxy<ILughEventSystem, ILughEventSystemProxy> {}
}
