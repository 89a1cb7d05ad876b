using System;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// How a mouse drag moves an element, returned by IUIObjectTrack.BeginMouseTrack; it picks
	/// the cursor. HV (3) is Horizontal | Vertical. Split (4) is the pane splitter.
	/// </summary>
	[Flags]
	public enum UITrackDirection
	{
		None = 0,
		Horizontal = 0x1,
		Vertical = 0x2,
		HV = Horizontal | Vertical,
		Split = 0x4,
		Click = 0x8
	}
}
