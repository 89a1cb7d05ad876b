using System.Drawing;
using System.Windows.Forms;

namespace DravoTec.NetIEClient.Internal
{
	internal static class SimpleBorderCore
	{
		/// <summary>
		/// Draws a one-pixel edge on the inside of r (right and bottom are exclusive, as in a RECT).
		/// With adjust, r is then deflated by the edge.
		/// </summary>
		internal static void DrawEdge(IGraphicsEx gx, ref Rectangle r, BorderCoreType type, BorderCoreFlag flags, Color color, bool adjust)
		{
			int right = r.Right - 1, bottom = r.Bottom - 1;

			using (Pen dark = new Pen(ControlPaint.Dark(color)), light = new Pen(ControlPaint.LightLight(color)))
			{
				if ((flags & BorderCoreFlag.Top) != 0)
					gx.DrawLine(dark, r.Left, r.Top, right, r.Top);
				if ((flags & BorderCoreFlag.Left) != 0)
					gx.DrawLine(dark, r.Left, r.Top, r.Left, bottom);
				if ((flags & BorderCoreFlag.Bottom) != 0)
					gx.DrawLine(light, r.Left, bottom, right, bottom);
				if ((flags & BorderCoreFlag.Right) != 0)
					gx.DrawLine(light, right, r.Top, right, bottom);
			}

			if (adjust)
				r.Inflate(-1, -1);
		}
	}
}
