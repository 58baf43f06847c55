/*
 * Serializable concrete IProxy type for IDataSource, with no members of its own.
 */
using System;
using UnityEngine;

namespace RaltaRix.Lugh.Binding {
	[Serializable] 
	public class IDataSourceProxy : IProxy<IDataSource, IDataSourceProxy> { }
	
}
