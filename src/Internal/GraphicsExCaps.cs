using System;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// What an IGraphicsEx can draw natively: LabMode for cardinal curves (DrawCurve),
	/// Transparency for alpha-blended paths.
	/// </summary>
	[Flags]
	public enum GraphicsExCaps
	{
		LabMode = 0x1,
		Transparency = 0x2
	}
}
