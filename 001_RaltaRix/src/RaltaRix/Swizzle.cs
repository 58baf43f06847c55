using System.Runtime.CompilerServices;

namespace RaltaRix
{
	// Available Swizzle names for 1-element 
	public enum Swizzle1
	{
		/// <summary>
		/// The numeric values are fixed explicitly, and stored data may depend on them.
		/// </summary>
		X = 0,
		Y = 1,
		Z = 2
	}
	
	// Available Swizzle names for 2-element 
	public enum Swizzle2
	{
		XY = 0,
		XZ = 1,
		YZ = 2
	}
	
	// Available Swizzle names for 3-element 
	public enum Swizzle3
	{
		/// <summary>
		/// N marks a component slot that is not taken from the source.
		/// </summary>
		XYN = 0,
		XNY = 1
	}
}
