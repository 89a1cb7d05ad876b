using System;

namespace DravoTec.NetIEClient.Internal
{
	public enum BorderCoreType
	{
		/// <summary>
		/// One line: top and left in the dark shade of the colour, bottom and right in the light.
		/// </summary>
		SunkenFlat,
	}

	/// <summary>
	/// The sides SimpleBorderCore.DrawEdge draws.
	/// </summary>
	[Flags]
	public enum BorderCoreFlag
	{
		Left	= 0x0001,
		Top		= 0x0002,
		Right	= 0x0004,
		Bottom	= 0x0008,
		All		= Left | Top | Right | Bottom,
	}
}
