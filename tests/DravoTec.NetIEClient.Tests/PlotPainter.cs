using System.Drawing;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient.Tests
{
	// Paints what PaintFrame paints behind the licence check (the series of the chart's gallery),
	// after Chart.Paint has laid the chart out for the bitmap. The bitmap stays white when the
	// data fails PaintFrame's other checks (no data, inconsistent gallery).
	internal static class PlotPainter
	{
		public static Bitmap Paint(Chart chart, int width = 400, int height = 300)
		{
			Bitmap bitmap = new Bitmap(width, height);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				chart.Size = new Size(width, height);
				chart.Paint(g, new Rectangle(0, 0, width, height), PaintStyles.Background);
				g.Clear(Color.White);
				ScaleInfoBase scale = ((IAmbient)chart).ScaleInfo;
				if (scale.m_seriesCount == 0 || scale.m_pointCount == 0 || (scale.m_flags & ScaleFlags.InvalidGallery) != 0)
					return bitmap;
				SeriesPaintMark mark = new SeriesPaintMark(chart, false, true);
				mark.m_gx = new GraphicsEx(g, false);
				bool axis = (scale.m_dwTypeProp & GalleryProp.Axis) != 0;
				if (mark.PrepareDrawing(axis))
				{
					if (axis)
						mark.RenderMarkers();
					else
						mark.DrawSeriesLabels();
					mark.ReleaseResources();
				}
			}
			return bitmap;
		}

		// Number of pixels of the colour c inside r.
		public static int Count(Bitmap bitmap, Color c, Rectangle r)
		{
			int n = 0;
			r.Intersect(new Rectangle(0, 0, bitmap.Width, bitmap.Height));
			for (int y = r.Top; y < r.Bottom; y++)
				for (int x = r.Left; x < r.Right; x++)
					if (bitmap.GetPixel(x, y).ToArgb() == c.ToArgb())
						n++;
			return n;
		}

		public static int Count(Bitmap bitmap, Color c)
		{
			return Count(bitmap, c, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
		}
	}
}
