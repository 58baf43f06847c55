/*
 * Declares a serializable proxy type over the IWidgetSet interface.
 */
using UnityEngine;
using System;

namespace RaltaRix.Lugh
{
	[Serializable]
	public class IWidgetSetProxy : IProxy<IWidgetSet, IWidgetSetProxy> { }
}
