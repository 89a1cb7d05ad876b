using System.Drawing;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// What an adornment needs to know when it draws: the background to paint behind it and where.
	/// </summary>
	public struct AdornmentInfo
	{
		public Color clrBack;
		public Color clrExternal;
		public IAdornment adornmentBack;
		public IAdornmentHost host;
		public DockBorder dockBorder;
		public Point ptOffset;
		/// <summary>
		/// bNoBack skips the background, bNoAdornment the border lines.
		/// </summary>
		public bool bNoBack;
		public bool bNoAdornment;
		public Rectangle rBack;
		/// <summary>
		/// The DockArea of the bar being drawn.
		/// </summary>
		public int nParam;
	}
}
