using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// The drawing surface all painting goes through: a System.Drawing.Graphics with smoothing
	/// flags, rotated text and the object that the output currently belongs to.
	/// </summary>
	public interface IGraphicsEx
	{
		Graphics Graphics { get; }
		GraphicsExCaps Caps { get; }
		/// <summary>The chart element that the following output is attributed to, or null.</summary>
		object CurrentObject { get; set; }
		SmoothFlags Smooth { get; set; }
		Region Clip { get; set; }
		Matrix Transform { get; set; }

		void DrawLine(Pen pen, int x1, int y1, int x2, int y2);
		void DrawRectangle(Pen pen, int x, int y, int width, int height);
		void DrawRectangle(Pen pen, Rectangle rect);
		void DrawEllipse(Pen pen, int x, int y, int width, int height);
		void DrawArc(Pen pen, int x, int y, int width, int height, double startAngle, double sweepAngle);
		void DrawPolygon(Pen pen, Point[] points);
		/// <summary>Outlines a polygon that FillPolygon has filled, so smoothed fills get a closed edge.</summary>
		void DrawPolygonBorder(Pen pen, Point[] points);
		void DrawCurve(Pen pen, Point[] points, int offset, int numberOfSegments, float tension);
		void DrawPath(Pen pen, GraphicsPath path);
		void FillRectangle(Brush brush, int x, int y, int width, int height);
		void FillRectangle(Brush brush, Rectangle rect);
		void FillEllipse(Brush brush, int x, int y, int width, int height);
		void FillPie(Brush brush, Rectangle rect, double startAngle, double sweepAngle);
		void FillPolygon(Brush brush, Point[] points);
		void FillPath(Brush brush, GraphicsPath path);
		void DrawImage(Image image, int x, int y);
		void DrawImage(Image image, RectangleF rect);
		void DrawImage(Image image, Rectangle destRect, int srcX, int srcY, int srcWidth, int srcHeight, GraphicsUnit srcUnit, ImageAttributes imageAttributes);
		void DrawImage(Bitmap bitmap, int x, int y, Rectangle srcRect);
		void DrawString(string text, Font font, Brush brush, Rectangle rect, StringFormat format);
		void DrawString(string text, Font font, Brush brush, int x, int y, StringFormat format);
		/// <summary>Draws text turned by angle degrees (clockwise) about pt, placed by format as DrawString places it at pt.</summary>
		void DrawStringAngle(string text, Font font, Brush brush, Point pt, StringFormat format, float angle);
		/// <summary>Draws turned text whose turned bounds are aligned inside rect by format.</summary>
		void DrawStringAngle(string text, Font font, Brush brush, Rectangle rect, StringFormat format, float angle);
		/// <summary>Draws text laid out in rect, then turned by angle degrees about center.</summary>
		void DrawStringAngle(string text, Font font, Brush brush, Rectangle rect, StringFormat format, float angle, Point center);
		SizeF MeasureString(string text, Font font);
		float GetFontHeight(Font font);
		/// <summary>Attributes the following output to the toolbar command id (or its UI object).</summary>
		void RenderToolBarCommand(int id, IUIObject uiObject, Rectangle rect);
	}
}
