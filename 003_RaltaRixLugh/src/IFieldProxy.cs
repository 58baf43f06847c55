/*
 * Declares a serializable proxy type over the IField interface.
 */
using UnityEngine;
using System;

namespace RaltaRix.Lugh
{
	[Serializable]
	public class IFieldProxy : IProxy<IField, IFieldProxy> { }
}
