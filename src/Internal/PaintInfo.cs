using System;
using System.Drawing;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// Painting context handed from the frame to its bars and adornments.
	/// </summary>
	public struct PaintInfo
	{
		public IGraphicsEx gx;
		public Rectangle r;
		public Rectangle rAll;
		public Rectangle rClient;
		public Rectangle rMain;
		public PaintBar paintBar;
		public IAdornment adornment;
		public IAdornment adornmentBack;
		public AdornmentInfo adornmentInfo;
	}
}
