/*
 * Implements IGraphicsEx by forwarding drawing, image and text calls to one
 * System.Drawing.Graphics, skipping the arc and pie calls that GDI+ rejects on empty rectangles.
 * The Smooth flags are read from the Graphics' modes when the wrapper is built and written back to
 * them when set, so drawing code works only in flags. Rotated text is drawn by saving the Graphics
 * state, translating and rotating, then restoring it, so no transform carries over to the next
 * call. Dispose releases the Graphics only when the wrapper owns it, and releases its own
 * measuring bitmap if it made one.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// IGraphicsEx over a System.Drawing.Graphics. Built with a null Graphics it only measures,
	/// on a one-pixel bitmap of its own.
	/// </summary>
	public class GraphicsEx : IGraphicsEx, IDisposable
	{
		/// <summary>
		/// Null after Dispose, and most members call into it, so the wrapper is not usable once
		/// disposed.
		/// </summary>
		private Graphics graphics;
		/// <summary>
		/// When true, Dispose disposes graphics; a caller that keeps using its Graphics passes
		/// false.
		/// </summary>
		private bool ownsGraphics;
		/// <summary>
		/// Set only when the constructor got a null Graphics; the measuring Graphics draws on it,
		/// and both are disposed together.
		/// </summary>
		private Bitmap measureBitmap;
		private SmoothFlags smooth;
		/// <summary>
		/// Set by RenderToolBarCommand or directly; the wrapper only stores and returns it.
		/// </summary>
		private object currentObject;

		/// <summary>
		/// The one-argument form takes ownership, so disposing the wrapper disposes graphics.
		/// </summary>
		public GraphicsEx(Graphics graphics) : this(graphics, true)
		{
		}

		public GraphicsEx(Graphics graphics, bool ownsGraphics)
		{
			// A null Graphics gets a one-pixel bitmap to measure on, and the parameter is set to
			// true so the field below records ownership whatever the caller passed.
			if (graphics == null)
			{
				measureBitmap = new Bitmap(1, 1);
				graphics = Graphics.FromImage(measureBitmap);
				ownsGraphics = true;
			}
			this.graphics = graphics;
			this.ownsGraphics = ownsGraphics;

			// The flags start as the Graphics is set up, so saving and restoring Smooth around
			// a drawing keeps the caller's state.
			if (graphics.SmoothingMode == SmoothingMode.AntiAlias || graphics.SmoothingMode == SmoothingMode.HighQuality)
				smooth |= SmoothFlags.Graphics;
			TextRenderingHint hint = graphics.TextRenderingHint;
			// ClearType maps to Text alone and grayscale antialiasing to Text plus
			// InhibitDithering, the reverse of the setter's mapping.
			if (hint == TextRenderingHint.ClearTypeGridFit)
				smooth |= SmoothFlags.Text;
			else if (hint == TextRenderingHint.AntiAlias || hint == TextRenderingHint.AntiAliasGridFit)
				smooth |= SmoothFlags.Text | SmoothFlags.InhibitDithering;
			if (graphics.PixelOffsetMode == PixelOffsetMode.Half || graphics.PixelOffsetMode == PixelOffsetMode.HighQuality)
				smooth |= SmoothFlags.PointOffsets;
		}

		/// <summary>
		/// The fields are cleared, so a second Dispose does nothing.
		/// </summary>
		public void Dispose()
		{
			if (ownsGraphics && graphics != null)
				graphics.Dispose();
			if (measureBitmap != null)
				measureBitmap.Dispose();
			graphics = null;
			measureBitmap = null;
		}

		#region Properties

		public Graphics Graphics
		{
			get { return graphics; }
		}

		/// <summary>
		/// GDI+ draws cardinal curves and alpha-blended paths natively.
		/// </summary>
		public GraphicsExCaps Caps
		{
			get { return GraphicsExCaps.LabMode | GraphicsExCaps.Transparency; }
		}

		public object CurrentObject
		{
			get { return currentObject; }
			set { currentObject = value; }
		}

		/// <summary>
		/// Graphics antialiases shapes, Text antialiases text (ClearType, or grayscale with
		/// InhibitDithering) and PointOffsets draws at half-pixel offsets.
		/// </summary>
		public SmoothFlags Smooth
		{
			get { return smooth; }
			set
			{
				smooth = value;
				// Setting always chooses AntiAlias for shapes and Half for offsets, so a Graphics
				// in HighQuality reads back the same flags but is left in AntiAlias or Half after
				// a set.
				graphics.SmoothingMode = (value & SmoothFlags.Graphics) != 0 ? SmoothingMode.AntiAlias : SmoothingMode.None;
				// Without Text, text is drawn aliased; InhibitDithering chooses grayscale over
				// ClearType and has no effect without Text.
				if ((value & SmoothFlags.Text) == 0)
					graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
				else if ((value & SmoothFlags.InhibitDithering) != 0)
					graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
				else
					graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
				graphics.PixelOffsetMode = (value & SmoothFlags.PointOffsets) != 0 ? PixelOffsetMode.Half : PixelOffsetMode.None;
			}
		}

		public Region Clip
		{
			// Graphics.Clip returns a copy, so changing the returned Region does not change
			// clipping until it is assigned back.
			get { return graphics.Clip; }
			set { graphics.Clip = value; }
		}

		public Matrix Transform
		{
			// Graphics.Transform also returns a copy; assign a changed Matrix back to apply it.
			get { return graphics.Transform; }
			set { graphics.Transform = value; }
		}

		#endregion

		#region Lines and shapes

		public void DrawLine(Pen pen, int x1, int y1, int x2, int y2)
		{
			graphics.DrawLine(pen, x1, y1, x2, y2);
		}

		public void DrawRectangle(Pen pen, int x, int y, int width, int height)
		{
			graphics.DrawRectangle(pen, x, y, width, height);
		}

		public void DrawRectangle(Pen pen, Rectangle rect)
		{
			graphics.DrawRectangle(pen, rect);
		}

		public void DrawEllipse(Pen pen, int x, int y, int width, int height)
		{
			graphics.DrawEllipse(pen, x, y, width, height);
		}

		/// <summary>
		/// GDI+ rejects arcs of an empty rectangle, which flat 3D pies produce; they draw nothing.
		/// </summary>
		public void DrawArc(Pen pen, int x, int y, int width, int height, double startAngle, double sweepAngle)
		{
			if (width > 0 && height > 0)
				graphics.DrawArc(pen, x, y, width, height, (float)startAngle, (float)sweepAngle);
		}

		public void DrawPolygon(Pen pen, Point[] points)
		{
			graphics.DrawPolygon(pen, points);
		}

		/// <summary>
		/// The outline of a filled polygon. Fewer than three points are one edge, drawn as a line.
		/// </summary>
		public void DrawPolygonBorder(Pen pen, Point[] points)
		{
			if (points.Length < 3)
				graphics.DrawLines(pen, points);
			else
				graphics.DrawPolygon(pen, points);
		}

		/// <summary>
		/// Draws numberOfSegments cardinal spline segments starting at points[offset]; a tension of
		/// 0 gives straight lines.
		/// </summary>
		public void DrawCurve(Pen pen, Point[] points, int offset, int numberOfSegments, float tension)
		{
			graphics.DrawCurve(pen, points, offset, numberOfSegments, tension);
		}

		public void DrawPath(Pen pen, GraphicsPath path)
		{
			graphics.DrawPath(pen, path);
		}

		public void FillRectangle(Brush brush, int x, int y, int width, int height)
		{
			graphics.FillRectangle(brush, x, y, width, height);
		}

		public void FillRectangle(Brush brush, Rectangle rect)
		{
			graphics.FillRectangle(brush, rect);
		}

		public void FillEllipse(Brush brush, int x, int y, int width, int height)
		{
			graphics.FillEllipse(brush, x, y, width, height);
		}

		public void FillPie(Brush brush, Rectangle rect, double startAngle, double sweepAngle)
		{
			// The same empty-rectangle guard as DrawArc.
			if (rect.Width > 0 && rect.Height > 0)
				graphics.FillPie(brush, rect, (float)startAngle, (float)sweepAngle);
		}

		public void FillPolygon(Brush brush, Point[] points)
		{
			graphics.FillPolygon(brush, points);
		}

		public void FillPath(Brush brush, GraphicsPath path)
		{
			graphics.FillPath(brush, path);
		}

		#endregion

		#region Images

		public void DrawImage(Image image, int x, int y)
		{
			graphics.DrawImage(image, x, y);
		}

		public void DrawImage(Image image, RectangleF rect)
		{
			graphics.DrawImage(image, rect);
		}

		public void DrawImage(Image image, Rectangle destRect, int srcX, int srcY, int srcWidth, int srcHeight, GraphicsUnit srcUnit, ImageAttributes imageAttributes)
		{
			graphics.DrawImage(image, destRect, srcX, srcY, srcWidth, srcHeight, srcUnit, imageAttributes);
		}

		public void DrawImage(Bitmap bitmap, int x, int y, Rectangle srcRect)
		{
			// Draws the srcRect part of bitmap with its top-left corner at (x, y), reading srcRect
			// in pixels.
			graphics.DrawImage(bitmap, x, y, srcRect, GraphicsUnit.Pixel);
		}

		#endregion

		#region Text

		public void DrawString(string text, Font font, Brush brush, Rectangle rect, StringFormat format)
		{
			graphics.DrawString(text, font, brush, rect, format);
		}

		public void DrawString(string text, Font font, Brush brush, int x, int y, StringFormat format)
		{
			graphics.DrawString(text, font, brush, x, y, format);
		}

		public void DrawStringAngle(string text, Font font, Brush brush, Point pt, StringFormat format, float angle)
		{
			// The text origin sits at pt and turns about pt by angle degrees; the saved state
			// undoes both the translation and the rotation.
			GraphicsState state = graphics.Save();
			graphics.TranslateTransform(pt.X, pt.Y);
			graphics.RotateTransform(angle);
			graphics.DrawString(text, font, brush, 0, 0, format);
			graphics.Restore(state);
		}

		/// <summary>
		/// The bounds of the turned text are aligned inside rect as format aligns text, and the
		/// text is drawn centred in them.
		/// </summary>
		public void DrawStringAngle(string text, Font font, Brush brush, Rectangle rect, StringFormat format, float angle)
		{
			SizeF size = graphics.MeasureString(text, font, PointF.Empty, format);
			double radians = angle * Math.PI / 180.0;
			double cos = Math.Abs(Math.Cos(radians));
			double sin = Math.Abs(Math.Sin(radians));
			// The turned text fills the bounding box of the rotated rectangle: 100x20 text at 90
			// degrees has cos 0 and sin 1, so the box is 20 wide and 100 high.
			float width = (float)(size.Width * cos + size.Height * sin);
			float height = (float)(size.Width * sin + size.Height * cos);

			StringAlignment alignment = format != null ? format.Alignment : StringAlignment.Near;
			StringAlignment lineAlignment = format != null ? format.LineAlignment : StringAlignment.Near;
			// x and y are the centre of that box: with Far, a rect left of 10, a width of 200 and
			// a box width of 20, x is 10 + 200 - 10 = 200.
			float x = AlignCenter(alignment, rect.Left, rect.Width, width);
			float y = AlignCenter(lineAlignment, rect.Top, rect.Height, height);

			// Cloned so the caller's format keeps its alignment; centring at the origin keeps the
			// middle of the text on (x, y) whatever the angle.
			using (StringFormat centered = format != null ? (StringFormat)format.Clone() : new StringFormat())
			{
				centered.Alignment = StringAlignment.Center;
				centered.LineAlignment = StringAlignment.Center;
				GraphicsState state = graphics.Save();
				graphics.TranslateTransform(x, y);
				graphics.RotateTransform(angle);
				graphics.DrawString(text, font, brush, 0, 0, centered);
				graphics.Restore(state);
			}
		}

		public void DrawStringAngle(string text, Font font, Brush brush, Rectangle rect, StringFormat format, float angle, Point center)
		{
			// Turns about center rather than about the origin: center is moved to the origin, the
			// rotation applied, then moved back before drawing into rect.
			GraphicsState state = graphics.Save();
			graphics.TranslateTransform(center.X, center.Y);
			graphics.RotateTransform(angle);
			graphics.TranslateTransform(-center.X, -center.Y);
			graphics.DrawString(text, font, brush, rect, format);
			graphics.Restore(state);
		}

		/// <summary>
		/// Returns the centre coordinate of an extent aligned within start..start+length; any
		/// alignment other than Center and Far is treated as Near.
		/// </summary>
		private static float AlignCenter(StringAlignment alignment, int start, int length, float extent)
		{
			switch (alignment)
			{
				case StringAlignment.Center:
					return start + length / 2f;
				case StringAlignment.Far:
					return start + length - extent / 2f;
				default:
					return start + extent / 2f;
			}
		}

		public SizeF MeasureString(string text, Font font)
		{
			return graphics.MeasureString(text, font);
		}

		/// <summary>
		/// Line spacing of the font in this Graphics' units.
		/// </summary>
		public float GetFontHeight(Font font)
		{
			return font.GetHeight(graphics);
		}

		#endregion

		/// <summary>
		/// The command is painted by the command painter; this only attributes the region that
		/// follows (a transparent fill) to the command, through CurrentObject.
		/// </summary>
		public void RenderToolBarCommand(int id, IUIObject uiObject, Rectangle rect)
		{
			// With no uiObject the id is boxed as an int; nothing is drawn here.
			currentObject = uiObject != null ? (object)uiObject : id;
		}
	}
}
