using System;

namespace DravoTec.NetIEClient.DataProviders
{
	/// <summary>
	/// Single-bit options from 0x1 to 0x8; combine them with |.
	/// </summary>
	[Flags]
	internal enum DataProviderOptions
	{
		Option1				=0x0001,
		Option2		=0x0002,
		Option3			=0x0004,
		Option4			=0x0008
	}
}
