using System;
using System.Drawing;
using System.Reflection;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient.Tests
{
	// Runs the steps SeriesPaintMark runs only behind the licence check (PaintFrame's series and
	// axis passes, HitTest's body), calling the library's own methods (the private ones by
	// reflection), after Chart.Paint has laid the chart out for the bitmap.
	internal static class PlotPainter
	{
		// Paints the series of the chart's gallery. The bitmap stays white when the data fails
		// PaintFrame's other checks (no data, inconsistent gallery).
		public static Bitmap Paint(Chart chart, int width = 400, int height = 300)
		{
			Bitmap bitmap = new Bitmap(width, height);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				Layout(chart, g, width, height);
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

		// Paints PaintFrame's axis pass without the series: panes, axes, grids, sections, custom
		// grid lines and titles (ComputeAxisPaint), then the After layers (PaintAxes).
		public static Bitmap PaintAxes(Chart chart, int width = 400, int height = 300)
		{
			Bitmap bitmap = new Bitmap(width, height);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				Layout(chart, g, width, height);
				SeriesPaintMark mark = new SeriesPaintMark(chart, false, true);
				mark.m_gx = new GraphicsEx(g, false);
				bool axis = (mark.m_scaleInfo.m_dwTypeProp & GalleryProp.Axis) != 0, show3D = mark.IsFlag(AttributesFlags.Show3D);
				mark.PrepareDrawing(axis);
				AxisPaint after = (AxisPaint)Call(mark, "ComputeAxisPaint", show3D, axis);
				Call(mark, "PaintAxes", show3D, axis, after);
				mark.ReleaseResources();
			}
			return bitmap;
		}

		// HitTest's body for axis galleries: the object under (x, y) in the plot, or null.
		public static IUIObject HitPlot(Chart chart, int x, int y)
		{
			SeriesPaintMark mark = new SeriesPaintMark(chart, true, true);
			Call(mark, "CreateDetectGraphics", x, y);
			IUIObject hit = null;
			if (mark.PrepareDrawing(true))
			{
				// The library has no method of its own for the detection pens: they are set as
				// HitTest sets them.
				mark.m_penBorder = AdornmentPainter.CreatePen(Color.Black, Math.Max(3, (int)mark.AttributesGlobal.border.width));
				mark.m_brushFill = Brushes.Black;
				mark.m_penMarker = mark.m_penMarkerLeft = Pens.Black;
				hit = (IUIObject)Call(mark, "HitTestMarker", true, x, y);
				mark.m_penBorder.Dispose();
			}
			mark.ReleaseResources();
			return hit;
		}

		static void Layout(Chart chart, Graphics g, int width, int height)
		{
			chart.Size = new Size(width, height);
			chart.Paint(g, new Rectangle(0, 0, width, height), PaintStyles.Background);
			g.Clear(Color.White);
		}

		static object Call(SeriesPaintMark mark, string name, params object[] args)
		{
			MethodInfo method = typeof(SeriesPaintMark).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic, null, Type.GetTypeArray(args), null);
			return method.Invoke(mark, args);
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
