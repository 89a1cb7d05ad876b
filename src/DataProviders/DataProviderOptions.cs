/*
 * Single-bit flags, 0x1 to 0x8, that can be combined in one value.
 */
using System;

namespace DravoTec.NetIEClient.DataProviders
{
	[Flags]
	internal enum DataProviderOptions
	{
		Numeric				=0x0001,
		Text		=0x0002,
		Option3			=0x0004,
		LastField			=0x0008
	}
}
