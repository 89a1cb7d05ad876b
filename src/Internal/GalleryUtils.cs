using System;
using System.Drawing;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// Helpers of the gallery painters.
	/// </summary>
	internal static class GalleryUtils
	{
		/// <summary>
		/// Centre and radii of the ellipse inscribed in r. With square the radii are made equal
		/// and r shrinks to the square around the centre.
		/// </summary>
		public static void Calc(ref Rectangle r, out int cx, out int cy, out int radiusX, out int radiusY, bool square)
		{
			cx = r.X + r.Width / 2;
			cy = r.Y + r.Height / 2;
			radiusX = r.Width / 2;
			radiusY = r.Height / 2;
			if (square)
			{
				radiusX = radiusY = Math.Min(radiusX, radiusY);
				r = new Rectangle(cx - radiusX, cy - radiusY, radiusX * 2, radiusY * 2);
			}
		}

		/// <summary>Color.FromArgb with each component clamped to 0..255.</summary>
		public static Color ColorFromArgb(int a, int r, int g, int b)
		{
			return Color.FromArgb(Clamp(a), Clamp(r), Clamp(g), Clamp(b));
		}

		static int Clamp(int value)
		{
			return Math.Max(0, Math.Min(255, value));
		}
	}
}
