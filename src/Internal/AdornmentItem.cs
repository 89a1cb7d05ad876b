using System;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// The part an adornment is laid out or drawn for: the control itself, its background, a bar
	/// border or frame, or the message area of the chart surface.
	/// </summary>
	public enum AdornmentItem
	{
		Self,
		Background,
		Border,
		Frame,
		Message,
	}

	/// <summary>
	/// Bit 16 is tested by Chart as the border's double-buffer bit.
	/// </summary>
	[Flags]
	public enum AdornmentFlags
	{
		AddPatch	= 0x0001,
		Image		= 0x0002,
		NoPopArea	= 0x0004,
		OutBorder	= 0x0008,
	}

	public enum AdornmentElement
	{
		Background,
		Title,
	}
}
