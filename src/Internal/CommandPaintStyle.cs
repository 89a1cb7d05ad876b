/*
 * Flags choosing how commands are painted; XP is the only defined bit.
 */
using System;

namespace DravoTec.NetIEClient.Internal
{
	[Flags]
	public enum CommandPaintStyle
	{
		XP = 0x1
	}
}
