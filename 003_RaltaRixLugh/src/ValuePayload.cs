/*
 * Carries a control and its proposed result through apply and force callbacks. Instances come from
 * a shared GenericPool in Build and go back to it in Dispose.
 */
using System;
using UnityEngine.Pool;

namespace RaltaRix.Lugh
{
	public class ValuePayload<T> : System.IDisposable
	{
		public IControl<T> control;
		public T result;

		public static ValuePayload<T> Build(IControl<T> control, T target)
		{
			var payload = GenericPool<ValuePayload<T>>.Get();
			payload.control = control;
			payload.result = target;
			return payload;
		}

		public void Dispose()
		{
			GenericPool<ValuePayload<T>>.Release(this);
		}
	}
}
