using System;
using System.Drawing;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// A border or background that the frame lays out and draws around or behind its content.
	/// </summary>
	public interface IAdornment : IDisposable
	{
		/// <summary>
		/// Takes the adornment's insets off inner and outer (Background items are not inset).
		/// </summary>
		void RecalcLayout(AdornmentItem item, ref Rectangle inner, ref Rectangle outer, int flags);
		void GetInternalOffset(IAdornment adornment, DockArea dockArea, out int x, out int y);
		/// <summary>
		/// Draws the adornment alone into rc; an empty color means the adornment's own.
		/// </summary>
		void Draw(Graphics g, Rectangle rc, Color color);
		AdornmentFlags Draw(AdornmentItem item, IGraphicsEx gx, ref Rectangle rc, ref AdornmentInfo info, ref PaintInfo paint);
		IAdornmentHost Host { get; set; }
		Color Color { get; set; }
		AdornmentFlags Flags { get; }
	}
}
