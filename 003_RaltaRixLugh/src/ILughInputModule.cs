using System;

using Unity.Mathematics;

using UnityEngine;
using UnityEngine.Events;

namespace RaltaRix.Lugh {
	[Serializable] public class ILughInputModuleProxy : IProxy<ILughInputModule, ILughInputModuleProxy> {}

	/// <summary>
	/// This interface represents a layer over Unity UIToolkit's input system. Where UI abstracts the interface used to compose a given view, ILugh abstracts the interface used to interact with the UI (be it with the PRNM, joystick, mouse, or some other means.)
	/// </summary>
	public interface ILughInputModule {
		public string name { get; }
		public bool enabled { get; }
		public bool remoteClientSupport { get; }
		public ControlType controlType { get; }
		/// <summary>
		/// Defaults to null for modules that define no control scheme.
		/// </summary>
		public SingleTag controlScheme => null;

		public bool IsSupported();
		public bool IsRequested();
		public bool IsCancelled();

		public bool StartModule(ILughEventSystem system);
		public void StopModule(ILughEventSystem system);
		public void Process(ILughEventSystem system);
		public void ClearState(ILughEventSystem system);
	}
}
