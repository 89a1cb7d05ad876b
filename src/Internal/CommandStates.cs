using System;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// State bits of a command. Checked is also the pressed state of two-state and group
	/// buttons. Dirty marks a command that differs from its resource definition, so that it is
	/// saved; SubDrty marks a change in its sub-commands.
	/// </summary>
	[Flags]
	public enum CommandStates
	{
		None = 0,
		Checked = 0x0001,
		Disabled = 0x0002,
		Hidden = 0x0004,
		Radio = 0x0008,
		DropDown = 0x0010,
		Selected = 0x0020,
		Bold = 0x0040,
		Dirty = 0x0080,
		SubDrty = 0x0100
	}
}
