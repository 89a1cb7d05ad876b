/*
 * Draws 3D shapes (planes, boxes and trapezoids, cylinders and cones, pyramids, spheres and pie
 * slices) onto an IGraphicsEx by projecting integer Point3D coordinates to screen points.
 * Transform projects in one of two ways: with attributes.Rotated it rotates about the view centre,
 * applies perspective and scales and offsets the result to fit, otherwise it uses a fixed oblique
 * skew; with attributes.Enabled false, Project drops z altogether. SelectView must run before
 * rotated drawing, because it sets the centre, scale, offsets and depth range that Transform
 * reads. SelectColor then builds the per-colour brushes and pens that the drawing methods read,
 * and DisposeBrushes releases them again on the next SelectColor, on EndPaint or on Dispose. Most
 * solid faces are drawn only after IsPlaneVisible approves the projected winding of their first
 * three corners.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient
{
	internal sealed class Renderer3D : IEngine3D, IDisposable
	{
		/// <summary>
		/// Both skews shift a point by its depth in the fixed (unrotated) view: x grows and y
		/// shrinks by z times the factor, so deeper points move right and up.
		/// </summary>
		internal const double			SkewX			= 0.35355;
		internal const double			SkewY			= 0.35355;
		/// <summary>
		/// Capacity of the pyramid ring buffers, and so the upper bound that BuildPoly clamps a
		/// side count to.
		/// </summary>
		private const int				PolyPoints		= 32;

		private Attributes3D			attributes;
		/// <summary>
		/// View centre in screen coordinates, set by SelectView; Transform rotates about this point
		/// and flips y around it.
		/// </summary>
		private	int						centerX;
		private int						centerY;
		/// <summary>
		/// Fit scale from SelectView, at most 1; ApplyScale multiplies the recentred rotated
		/// coordinates by it.
		/// </summary>
		private double					scaleX;
		private double					scaleY;
		/// <summary>
		/// Offsets added after scaling so the scaled projection sits centred in the view rectangle
		/// again.
		/// </summary>
		private int						offX;
		private int						offY;
		/// <summary>
		/// Depth range of the projected view box, found by SelectView and used by ApplyPerspective
		/// to map a z onto the perspective factor.
		/// </summary>
		private int						maxZ;
		private int						minZ;
		/// <summary>
		/// Base colour from the latest SelectColor; gradient, lighting and pie shading start from
		/// it.
		/// </summary>
		private Color					color;
		/// <summary>
		/// Face brushes and pens built by SelectColor for the current colour. A null brush makes
		/// callers fall back to the brush passed in, and all of them are owned here and released in
		/// DisposeBrushes.
		/// </summary>
		private Brush					frontBrush;
		private Brush					topBrush;
		private Brush					sideBrush;
		/// <summary>
		/// Raised-border pens, created only when 3D is disabled and the border effect is Raised;
		/// they draw the dark right and bottom edges and the light top and left edges.
		/// </summary>
		private Pen						frontShadowPen;
		private Pen						topShadowPen;
		private Pen						borderPen;
		private Pen						topBorderPen;
		private Pen						sideBorderPen;
		private Pen						frontBorderPen;
		/// <summary>
		/// Screen point where the next LineTo3D starts; MoveTo3D sets it and every LineTo3D moves
		/// it to its own end point.
		/// </summary>
		private Point					moveTarget;
		/// <summary>
		/// Gradient profile cached on first use by CreateShadeBrush and shared by every gradient
		/// brush it creates afterwards.
		/// </summary>
		private Blend					blend;

		/// <summary>
		/// Builds a renderer with 3D disabled and no rotation, so Project returns each point's x
		/// and y unchanged and shapes fall back to their flat drawing paths.
		/// </summary>
		static internal Renderer3D Create()
		{
			Attributes3D attrib	= new Attributes3D(null);
			Renderer3D engine	= new Renderer3D(attrib);

			attrib.AngleX		= 0;
			attrib.AngleY		= 0;
			attrib.Rotated		= false;
			attrib.Enabled		= false;
			return engine;
		}

		/// <summary>
		/// Scale starts at 1 and the centre and offsets at 0, so Transform gives unscaled results
		/// until SelectView has run.
		/// </summary>
		public Renderer3D(Attributes3D attributes)
		{
			this.attributes = attributes;
			this.scaleX			= 1;
			this.scaleY			= 1;
		}

		/// <summary>
		/// Releases only the brushes and pens of the last SelectColor; the attributes object is
		/// left alone.
		/// </summary>
		void IDisposable.Dispose()
		{
			DisposeBrushes();
		}

		int IEngine3D.AngleX
		{
			get
			{
				return attributes.AngleX;
			}
		}

		int IEngine3D.AngleY
		{
			get
			{
				return attributes.AngleY;
			}
		}

		bool IEngine3D.Rotated
		{
			get
			{
				return attributes.Rotated;
			}
		}

		Shadow IEngine3D.Shadow
		{
			get
			{
				return attributes.Shadow;
			}
		}

		/// <summary>
		/// The caller's point is copied before transforming, so the ref argument is never changed;
		/// the ref only avoids copying the struct on the call.
		/// </summary>
		public Point Project(ref Point3D point)
		{
			if (!attributes.Enabled)
				return new Point(point.x, point.y);
            Point3D pt = point;

            this.Transform(ref pt);
            return new Point(pt.x, pt.y);
		}

		/// <summary>
		/// Projects the first count entries only, so points may be a larger buffer such as the
		/// pyramid's 32-slot rings.
		/// </summary>
		public Point[] ProjectPoints(Point3D[] points, int count)
		{
			Point[] pts = new Point[count];

			for (int i = 0; i < count; i ++)
				pts[i]	= Project(ref points[i]);

			return pts;
		}

		/// <summary>
		/// Transforms the point in place; z is kept so visibility tests and the depth range can use
		/// the transformed depth.
		/// </summary>
		public void Transform(ref Point3D point)
		{
			if (this.attributes.Rotated)
			{
				// Moves the origin to the view centre and flips y so that up is positive, which is
				// the frame RotatePoint and ApplyPerspective work in.
				point.x	-= this.centerX;
				point.y	= this.centerY - point.y;

				this.attributes.RotatePoint(ref point);
				this.ApplyPerspective(ref point);

				// Undoes the shift and the flip before scaling, so the scale acts on absolute
				// screen coordinates and offX/offY from SelectView then recentre the result.
				point.x	+= this.centerX;
				point.y	= this.centerY - point.y;
				this.ApplyScale(ref point);

				point.x = point.x + this.offX;
				point.y = point.y + this.offY;
			}
			else
			{
				// Oblique view worked through for (100, 200, 40): x becomes 100 + 14 = 114, y
				// becomes 200 - 14 = 186, and z stays 40 because the two x terms cancel.
				int tmp		= point.z;

				point.z		+= (int)(- point.x * SkewX + point.x * SkewY);
				point.x		+= (int)(tmp * SkewX);
				point.y		-= (int)(tmp * SkewY);
			}
		}

		public void Resize(ref RECT rect, int oldWidth, int oldHeight, int angleY)
		{
		}

		/// <summary>
		/// Projects the eight corners of the box spanned by rect and minZ..maxZ, records their
		/// screen bounds and depth range, and from these derives a scale and offsets that fit the
		/// whole projected box inside rect.
		/// </summary>
		public void SelectView(ref RECT view, ref RECT rect, int minZ, int maxZ)
		{
			Point3D[] points = new Point3D[8];

			double fitScaleX = 0;
			double fitScaleY = 0;

			// Scale and offsets are cleared first so the corner transforms below measure the raw,
			// unscaled projection.
			this.scaleX		= 1;
			this.scaleY		= 1;
			this.offY	= this.offX = 0;

			this.centerX	= (rect.right + rect.left)/2;
			this.centerY	= (rect.top + rect.bottom)/2;

			// Corners 0 to 3 lie on rect.top: (left, minZ), (left, maxZ), (right, maxZ), (right,
			// minZ); the loop copies them to rect.bottom as corners 4 to 7.
			points[0].x = points[1].x = rect.left;
			points[0].y = points[1].y = points[2].y = points[3].y = rect.top;
			points[0].z = points[3].z = minZ;
			points[1].z = points[2].z = maxZ;
			points[2].x = points[3].x = rect.right;

			int right;
			int bottom;
			int left;
			int top;

			int i;

			for (i = 4; i < 8; i ++)
			{
				points[i].x	= points[i - 4].x;
				points[i].z	= points[i - 4].z;
				points[i].y = rect.bottom;
			}

			// The first corner seeds the bounds and the depth range. ApplyPerspective reads
			// maxZ/minZ while this loop is still updating them, so perspective here uses whatever
			// range holds at each call.
			Transform(ref points[0]);

			this.maxZ = this.minZ = points[0].z;

			left = right	= points[0].x;
			top = bottom	= points[0].y;

			for (i = 1; i < 8; i ++)
			{
				Transform(ref points[i]);

				// The else-if chains take extremes relative to the seed; a corner can only raise
				// the maximum or lower the minimum in one step.
				if (points[i].x > right)
					right = points[i].x;
				else if (points[i].x < left)
					left = points[i].x;

				if (points[i].y > bottom)
					bottom = points[i].y;
				else if (points[i].y < top)
					top = points[i].y;

				if (points[i].z > this.maxZ)
					this.maxZ = points[i].z;
				else if (points[i].z < this.minZ)
					this.minZ = points[i].z;
			}

			// The scale only ever shrinks, capped at 1. For example, a rect 400 wide whose
			// projection spans 500 gives fitScaleX = 0.8. A zero span leaves the factor at 0 before the
			// cap.
			if (left != right)
				fitScaleX = (double)rect.Width/(double)(right - left);

			if (top != bottom)
				fitScaleY = (double)rect.Height/(double)(bottom - top);

			// The x and y factors are capped separately, so a wide but short projection can shrink
			// horizontally only.
			fitScaleX = Math.Min(fitScaleX, 1);
			fitScaleY = Math.Min(fitScaleY, 1);

			// Worked through: rect 0..400 and a projection spanning -50..450 give fitScaleX 0.8,
			// scaled bounds -40..360 and offX = (0 + 40 + 400 - 360)/2 = 40, so the result spans
			// 0..400.
			left			= (int)(fitScaleX*left);
			right			= (int)(fitScaleX*right);

			top				= (int)(fitScaleY*top);
			bottom			= (int)(fitScaleY*bottom);

			this.offX		= (rect.left - left + rect.right - right)/2;
			this.offY		= (rect.bottom - bottom + rect.top - top)/2;

			this.scaleX			= fitScaleX;
			this.scaleY			= fitScaleY;
		}

		/// <summary>
		/// Transforms a direction vector rather than a position, without recentring, scaling or
		/// offsetting, and reports whether its z comes out negative.
		/// </summary>
		public bool IsVisible(int x, int y, int z, out Point3D vector)
		{
			if (this.attributes.Rotated)
			{
				vector.x = x;
				vector.y = y;
				vector.z = z;
				attributes.RotatePoint(ref vector);
				ApplyPerspective(ref vector);
			}
			else
			{
				// Fixed view: the depth is a weighted mix of the components. For (100, 0, 0), z =
				// -50 (visible); for (0, -50, 0), z = +37 (not visible).
				vector.x = (int)(x * SkewX);
				vector.y = (int)(y * SkewY);
				vector.z = -x/2 + z - y*3/4;
			}

            return vector.z < 0;
		}

        /// <summary>
        /// Projects the first three points (at least three are needed) and returns their cross
        /// product as the face normal; the answer depends on the winding order in which callers
        /// list the corners.
        /// </summary>
        public bool IsPlaneVisible(ref Point3D[] points, out Point3D result)
        {
			Point3D[] rp = new Point3D[3];
			for (int i = 0; i < 3; i ++)
            {
				rp[i] = points[i];
				this.Transform(ref rp[i]);
            }

            // Only z decides the result, but Plane also uses result.x to tell front faces from top
            // faces.
            result.x = rp[0].y * (rp[1].z - rp[2].z) + rp[1].y * (rp[2].z - rp[0].z) + rp[2].y * (rp[0].z - rp[1].z);
            result.y = rp[0].z * (rp[1].x - rp[2].x) + rp[1].z * (rp[2].x - rp[0].x) + rp[2].z * (rp[0].x - rp[1].x);
            result.z = rp[0].x * (rp[2].y - rp[1].y) + rp[1].x * (rp[0].y - rp[2].y) + rp[2].x * (rp[1].y - rp[0].y);

            // Example: projected corners (0,0), (10,0), (10,10) give result.z = 0 + 10*(0-10) + 0
            // = -100, so the face counts as visible.
            return result.z < 0;
        }

		public void BeginPaint()
		{
		}

		/// <summary>
		/// Drops the per-colour brushes at the end of each paint, so SelectColor must be called
		/// again before the next face drawing.
		/// </summary>
		public void EndPaint()
		{
			DisposeBrushes();
		}
 
		/// <summary>
		/// Every call replaces the previous colour's brushes and pens. Which ones exist afterwards
		/// depends on Enabled, Shadow and Rotated, and drawing methods treat a missing (null) one
		/// as "use the caller's brush".
		/// </summary>
		public void SelectColor(IGraphicsEx g, Brush brush, Color color, BorderEffect borderEffect)
		{
			this.color	= color;

			// Disposed first so the new objects can reuse the fields without leaking the old GDI
			// objects.
			DisposeBrushes();

			if (brush == null)
				this.borderPen	= new Pen(color);
			else
				this.borderPen	= AdornmentPainter.CreatePen(brush);

			// Flat mode needs only the border pen and, for a Raised border, the two shadow pens
			// that DrawFlatRectangle and Trapezoid use for the bevel.
			if (!this.attributes.Enabled)
			{
				if (borderEffect == BorderEffect.Raised)
				{
					Color shadowColor;
					Color color1;
					Color hiliteColor;
					Color color3;

					AdornmentPainter.GetShades(color, out shadowColor, out color1, out hiliteColor, out color3);
					this.frontShadowPen	= new Pen(shadowColor);
					this.topShadowPen	= new Pen(hiliteColor);
				}
				return;
			}

			// With the default Shadow only the side brush exists; topBrush stays null, which makes
			// Plane, Sphere and the shading checks treat the renderer as unshaded.
			if (this.attributes.Shadow == default(Shadow))
			{
				this.sideBrush		= new SolidBrush(color);
				this.sideBorderPen	= AdornmentPainter.CreatePen(this.sideBrush);
				return;
			}

			// Each face colour is scaled by |z| + 50 percent of a unit vector along that face's
			// axis. A z of -30 gives 80%, so a red of 200 becomes 160.
			if (this.attributes.Shadow != Shadow.Fixed && this.attributes.Rotated)
			{
				int r	= color.R;
				int gr	= color.G;
				int b	= color.B;
				int a	= color.A;

				Point3D p;

				this.IsVisible(50, 0, 0, out p);
				p.z = Math.Abs(p.z) + 50;
				this.sideBrush		= new SolidBrush(GalleryUtils.ColorFromArgb(a, r*p.z/100, gr*p.z/100, b*p.z/100));

				this.IsVisible(0, -50, 0, out p);
				p.z = Math.Abs(p.z) + 50;
				this.topBrush		= new SolidBrush(GalleryUtils.ColorFromArgb(a, r*p.z/100, gr*p.z/100, b*p.z/100));

				this.IsVisible(0, 0, -50, out p);
				p.z = Math.Abs(p.z) + 50;
				this.frontBrush		= new SolidBrush(GalleryUtils.ColorFromArgb(a, r*p.z/100, gr*p.z/100, b*p.z/100));

				this.frontBorderPen	= AdornmentPainter.CreatePen(this.frontBrush);
			}
			else
			{
				// In fixed-shadow or unrotated mode the top is the light shade and the side the
				// dark one, while frontBrush stays null so front faces use the caller's brush.
				Color light;
				Color dark;

				AdornmentPainter.Blend(color, out light, out dark);

				this.sideBrush		= new SolidBrush(dark);
				this.topBrush		= new SolidBrush(light);
			}

			// Side and top border pens are derived from the face brushes just chosen, so the edges
			// match the fill of their face.
			this.sideBorderPen	= AdornmentPainter.CreatePen(this.sideBrush);
			this.topBorderPen	= AdornmentPainter.CreatePen(this.topBrush);
		}

		/// <summary>
		/// Colours a single polygon by the orientation of its normal: positive z picks the side
		/// brush, negative x the front brush and anything else the top brush. With no shaded
		/// brushes it uses the caller's brush.
		/// </summary>
		public void Plane(IGraphicsEx g, Point3D[] points, int ptCount, Brush brush, Pen pen)
		{
			Brush localBrush;
			Pen localPen;

			if (this.topBrush == null)
			{
				localBrush	= brush;
				localPen	= borderPen;
			}
			else
			{
				Point3D result;
				this.IsPlaneVisible(ref points, out result);

				// The visibility return value is ignored: the normal only selects a colour and the
				// face is always drawn.
				if (result.z > 0)
				{
					localBrush	= sideBrush;
					localPen	= sideBorderPen;
				}
				else if (result.x < 0)
				{
					localBrush	= frontBrush;
					localPen	= frontBorderPen;
				}
				else
				{
					localBrush	= topBrush;
					localPen	= topBorderPen;
				}

				// frontBrush can be null while topBrush is set (fixed shadow), so this fallback
				// keeps front faces filled with the caller's brush.
				if (localBrush == null)
				{
					localBrush	= brush;
					localPen	= borderPen;
				}
			}

			this.DrawFace(g, points, ptCount, localBrush, localPen, pen, 0);
		}

		/// <summary>
		/// Plain projected polygon with no visibility test; either brush or pen may be null to skip
		/// fill or outline.
		/// </summary>
		public void Polygon3D(IGraphicsEx g, Point3D[] pts, int ptCount, Brush brush, Pen pen)
		{
			Point[]	points = ProjectPoints(pts, ptCount);

			if (brush != null)
				g.FillPolygon(brush, points);
			if (pen != null)
				g.DrawPolygonBorder(pen, points);
		}

		/// <summary>
		/// The low 16 bits of style carry the border effect. A Raised effect draws a highlight
		/// instead of the inner border.
		/// </summary>
		public void DrawFace(IGraphicsEx g, Point3D[] pts, int ptCount, Brush brush, Pen pen, Pen innerBorderPen, Face style)
		{
			Point[] points = new Point[ptCount];

			BorderEffect borderStyle	= (BorderEffect)((int)style & 0xFFFF);

			for (int i = 0; i < ptCount; i ++)
				points[i] = Project(ref pts[i]);

			if (brush != null)
			{
				g.FillPolygon(brush, points);

				// The polygon's own outline is drawn only when bit 1 of g.Smooth is set, which
				// hides anti-aliasing seams between neighbouring faces.
				if (pen != null && ((int)g.Smooth & 1) != 0)
					g.DrawPolygonBorder(pen, points);
			}

			if (borderStyle == BorderEffect.Raised)
			{
				if (this.topShadowPen != null)
				{
					Point[] ps	= new Point[2];
					ps[0]		= points[0];
					ps[1]		= points[1];

					// The highlight is the first edge moved one pixel down and right, drawn only
					// when that edge's first point is not above its second.
					if (points[0].Y >= points[1].Y)
					{
						ps[0].Offset(1, 1);
						ps[1].Offset(1, 1);

						g.DrawPolygonBorder(this.topShadowPen, ps);
					}
				}
			}
			else if (innerBorderPen != null)
			{
				g.DrawPolygonBorder(innerBorderPen, points);
			}
		}

		/// <summary>
		/// Projects both ends and draws a single screen segment; it does not touch moveTarget.
		/// </summary>
		public void DrawLine(IGraphicsEx g, Pen pen, int x1, int y1, int z1, int x2, int y2, int z2)
		{
			Point3D p0, p1;

			p0.x	= x1;
			p0.y	= y1;
			p0.z	= z1;

			Point	point0	= Project(ref p0);

			p1.x	= x2;
			p1.y	= y2;
			p1.z	= z2;

			Point	point1	= Project(ref p1);

			g.DrawLine(pen,
				point0.X, point0.Y, 
				point1.X, point1.Y);
		}

		/// <summary>
		/// Only records the projected start point; g is unused, and nothing is drawn until
		/// LineTo3D.
		/// </summary>
		public void MoveTo3D(IGraphicsEx g, int x, int y, int z)
		{
			Point3D p;
			p.x		= x;
			p.y		= y;
			p.z		= z;

			moveTarget	= Project(ref p);
		}

		/// <summary>
		/// Draws from moveTarget, so a MoveTo3D must come first; chained calls draw a connected
		/// polyline.
		/// </summary>
		public void LineTo3D(IGraphicsEx g, Pen pen,int x, int y, int z)
		{
			Point3D p;

			p.x	= x;
			p.y	= y;
			p.z	= z;

			Point	point		= Project(ref p);

			g.DrawLine(pen,
				moveTarget.X, moveTarget.Y, 
				point.X, point.Y);

			moveTarget = point;
		}

		/// <summary>
		/// Draws a box with no depth as a screen rectangle: fill, optional drop shadow, then either
		/// a Raised bevel or a plain border.
		/// </summary>
		private void DrawFlatRectangle(IGraphicsEx g, ref Point3D p0, ref Point3D p1, Brush brush, Pen pen, Face style, Flag3D flags, BorderEffect borderStyle)
		{
			int top		= p0.y;
			int bottom	= p1.y;

			// The corners may come in any order; they are sorted so that width and height are
			// never negative.
			if (p1.y < p0.y)
				AdornmentPainter.Swap(ref top, ref bottom);

			int left	= p0.x;
			int right	= p1.x;

			if (p1.x < p0.x)
				AdornmentPainter.Swap(ref left, ref right);

			int width	= right - left;
			int height	= bottom - top;

			if (brush != null)
				g.FillRectangle(brush, left, top, width, height);

			// The shadow is drawn before the transparent-pen test, so a box with an invisible
			// border still gets its shadow.
			if (borderStyle == BorderEffect.Shadow)
				DrawShadow(g, left, top, width, height, (flags & Flag3D.Horizontal) != 0);

			if (pen != null && pen.Color == Color.Transparent)
				return;

			if (borderStyle == BorderEffect.Raised)
			{
				// The light top (and, with Face.Left, left) edge is skipped for zero-width boxes,
				// and both bevels are skipped when either dimension is zero.
				if (width != 0 && height != 0 && this.topShadowPen != null && p0.x != p1.x)
				{
					if ((style & Face.Left) != 0)
						g.DrawLine(this.topShadowPen, left + 1, top + 1, left + 1, bottom);

					g.DrawLine(this.topShadowPen, left + 1, top + 1, right, top + 1);
				}

				if (width != 0 && height != 0 && this.frontShadowPen != null)
				{
					g.DrawLine(this.frontShadowPen, right, top + 1, right, bottom);
					g.DrawLine(this.frontShadowPen, left, bottom, right, bottom);
				}
				return;
			}

			// CubeExactBorder takes one pixel off the height (horizontal) or width (vertical), so
			// adjacent boxes' borders don't overlap.
			if ((flags & Flag3D.Horizontal) != 0)
			{
				if ((flags & Flag3D.CubeExactBorder) != 0 && height != 0)
					height --;
			}
			else
			{
				if ((flags & Flag3D.CubeExactBorder) != 0 && width != 0)
					width --;
			}

			if (pen == null)
				return;

			// A zero dimension makes GDI+ rectangles degenerate, so a single line is drawn
			// instead.
			if (height == 0)
				g.DrawLine(pen, left, top, left + width, top);
			else if (width == 0)
				g.DrawLine(pen, left, top, left, top + height);
			else
				g.DrawRectangle(pen, left, top, width, height);
		}

		/// <summary>
		/// A cuboid is a trapezoid with no slope on either edge.
		/// </summary>
		public void Cuboid(IGraphicsEx g, Point3D point0, Point3D point1, Brush brush, Pen pen, Brush innerBrush, Face style, Flag3D flags)
		{
			this.Trapezoid(g, point0, point1, brush, pen, innerBrush, style, flags, 0, 0);
		}

		/// <summary>
		/// Draws a box whose front face runs from p0.y to y1 = p1.y + top on the left and from y0 =
		/// p0.y + bottom to p1.y on the right. It draws the visible front or back face, top and
		/// bottom, and sides, then the edge lines, which depend on the style bits.
		/// </summary>
		public void Trapezoid(IGraphicsEx g, Point3D p0, Point3D p1, Brush brush, Pen pen, Brush innerBrush, Face style, Flag3D flags, int top, int bottom)
		{
			Point3D[] pol = new Point3D[4];
			BorderEffect borderStyle	= (BorderEffect)((int)style & 0xFFFF);
			bool raised					= false;
			int i;

			// In horizontal layout the two bit pairs in mask 0x3C0000 trade places: the upper pair
			// moves down two bits and the lower pair up two.
			if ((flags & Flag3D.Horizontal) != 0)
				style = (Face)(((int)style & ~0x3C0000) | ((int)style >> 2 & 0xC0000) | ((int)style << 2 & 0x300000));

			if (p0.x > p1.x)
				AdornmentPainter.Swap(ref p0.x, ref p1.x);

			if (p0.z > p1.z)
				AdornmentPainter.Swap(ref p0.z, ref p1.z);

			// Puts p0 at the upper end. Example: p0.y 100, p1.y 50 with no offsets becomes p0.y
			// 50, p1.y 100. When the ends are swapped, the offsets are negated and exchanged so
			// the slanted edges keep their shape.
			if (p0.y > p1.y + top || p0.y + bottom > p1.y)
			{
				int tmp	= p0.y;
				p0.y	= p1.y + top;
				p1.y	= tmp + bottom;

				tmp		= top;
				top		= -bottom;
				bottom	= -tmp;
			}

			// Without 3D, a plain box with side borders is handed to the faster screen-rectangle
			// path.
			if (!this.attributes.Enabled && (top | bottom) == 0 && (style & Face.NoSideBorders) == 0)
			{
				DrawFlatRectangle(g, ref p0, ref p1, brush, pen, style, flags, borderStyle);
				return;
			}

			int y1		= p1.y + top;
			int y0		= p0.y + bottom;
			Pen leftPen		= pen;
			Pen rightPen	= pen;

			// In flat mode the bits in mask 0x3E0000 are cleared, and a Raised border makes the
			// left and right edge lines use the light and dark shadow pens.
			if (!this.attributes.Enabled)
			{
				style &= ~(Face)0x3E0000;

				if (borderStyle == BorderEffect.Raised)
				{
					leftPen		= this.topShadowPen;
					rightPen	= this.frontShadowPen;
				}
			}

			bool topVisible		= false;
			bool bottomVisible	= false;

			Brush sideFaceBrush	= this.sideBrush;
			Pen sideFacePen		= this.sideBorderPen;
			Brush topFaceBrush	= this.topBrush;
			Pen topFacePen		= this.topBorderPen;
			Pen innerPen		= null;

			// innerBrush replaces the top colour for vertical shapes and the side colour for
			// horizontal ones; innerPen is created here and disposed at the end of the method.
			if (innerBrush != null)
			{
				innerPen = AdornmentPainter.CreatePen(innerBrush);

				if ((flags & Flag3D.Horizontal) == 0)
				{
					topFaceBrush	= innerBrush;
					topFacePen		= innerPen;
				}
				else
				{
					sideFaceBrush	= innerBrush;
					sideFacePen		= innerPen;
				}
			}

			// With NoSideBorders the faces get a transparent inner border, because the edge lines
			// are drawn separately further down.
			Pen facePen;
			if ((style & Face.NoSideBorders) == 0)
				facePen = rightPen;
			else
				facePen = Pens.Transparent;

			// zNear/zFar name the depths of the visible and hidden z faces for the edge pass; they
			// swap below if the back face turns out to be the visible one.
			int zNear	= p0.z;
			int zFar	= p1.z;

			Brush faceBrush;
			Pen faceBorder;
			Point3D normal;

			// Zero-width shapes have no front or back face. The face corners go clockwise from
			// upper-left, using y0 and y1 for the sloped right and left edges.
			if (p0.x != p1.x)
			{
				if (this.frontBrush == null)
				{
					faceBrush	= brush;
					faceBorder	= this.borderPen;
				}
				else
				{
					faceBrush	= this.frontBrush;
					faceBorder	= this.frontBorderPen;
				}

				pol[0].x = pol[3].x = p0.x;
				pol[1].x = pol[2].x = p1.x;
				pol[0].y = p0.y;
				pol[1].y = y0;
				pol[2].y = p1.y;
				pol[3].y = y1;

				if ((style & Face.Front) != 0)
				{
					for (i = 0; i < 4; i ++)
						pol[i].z = p0.z;

					// The front face is drawn when normal.z <= 0, which keeps a face seen exactly
					// edge-on, while the back face needs normal.z > 0.
					IsPlaneVisible(ref pol, out normal);
					if (normal.z <= 0)
						DrawFace(g, pol, 4, faceBrush, faceBorder, facePen, style);
				}

				if ((style & Face.Back) != 0)
				{
					for (i = 0; i < 4; i ++)
						pol[i].z = p1.z;

					IsPlaneVisible(ref pol, out normal);
					if (normal.z > 0)
					{
						DrawFace(g, pol, 4, faceBrush, faceBorder, facePen, style);
						// The back face is the visible one, so the edge lines further down are
						// moved to its depth.
						zNear	= p1.z;
						zFar	= p0.z;
					}
				}
			}

			// Top and bottom exist only in 3D with nonzero depth, and are skipped when the
			// trapezoid has collapsed to a single vertical line.
			if (this.attributes.Enabled && p0.z != p1.z && (p0.x != p1.x || p0.y != y0 || p1.y != y1))
			{
				if (topFaceBrush == null)
				{
					faceBrush	= brush;
					faceBorder	= this.borderPen;
				}
				else
				{
					faceBrush	= topFaceBrush;
					faceBorder	= topFacePen;
				}

				pol[0].x = pol[1].x = p0.x;
				pol[2].x = pol[3].x = p1.x;

				if ((style & Face.Top) != 0)
				{
					pol[0].z = pol[3].z = p0.z;
					pol[1].z = pol[2].z = p1.z;
					pol[0].y = pol[1].y = p0.y;
					pol[2].y = pol[3].y = y0;

					if (IsPlaneVisible(ref pol, out normal))
					{
						topVisible = true;
						DrawFace(g, pol, 4, faceBrush, faceBorder, facePen, style);
					}
				}

				if ((style & Face.Bottom) != 0)
				{
					// The corner order is reversed relative to the top face, so the same
					// IsPlaneVisible test picks whichever of the two faces points toward the
					// viewer.
					pol[0].z = pol[3].z = p1.z;
					pol[1].z = pol[2].z = p0.z;
					pol[0].y = pol[1].y = y1;
					pol[2].y = pol[3].y = p1.y;

					if (IsPlaneVisible(ref pol, out normal))
					{
						bottomVisible = true;
						DrawFace(g, pol, 4, faceBrush, faceBorder, facePen, style);
					}
				}
			}

			// Side faces always get rightPen as the inner border, even under NoSideBorders.
			facePen = rightPen;

			if (this.attributes.Enabled && p0.z != p1.z)
			{
				if (sideFaceBrush == null)
				{
					faceBrush	= brush;
					faceBorder	= this.borderPen;
				}
				else
				{
					faceBrush	= sideFaceBrush;
					faceBorder	= sideFacePen;
				}

				pol[0].z = pol[3].z = p0.z;
				pol[1].z = pol[2].z = p1.z;

				// After drawing the right face the method clears bit 0x4000000, and after the left
				// face bit 0x2000000, so the later style tests see style without them.
				if ((style & Face.Right) != 0)
				{
					for (i = 0; i < 4; i ++)
						pol[i].x = p1.x;

					pol[0].y = pol[1].y = y0;
					pol[2].y = pol[3].y = p1.y;

					if (IsPlaneVisible(ref pol, out normal))
					{
						DrawFace(g, pol, 4, faceBrush, faceBorder, facePen, style);
						style &= ~(Face)0x4000000;
					}
				}

				if ((style & Face.Left) != 0)
				{
					for (i = 0; i < 4; i ++)
						pol[i].x = p0.x;

					pol[0].y = pol[1].y = p0.y;
					pol[2].y = pol[3].y = y1;

					IsPlaneVisible(ref pol, out normal);
					if (normal.z > 0)
					{
						DrawFace(g, pol, 4, faceBrush, faceBorder, facePen, style);
						style &= ~(Face)0x2000000;
					}
				}
			}

			// In flat Raised mode the bevel is drawn as edge lines, so the NoSideBorders pass is
			// forced on and raised nudges the left edge.
			if (!this.attributes.Enabled && borderStyle == BorderEffect.Raised)
			{
				style	|= Face.NoSideBorders;
				raised	= true;
			}

			if ((style & Face.NoSideBorders) != 0)
			{
				if (rightPen != null)
				{
					// The sloped top and bottom edges are drawn on the near face, and also on the
					// far face when the top or bottom face next to them was drawn.
					if (topVisible)
					{
						this.MoveTo3D(g, p1.x, y0, zFar);
						this.LineTo3D(g, rightPen, p0.x, p0.y, zFar);
					}

					this.MoveTo3D(g, p1.x, y0, zNear);
					this.LineTo3D(g, rightPen, p0.x, p0.y, zNear);

					if (bottomVisible)
					{
						this.MoveTo3D(g, p1.x, p1.y, zFar);
						this.LineTo3D(g, rightPen, p0.x, y1, zFar);
					}

					this.MoveTo3D(g, p1.x, p1.y, zNear);
					this.LineTo3D(g, rightPen, p0.x, y1, zNear);
				}

				if ((style & Face.LeftBorder) != 0 && leftPen != null)
				{
					int dx;
					int dyBottom;
					int dyTop;

					// The left line is moved one pixel right and its ends pulled in by amounts
					// taken from the slopes. Example: p0.y 100, y0 80, width 10 gives slope 2 and
					// dyTop 1; p1.y = y1 = 200 gives slope 0 and dyBottom -1, so the line runs
					// from (p0.x+1, 199) to (p0.x+1, 99).
					if (raised && p1.x != p0.x)
					{
						dx = 1;

						int slope = (p0.y - y0)/(p1.x - p0.x);
						if (slope >= 0)
							dyTop = slope - 1;
						else
							dyTop = -3 + slope;

						slope = (p1.y - y1)/(p1.x - p0.x);
						if (slope < 0)
							dyBottom = slope/2;
						else if (slope <= 0)
							dyBottom = -1;
						else
							dyBottom = slope - 1;
					}
					else
						dx = dyBottom = dyTop = 0;

					// When the bottom face is visible the line starts on its far edge, so the left
					// border wraps around onto the visible cap.
					if (bottomVisible)
					{
						this.MoveTo3D(g, p0.x, y1, zFar);
						this.LineTo3D(g, leftPen, p0.x, y1, zNear);
					}
					else
						this.MoveTo3D(g, p0.x + dx, y1 + dyBottom, zNear);

					this.LineTo3D(g, leftPen, p0.x + dx, p0.y - dyTop, zNear);

					if (topVisible)
						this.LineTo3D(g, leftPen, p0.x, p0.y - dyTop, zFar);
				}

				if ((style & Face.RightBorder) != 0 && rightPen != null)
				{
					if (bottomVisible)
					{
						this.MoveTo3D(g, p1.x, p1.y, zFar);
						this.LineTo3D(g, rightPen, p1.x, p1.y, zNear);
					}
					else
						this.MoveTo3D(g, p1.x, p1.y, zNear);

					this.LineTo3D(g, rightPen, p1.x, y0, zNear);

					if (topVisible)
						this.LineTo3D(g, rightPen, p1.x, y0, zFar);
				}
			}

			// innerPen exists only when innerBrush was given, so this check matches the earlier
			// creation.
			if (innerBrush != null)
				innerPen.Dispose();
		}

		public void EraseBkgnd(IGraphicsEx g, Color color)
		{
		}

		/// <summary>
		/// Turns the point a quarter turn about (minRound, maxRound) in x/y, keeping z. Example
		/// with (0, 0) as pivot: (10, 0) becomes (0, 10).
		/// </summary>
		private static void Swap(ref Point3D pt, int minRound, int maxRound)
		{
			int x, y;

			x = pt.x;
			y = pt.y;

			pt.x = minRound + (maxRound - y);
			pt.y = maxRound - (minRound - x);
		}

        private static void Swap(ref Point point, int minRound, int maxRound)
        {
            int tx = point.X;
            int ty = point.Y;

            point.X = minRound + (maxRound - ty);
            point.Y = maxRound - (minRound - tx);
        }

		/// <summary>
		/// Shrinks x and y toward the rotation centre in proportion to depth. The nearest point (z
		/// = minZ) keeps its size, and the farthest shrinks by Perspective/200. Example:
		/// Perspective 100 at z = maxZ gives factor 0.5.
		/// </summary>
		internal void ApplyPerspective(ref Point3D point)
		{
			// A zero depth range would divide by zero, so flat views get no perspective.
			if (attributes.Perspective != 0 && maxZ - minZ != 0)
			{
				double pow		= attributes.Perspective/200.0;
				double	fz		= 1 - (point.z - minZ)*pow/(maxZ - minZ);

				point.x	= (int)(point.x * fz);
				point.y	= (int)(point.y * fz);
			}
		}

		/// <summary>
		/// Scales absolute coordinates; the offsets from SelectView are added afterwards in
		/// Transform to recentre.
		/// </summary>
		internal void ApplyScale(ref Point3D point)
		{
			point.x = (int)(point.x*scaleX);
			point.y = (int)(point.y*scaleY);
		}

		/// <summary>
		/// Each field is set to null after disposal so a second call, for example EndPaint followed
		/// by Dispose, does nothing.
		/// </summary>
		internal void DisposeBrushes()
		{
			if (borderPen != null)
				borderPen.Dispose();
			if (sideBorderPen != null)
				sideBorderPen.Dispose();
			if (frontBrush != null)
				frontBrush.Dispose();
			if (sideBrush != null)
				sideBrush.Dispose();
			if (topBorderPen != null)
				topBorderPen.Dispose();
			if (frontBorderPen != null)
				frontBorderPen.Dispose();
			if (frontShadowPen != null)
				frontShadowPen.Dispose();
			if (topShadowPen != null)
				topShadowPen.Dispose();
			if (topBrush != null)
				topBrush.Dispose();

			borderPen		= null;
			sideBorderPen	= null;
			frontBrush		= null;
			sideBrush		= null;
			topBorderPen	= null;
			frontBorderPen	= null;
			frontShadowPen	= null;
			topShadowPen	= null;
			topBrush		= null;
		}

		/// <summary>
		/// Clips a polygon to the horizontal band minY..maxY and writes the result into result,
		/// returning the new vertex count, or 0 when every vertex lies on the same side outside the
		/// band. result must hold up to twice count entries, because each outside vertex can yield
		/// two points.
		/// </summary>
		internal static int ClipPolygon(Point3D[] points, Point3D[] result, int minY, int maxY, int count)
		{
			bool allBelow	= true;
			bool allAbove	= true;
			int i;
			int n;

			for (i = 0; i < count; i ++)
			{
				if (points[i].y >= minY)
					allBelow = false;
				if (points[i].y <= maxY)
					allAbove = false;
			}

			// If all vertices lie beyond the same edge, nothing of the polygon is inside the band.
			if (allBelow || allAbove)
				return 0;

			n = 0;

			// Worked through: with band 0..100, the triangle (0,50), (100,150), (200,50) loses its
			// top vertex. It is replaced by (50,100) on the edge from (0,50) and (150,100) on the
			// edge toward (200,50), giving four points.
			for (i = 0; i < count; i ++)
			{
				if (points[i].y <= maxY && points[i].y >= minY)
				{
					result[n].x = points[i].x;
					result[n].y = points[i].y;
					result[n].z = points[i].z;
					n ++;
					continue;
				}

				// An outside vertex is clipped against the band edge it crossed; both edges
				// touching it are then tried for an intersection.
				int y		= points[i].y > maxY ? maxY : minY;
				int prev	= i - 1;
				if (prev < 0)
					prev = count - 1;
				int next	= (i + 1)%count;

				// Horizontal edges give no intersection and would divide by zero, so they are
				// skipped.
				if (points[i].y - points[prev].y != 0)
				{
					result[n].x = (y - points[prev].y)*(points[i].x - points[prev].x)/(points[i].y - points[prev].y) + points[prev].x;
					result[n].y = y;
					result[n].z = (y - points[prev].y)*(points[i].z - points[prev].z)/(points[i].y - points[prev].y) + points[prev].z;

					// An intersection is kept only if its x and z lie between the edge's
					// endpoints. This drops points where the neighbouring vertex is outside too.
					if (((result[n].x >= points[prev].x && result[n].x <= points[i].x) || (result[n].x >= points[i].x && result[n].x <= points[prev].x)) &&
						((result[n].z >= points[prev].z && result[n].z <= points[i].z) || (result[n].z >= points[i].z && result[n].z <= points[prev].z)))
						n ++;
				}

				if (points[i].y - points[next].y != 0)
				{
					result[n].x = (y - points[next].y)*(points[i].x - points[next].x)/(points[i].y - points[next].y) + points[next].x;
					result[n].y = y;
					result[n].z = (y - points[next].y)*(points[i].z - points[next].z)/(points[i].y - points[next].y) + points[next].z;

					if (((result[n].x >= points[next].x && result[n].x <= points[i].x) || (result[n].x >= points[i].x && result[n].x <= points[next].x)) &&
						((result[n].z >= points[next].z && result[n].z <= points[i].z) || (result[n].z >= points[i].z && result[n].z <= points[next].z)))
						n ++;
				}
			}

			return n;
		}

		/// <summary>
		/// Fills a 3-pixel half-tone strip along the right edge (vertical shapes) or bottom edge
		/// (horizontal ones), starting 3 pixels in to suggest a light source at the top left.
		/// </summary>
		private static void DrawShadow(IGraphicsEx g, int x, int y, int width, int height, bool horizontal)
		{
			HatchBrush hb = new HatchBrush(HatchStyle.Percent50, Color.FromArgb(64, 0, 0, 0), Color.FromArgb(128, 0, 0, 0));

			if (!horizontal)
				g.FillRectangle(hb, x + width, y + 3, 3, height - 3);
			else
				g.FillRectangle(hb, x, y + height, width - 3, 3);

			hb.Dispose();
		}

		/// <summary>
		/// A cylinder is the round shape with no taper.
		/// </summary>
		public void Cylinder(IGraphicsEx g, Point3D p0, Point3D p1, Brush brush, Pen pen, Brush innerBrush, Face style, Flag3D flags)
		{
			this.DrawRoundShape(g, p0, p1, brush, pen, innerBrush, false, style, flags, 0, 0);
		}

		/// <summary>
		/// total and offset let a cone be drawn as one segment of a longer cone. Zero total gives a
		/// full cone with its apex at one end.
		/// </summary>
		public void Cone(IGraphicsEx g, Point3D p0, Point3D p1, Brush brush, Pen pen, Brush innerBrush, Face style, Flag3D flags, int total, int offset)
		{
			this.DrawRoundShape(g, p0, p1, brush, pen, innerBrush, true, style, flags, total, offset);
		}

		/// <summary>
		/// Builds a round shape's outline as one path: an arc on the start ellipse, then either the
		/// apex point or the end ellipse traversed backwards. It fills the path with a gradient,
		/// then draws whichever end cap faces the viewer.
		/// </summary>
		private void DrawRoundShape(IGraphicsEx g, Point3D p0, Point3D p1, Brush brush, Pen pen, Brush innerBrush, bool cone, Face style, Flag3D flags, int total, int offset)
		{
			bool horz		= (flags & Flag3D.Horizontal) != 0;
			Point3D[] box	= BuildBox(ref p0, ref p1, total, offset, horz, cone);

			if (!this.attributes.Enabled)
			{
				this.DrawFlatShape(g, ref p0, ref p1, brush, pen, horz, cone, box);
				return;
			}

			// A cone segment is pointed only when it reaches the apex, that is when total - offset
			// equals the segment's length along its axis.
			bool pointed;
			if (!cone)
				pointed = false;
			else if (total == 0)
				pointed = true;
			else if (horz)
				pointed = total - offset == p1.x - p0.x;
			else
				pointed = total - offset == p1.y - p0.y;

			bool shaded = this.topBrush != null && (style & Face.NoShadows) == 0;

			GraphicsPath path = new GraphicsPath();
			Rectangle startRect;
			Rectangle endRect;
			Point[] startPts	= this.GetLeftSideFace(box, horz, out startRect);
			Point[] endPts		= this.GetRightSideFace(box, horz, out endRect);

			// The rotated view takes the arc's start angle from the view angles. The fixed oblique
			// view uses constant angles, 112.5 for horizontal and -22.5 for vertical shapes.
			float angle;
			if (this.attributes.Rotated)
			{
				if (horz)
					angle = (float)this.attributes.CombinedAngle;
				else
					angle = -this.attributes.AngleY;
			}
			else
			{
				if (horz)
					angle = 112.5f;
				else
					angle = -22.5f;
			}

			angle = (float)GeometryMath.ProjectEllipseAngle((double)angle, (double)(startRect.Width/2), (double)(startRect.Height/2), horz);
			float sweep = 180f;

			// For cones, the silhouette arc is widened so the side lines meet the ellipse at its
			// tangent points.
			if (cone)
				this.AdjustConeAngles(p0, p1, total, offset, startPts, horz, ref angle, ref sweep);

			Point gradStart;
			Point gradEnd;
			// startMatrix and endMatrix map each cap's rectangle onto its projected ellipse and
			// are reused below to draw the caps; this method disposes them.
			Matrix startMatrix	= AddEllipseArc(path, startRect, startPts, angle, sweep, out gradStart, out gradEnd);
			Matrix endMatrix	= null;

			if (pointed)
				path.AddLine(endPts[0], endPts[0]);
			else
			{
				Point end0;
				Point end1;
				endMatrix = AddEllipseArc(path, endRect, endPts, angle + sweep, -sweep, out end0, out end1);
			}

			path.CloseFigure();

			// Vertical shapes get a horizontal gradient across the bounds, and unrotated
			// horizontal ones a vertical gradient.
			if (!horz)
				gradEnd.Y = gradStart.Y;
			else if (!this.attributes.Rotated)
				gradEnd.X = gradStart.X;
			else
			{
				// Rotated horizontal shapes measure the screen angle of the x axis. The gradient
				// start is then placed perpendicular to that axis at the distance of the bounds
				// diagonal, so the shading runs across the shape.
				Point3D a0		= new Point3D(p0.x, p0.y, p0.z);
				Point3D a1		= new Point3D(p1.x, p0.y, p0.z);
				Point s0		= Project(ref a0);
				Point s1		= Project(ref a1);

				angle			= (float)Math.Atan2((double)(-(s1.Y - s0.Y)), (double)(s1.X - s0.X));
				double length	= Math.Sqrt((double)((gradEnd.Y - gradStart.Y)*(gradEnd.Y - gradStart.Y) + (gradEnd.X - gradStart.X)*(gradEnd.X - gradStart.X)));

				gradStart.X		= (int)(gradEnd.X + length*Math.Sin((double)(-angle)));
				gradStart.Y		= (int)(gradEnd.Y - length*Math.Cos((double)(-angle)));
			}

			// The body is filled only if any side-face bit is set; the caps are decided separately
			// below.
			if ((style & (Face.Front | Face.Back | Face.Right | Face.Left)) != 0)
			{
				Brush shade = this.CreateShadeBrush(gradStart, gradEnd, brush);
				g.FillPath(shade, path);

				if (pen != null)
					g.DrawPath(pen, path);

				// CreateShadeBrush can return the caller's brush itself, which must not be
				// disposed here.
				if ((object)shade != (object)brush)
					shade.Dispose();
			}

			path.Dispose();

			bool reversed;
			if (horz)
				reversed = p0.x > p1.x;
			else
				reversed = p0.y > p1.y;

			bool endVisible;
			Point3D normal;

			// A unit step along the shape's axis, reversed when the ends are swapped, decides
			// whether the end cap or the start cap faces the viewer.
			if (horz)
				endVisible = IsVisible(reversed ? -100 : 100, 0, 0, out normal);
			else
				endVisible = IsVisible(0, reversed ? -100 : 100, 0, out normal);

			Face endFace	= reversed ? Face.Bottom : Face.Top;
			Face startFace	= reversed ? Face.Top : Face.Bottom;

			// A zero z means the axis lies in the screen plane, so neither cap is drawn.
			if (normal.z != 0)
			{
				Brush capBrush;
				if (!shaded)
					capBrush = brush;
				else if (innerBrush != null)
					capBrush = innerBrush;
				else
					capBrush = this.topBrush;

				// A pointed cone has no end cap to draw, and DrawEllipseFace skips caps whose
				// matrix is null because the ellipse was too thin.
				if (endVisible)
				{
					if ((style & endFace) != 0 && !pointed)
						DrawEllipseFace(g, endMatrix, capBrush, pen, endRect);
				}
				else if ((style & startFace) != 0)
					DrawEllipseFace(g, startMatrix, capBrush, pen, startRect);
			}

			if (startMatrix != null)
				startMatrix.Dispose();

			if (endMatrix != null)
				endMatrix.Dispose();
		}

		/// <summary>
		/// Returns four corners of the shape's outline in 3D: two at the start of the axis and two
		/// at the end. For cones the cross-section is pulled in by dx/dz so each end has the width
		/// that belongs to its position along the cone.
		/// </summary>
		private static Point3D[] BuildBox(ref Point3D p0, ref Point3D p1, int total, int offset, bool horz, bool cone)
		{
			Point3D[] result;
			int dx0 = 0;
			int dx1 = 0;
			int dz0 = 0;
			int dz1 = 0;

			if (cone)
			{
				int halfW;
				if (horz)
					halfW = (p1.y - p0.y)/2;
				else
					halfW = (p1.x - p0.x)/2;

				int halfD = (p1.z - p0.z)/2;

				// With total zero, the p0 end of a vertical cone (the p1 end of a horizontal one)
				// shrinks to the centre, which forms the apex.
				if (total == 0)
				{
					dz0 = halfD;
					dx0 = halfW;
				}
				else
				{
					int length;
					if (horz)
						length = p1.x - p0.x;
					else
						length = p1.y - p0.y;

					// dz0/dx0 come from offset + length and dz1/dx1 from offset, each combined
					// with halfD/halfW and total through MulDiv, so the two ends of the segment
					// get different radii.
					dz0 = AdornmentPainter.MulDiv(offset + length, halfD, total);
					dz1 = AdornmentPainter.MulDiv(offset, halfD, total);
					dx0 = AdornmentPainter.MulDiv(offset + length, halfW, total);
					dx1 = AdornmentPainter.MulDiv(offset, halfW, total);
				}
			}

			if (horz)
			{
				result		= new Point3D[4];
				result[0]	= new Point3D(p0.x, p0.y + dx1, p0.z + dz1);
				result[1]	= new Point3D(p1.x, p0.y + dx0, p1.z - dz0);
				result[2]	= new Point3D(p1.x, p1.y - dx0, p0.z + dz0);
				result[3]	= new Point3D(p0.x, p1.y - dx1, p1.z - dz1);
			}
			else
			{
				result		= new Point3D[4];
				result[0]	= new Point3D(p0.x + dx0, p0.y, p0.z + dz0);
				result[1]	= new Point3D(p1.x - dx0, p0.y, p1.z - dz0);
				result[2]	= new Point3D(p1.x - dx1, p1.y, p0.z + dz1);
				result[3]	= new Point3D(p0.x + dx1, p1.y, p1.z - dz1);
			}

			return result;
		}

		/// <summary>
		/// Draws a round shape without 3D: a trapezoid for cones and a rectangle for cylinders,
		/// shaded across the short axis.
		/// </summary>
		private void DrawFlatShape(IGraphicsEx g, ref Point3D p0, ref Point3D p1, Brush brush, Pen pen, bool horz, bool cone, Point3D[] box)
		{
			Point from;
			Point to;

			// The gradient runs across the shape (down for horizontal, right for vertical) so the
			// highlight lies along the axis.
			if (horz)
			{
				from	= new Point(p0.x, p0.y);
				to		= new Point(p0.x, p1.y);
			}
			else
			{
				from	= new Point(p0.x, p0.y);
				to		= new Point(p1.x, p0.y);
			}

			Brush shade = this.CreateShadeBrush(from, to, brush);

			if (cone)
				Polygon3D(g, box, box.Length, shade, pen);
			else
			{
				Rectangle rect = new Rectangle(Math.Min(p0.x, p1.x), Math.Min(p0.y, p1.y), Math.Abs(p1.x - p0.x), Math.Abs(p1.y - p0.y));
				g.FillRectangle(shade, rect);

				if (pen != null)
					g.DrawRectangle(pen, rect);
			}

			if ((object)shade != (object)brush)
				shade.Dispose();
		}

		/// <summary>
		/// Returns three projected corners of the start cap's rectangle, upper-left, upper-right
		/// and lower-left, in the order Matrix(Rectangle, Point[]) expects, plus that rectangle in
		/// unprojected (z, y) or (x, z) coordinates.
		/// </summary>
		public Point[] GetLeftSideFace(Point3D[] box, bool horz, out Rectangle rect)
		{
			Point3D[] pts;

			if (horz)
			{
				pts		= new Point3D[3];
				pts[0]	= new Point3D(box[0].x, box[0].y, box[0].z);
				pts[1]	= new Point3D(box[0].x, box[0].y, box[3].z);
				pts[2]	= new Point3D(box[0].x, box[3].y, box[0].z);
				// For horizontal shapes, rectangle x is depth and y is height, so rectangle right
				// matches box[3].z and bottom matches box[3].y.
				rect	= new Rectangle(box[0].z, box[0].y, box[3].z - box[0].z, box[3].y - box[0].y);
			}
			else
			{
				pts		= new Point3D[3];
				pts[0]	= new Point3D(box[3].x, box[2].y, box[3].z);
				pts[1]	= new Point3D(box[2].x, box[2].y, box[3].z);
				pts[2]	= new Point3D(box[3].x, box[2].y, box[2].z);
				rect	= new Rectangle(box[3].x, box[2].z, box[2].x - box[3].x, box[3].z - box[2].z);
			}

			return this.ProjectPoints(pts, 3);
		}

		/// <summary>
		/// Same corner contract as the left face, for the end cap of the shape.
		/// </summary>
		public Point[] GetRightSideFace(Point3D[] box, bool horz, out Rectangle rect)
		{
			Point3D[] pts;

			if (horz)
			{
				pts		= new Point3D[3];
				pts[0]	= new Point3D(box[1].x, box[1].y, box[2].z);
				pts[1]	= new Point3D(box[1].x, box[1].y, box[1].z);
				pts[2]	= new Point3D(box[1].x, box[2].y, box[2].z);
				rect	= new Rectangle(box[2].z, box[1].y, box[1].z - box[2].z, box[2].y - box[1].y);
			}
			else
			{
				pts		= new Point3D[3];
				pts[0]	= new Point3D(box[0].x, box[0].y, box[1].z);
				pts[1]	= new Point3D(box[1].x, box[0].y, box[1].z);
				pts[2]	= new Point3D(box[0].x, box[0].y, box[0].z);
				rect	= new Rectangle(box[0].x, box[0].z, box[1].x - box[0].x + 1, Math.Abs(box[1].z - box[0].z) + 1);
			}

			return this.ProjectPoints(pts, 3);
		}

		/// <summary>
		/// Only used in the rotated view. It projects the cone's apex and compares its distance
		/// from the cap centre with the cap radius along the axis: an apex inside the ellipse gives
		/// a full 360 degree outline, otherwise the sweep is widened by twice the tangent angle.
		/// </summary>
		private void AdjustConeAngles(Point3D p0, Point3D p1, int total, int offset, Point[] points, bool horz, ref float startAngle, ref float sweepAngle)
		{
			if (!this.attributes.Rotated)
				return;

			// A flat cap (zero projected height) or a zero radius leaves the default half ellipse
			// unchanged.
			if (points[2].Y == points[0].Y)
				return;

			double radiusX = Math.Abs(points[1].X - points[2].X)/2;
			double radiusY = Math.Abs(points[0].Y - points[2].Y)/2;

			if (radiusX == 0 || radiusY == 0)
				return;

			double centerX = (points[0].X + points[1].X)/2;
			double centerY = (points[0].Y + points[2].Y)/2;
			double dx;
			double dy;
			bool inside;

			if (horz)
			{
				Point3D apex	= new Point3D(total != 0 ? p0.x + total - offset : p1.x, (p0.y + p1.y)/2, (p0.z + p1.z)/2);
				Point pt		= Project(ref apex);

				dy		= pt.X - centerX;
				dx		= centerY - pt.Y;
				// The test is equivalent to |dx| <= radiusX. A zero dx divides to infinity in
				// double arithmetic, which counts as inside.
				inside	= radiusX*radiusX/(dx*dx) >= 1;
			}
			else
			{
				Point3D apex	= new Point3D((p0.x + p1.x)/2, total != 0 ? p1.y - total + offset : p0.y, (p0.z + p1.z)/2);
				Point pt		= Project(ref apex);

				dx		= pt.X - centerY;
				dy		= centerY - pt.Y;
				inside	= radiusY*radiusY/(dy*dy) >= 1;
			}

			if (inside)
			{
				startAngle	= 0f;
				sweepAngle	= 360f;
				return;
			}

			double tx;
			double ty;

			// Finds the tangent point from the apex to the ellipse: tx is r²/d, scaled by the
			// radius ratio, and ty completes the ellipse equation.
			if (horz)
			{
				ty	= radiusY*Math.Sqrt((dx*dx - radiusX*radiusX)/(dx*dx));
				tx	= radiusX*radiusX/dx;
				tx	*= radiusX/radiusY;
			}
			else
			{
				ty	= radiusX*Math.Sqrt((dy*dy - radiusY*radiusY)/(dy*dy));
				tx	= radiusY*radiusY/dy;
				ty	*= radiusY/radiusX;
			}

			double tangent	= GeometryMath.ToDegrees(Math.Atan2(tx, ty));
			tangent			= GeometryMath.ProjectEllipseAngle(tangent, radiusX, radiusY, horz);

			// Past 90 degrees of x rotation the view is flipped, so the tangent offset changes
			// sign.
			if (this.attributes.AngleX > 90)
				tangent = -tangent;

			startAngle	= startAngle - (float)tangent;
			sweepAngle	= sweepAngle + (float)(tangent*2);
		}

		/// <summary>
		/// Appends a cap arc mapped onto the projected cap through a rectangle-to-parallelogram
		/// matrix, and reports the bounds of the whole path built so far, which the caller uses as
		/// gradient endpoints.
		/// </summary>
		private static Matrix AddEllipseArc(GraphicsPath path, Rectangle rect, Point[] points, float startAngle, float sweepAngle, out Point boundsMin, out Point boundsMax)
		{
			Matrix matrix = null;

			// Caps 2 pixels or thinner get a straight line between the first two corners instead,
			// with its direction taken from the sign of startAngle, and no matrix is returned.
			if (rect.Width > 2 && rect.Height > 2)
			{
				GraphicsPath arc = new GraphicsPath();
				arc.AddArc(rect, startAngle, sweepAngle);
				// The matrix is returned to the caller, which reuses it to draw the cap and must
				// dispose it.
				matrix = new Matrix(rect, points);
				arc.Transform(matrix);
				path.AddPath(arc, true);
				arc.Dispose();
			}
			else if (startAngle > 0f)
				path.AddLine(points[0].X, points[0].Y, points[1].X, points[1].Y);
			else
				path.AddLine(points[1].X, points[1].Y, points[0].X, points[0].Y);

			RectangleF bounds	= path.GetBounds();
			boundsMin			= new Point((int)bounds.X, (int)bounds.Y);
			boundsMax			= new Point((int)bounds.Right, (int)bounds.Bottom);
			return matrix;
		}

		/// <summary>
		/// Returns the caller's brush when shading is off or the gradient would be 2 pixels or
		/// shorter. Otherwise it returns a new gradient brush that the caller must dispose.
		/// </summary>
		private Brush CreateShadeBrush(Point from, Point to, Brush brush)
		{
			bool shaded = this.attributes.Shadow != Shadow.None;

			if (!shaded || GeometryMath.Distance(from, to) <= 2)
				return brush;

			Color color0;
			Color hiliteColor;
			Color color2;
			Color color3;

			AdornmentPainter.GetShades(this.color, out color0, out hiliteColor, out color2, out color3);

			if (this.blend == null)
			{
				this.blend				= new Blend(3);
				this.blend.Factors[0]	= 0f;
				this.blend.Factors[1]	= 1f;
				this.blend.Factors[2]	= 0f;
				this.blend.Positions[0]	= 0f;
				this.blend.Positions[1]	= 0.5f;
				this.blend.Positions[2]	= 1f;
			}

			// The blend factors 0, 1, 0 give hiliteColor at both ends and the base colour in the
			// middle.
			LinearGradientBrush lgb = new LinearGradientBrush(from, to, hiliteColor, this.color);
			lgb.Blend = this.blend;
			return lgb;
		}

		/// <summary>
		/// Draws the cap as an ordinary ellipse in rectangle space under the cap matrix, then
		/// restores the previous transform.
		/// </summary>
		private static void DrawEllipseFace(IGraphicsEx g, Matrix matrix, Brush brush, Pen pen, Rectangle rect)
		{
			if (matrix == null)
				return;

			Matrix oldMatrix = g.Transform;

			// If the device rejects the matrix, for example a singular one from a degenerate cap,
			// the cap is silently skipped.
			try
			{
				g.Transform = matrix;
			}
			catch
			{
				return;
			}

			if (brush != null)
				g.FillEllipse(brush, rect.X, rect.Y, rect.Width, rect.Height);

			if (pen != null)
				g.DrawEllipse(pen, rect.X, rect.Y, rect.Width, rect.Height);

			g.Transform = oldMatrix;
		}

		/// <summary>
		/// Builds an n-sided base ring and either an apex or a smaller top ring (from
		/// total/offset), then draws each visible side face lit by its position around the ring,
		/// then the visible cap. Flat mode draws only a projected outline.
		/// </summary>
		public void Pyramid(IGraphicsEx g, Point3D p0, Point3D p1, Brush brush, Pen pen, Brush innerBrush, Face style, Flag3D flags, int total, int offset, int sides)
		{
			BorderEffect borderStyle	= (BorderEffect)((int)style & 0xFFFF);
			Pen innerPen;

			// With InternalBorder the caller's pen outlines every face; otherwise faces are drawn
			// without inner borders.
			if ((flags & Flag3D.InternalBorder) != 0)
				innerPen = pen;
			else
				innerPen = null;

			Point3D[] bottomBuf	= new Point3D[PolyPoints];
			Point3D[] topBuf	= new Point3D[PolyPoints];
			Point3D[] face		= new Point3D[4];

			int cx		= (p0.x + p1.x)/2;
			int cy		= (p0.y + p1.y)/2;
			int cz		= (p0.z + p1.z)/2;
			bool horz	= (flags & Flag3D.Horizontal) != 0;
			bool oddWidth = ((p0.x + p1.x) & 1) != 0;

			// Horizontal pyramids are built upright: their corners are turned a quarter turn about
			// the centre, and the face corners and cap points pass through the same Swap before
			// drawing.
			if (horz)
			{
				Swap(ref p0, cx, cy);
				Swap(ref p1, cx, cy);

				if (p0.x > p1.x)
					AdornmentPainter.Swap(ref p0.x, ref p1.x);

				if (oddWidth)
					p1.y = p1.y - 1;
			}

			// inverted marks a pyramid whose apex points down after normalisation; the face loop
			// then reverses each edge's winding so visibility tests stay correct.
			bool inverted		= p0.y > p1.y;
			int height			= p1.y - p0.y;
			int width			= p1.x - p0.x;
			int depth			= p1.z - p0.z;
			int hw2				= width/2;
			int hd2				= depth/2;
			bool pointed		= true;
			Point3D[] bottomPts	= bottomBuf;
			Point3D[] topPts	= topBuf;
			int count			= sides;
			int n;
			double step;
			int i;

			// For a segment, the base ring's radius shrinks in proportion to offset and the top
			// ring's in proportion to offset + height; pointed stays true only when the segment
			// reaches the apex.
			if (total != 0)
			{
				int dx	= AdornmentPainter.MulDiv(offset, hw2, total);
				int dz	= AdornmentPainter.MulDiv(offset, hd2, total);
				n		= BuildPoly(count, cx, p1.y, cz, hw2 - dx, hd2 - dz, bottomPts, out step, -1);
				dx		= AdornmentPainter.MulDiv(offset + height, hw2, total);
				dz		= AdornmentPainter.MulDiv(offset + height, hd2, total);

				if (horz)
					pointed = total - offset == p1.x - p0.x;
				else
					pointed = total - offset == p1.y - p0.y;

				if (!pointed)
					BuildPoly(count, cx, p0.y, cz, hw2 - dx, hd2 - dz, topPts, out step, -1);
			}
			else
			{
				// With no total, a full pyramid is drawn with its apex at p0.y. The top ring copy
				// is then used only by the flat outline, and the base points at the largest x are
				// snapped to p1.x.
				n = BuildPoly(count, cx, p1.y, cz, hw2, hd2, bottomPts, out step, p1.x);

				for (i = 0; i < n; i ++)
					topPts[i] = bottomPts[i];

				for (i = 0; i < n; i ++)
					topPts[i].y = p0.y;
			}

			// Face drawing starts mid-ring and, in rotated views, advances by the y rotation
			// divided by the angular step (rounded to nearest) so lighting follows the rotation.
			int start = (n - 1)/2;

			if (this.attributes.Rotated)
			{
				start += (int)Math.Floor(GeometryMath.ToRadians(this.attributes.AngleY)/step + 0.5);
				start %= n;
			}

			bool shaded = this.attributes.Enabled && this.attributes.Shadow != default(Shadow) && (flags & Flag3D.NoShadow) == 0;
			Color faceColor = this.color;
			int red;
			int green;
			int blue;
			int alpha;
			int divisor;

			if (shaded)
			{
				red		= faceColor.R;
				green	= faceColor.G;
				blue	= faceColor.B;
				alpha	= faceColor.A;
				// The divisor sets how quickly faces darken away from the first one drawn; a
				// pointed pyramid or a segment darkens more slowly than a prism-like shape.
				divisor	= n*(pointed || total != 0 ? 3 : 2);
			}
			else
			{
				blue = green = red = 0;
				alpha	= 255;
				divisor	= 1;
			}

			int half		= n/2;
			int faceCount	= pointed ? 3 : 4;
			Point[] outline	= null;

			// The flat outline takes base ring points 1 and 3 at p1.y and either the apex or top
			// ring points 3 and 1 at p0.y.
			if (!this.attributes.Enabled)
			{
				outline			= new Point[faceCount];
				outline[0].X	= bottomPts[1].x;
				outline[0].Y	= p1.y;
				outline[1].X	= bottomPts[3].x;
				outline[1].Y	= p1.y;
				outline[2].Y	= p0.y;

				if (pointed)
					outline[2].X = (p0.x + p1.x)/2;
				else
				{
					outline[2].X = topPts[3].x;
					outline[3].X = topPts[1].x;
					outline[3].Y = p0.y;
				}

				if (horz)
				{
					for (i = 0; i < faceCount; i ++)
						Swap(ref outline[i], cx, cy);
				}
			}

			Point3D normal;

			if (p1.y != p0.y)
			{
				i = start;

				// Visits each of the n faces once, wrapping around the ring from start.
				for (int faceIndex = 0; faceIndex < n; faceIndex ++)
				{
					int next = (i + 1)%n;

					// When inverted, i and next are swapped, so i already holds the next index and
					// is not advanced at the bottom.
					if (inverted)
						AdornmentPainter.Swap(ref i, ref next);

					BuildSides(pointed, face, ref p0, ref p1, bottomPts, topPts, i, next);

					if (horz)
					{
						for (int j = 0; j < faceCount; j ++)
							Swap(ref face[j], cx, cy);
					}

					// Lighting example for n = 4 pointed: divisor 12 and half 2 give faces 0 to 3
					// a red of 240, 160, 80 and 160 from a base of 240.
					if (IsPlaneVisible(ref face, out normal))
					{
						if (shaded)
						{
							faceColor			= Lighting(faceIndex, alpha, red, green, blue, n, half, divisor);
							Brush faceBrush		= new SolidBrush(faceColor);
							Pen facePen			= new Pen(faceColor);

							this.DrawFace(g, face, faceCount, faceBrush, facePen, innerPen, 0);
							facePen.Dispose();
							faceBrush.Dispose();
						}
						else
						{
							Pen outlinePen;
							if (innerPen != null)
								outlinePen = innerPen;
							else
								outlinePen = new Pen(brush);

							Polygon3D(g, face, faceCount, brush, outlinePen);

							if (innerPen == null)
								outlinePen.Dispose();
						}
					}

					if (!inverted)
						i = next;
				}
			}

			// Flat mode without InternalBorder draws the outline directly; a Raised border gets an
			// effect pen coloured like the face a quarter of the way around.
			if (!this.attributes.Enabled && (flags & Flag3D.InternalBorder) == 0 &&
				(borderStyle != default(BorderEffect) || pen.Color != Color.Transparent))
			{
				Pen edgePen;

				if (borderStyle == BorderEffect.Raised)
				{
					faceColor	= Lighting(n/4, alpha, red, green, blue, n, half, divisor);
					edgePen		= AdornmentPainter.CreateEffectPen(pen, faceColor, borderStyle);
				}
				else
					edgePen = pen;

				g.DrawLine(pen, outline[0].X, outline[0].Y, outline[faceCount - 1].X, outline[faceCount - 1].Y);

				if ((style & Face.Top) != 0 && !pointed)
					g.DrawLine(pen, outline[2].X, outline[2].Y, outline[3].X, outline[3].Y);

				g.DrawLine(edgePen, outline[1].X, outline[1].Y, outline[2].X, outline[2].Y);

				if ((style & Face.Bottom) != 0)
					g.DrawLine(edgePen, outline[0].X, outline[0].Y, outline[1].X, outline[1].Y);

				if (borderStyle == BorderEffect.Raised)
					edgePen.Dispose();
			}

			// The caps below exist only in 3D mode.
			if (!this.attributes.Enabled)
				return;

			Brush capBrush;
			if (!shaded)
				capBrush = brush;
			else if (innerBrush != null)
				capBrush = innerBrush;
			else
				capBrush = this.topBrush;

			Face nearFace	= inverted ? Face.Bottom : Face.Top;
			Face farFace	= inverted ? Face.Top : Face.Bottom;
			bool topFacing;

			// The direction along the pyramid's axis decides which cap faces the viewer. For
			// horizontal shapes only that cap's ring is turned back, since it is the only one
			// drawn.
			if (horz)
			{
				topFacing = IsVisible(inverted ? -100 : 100, 0, 0, out normal);

				Point3D[] cap = topFacing ? topPts : bottomPts;

				for (i = 0; i < n; i ++)
					Swap(ref cap[i], cx, cy);
			}
			else
				topFacing = IsVisible(0, inverted ? -100 : 100, 0, out normal);

			if (topFacing)
			{
				if ((style & nearFace) != 0 && !pointed)
					Polygon3D(g, topPts, n, capBrush, innerPen);
			}
			else if ((style & farFace) != 0)
				Polygon3D(g, bottomPts, n, capBrush, innerPen);
		}

		/// <summary>
		/// Fills points with count ring vertices at height y around (cx, cz) and returns the count
		/// clamped to 2..PolyPoints. step receives the angle between vertices, and maxX other than
		/// -1 snaps the rightmost vertices to that x.
		/// </summary>
		private static int BuildPoly(int count, int cx, int y, int cz, int radiusX, int radiusZ, Point3D[] points, out double step, int maxX)
		{
			count = Math.Max(Math.Abs(count), 2);
			count = Math.Min(count, PolyPoints);

			double angle	= 2*Math.PI/count;
			double sin		= Math.Sin(angle);
			double cos		= Math.Cos(angle);
			double c		= 1;
			double s		= 0;
			int i;

			// Starts at angle 0, point (cx, cz + radiusZ), and rotates (c, s) by -angle each step.
			// For 4 points and radius 10: (cx, cz+10), (cx-10, cz), (cx, cz-10), (cx+10, cz).
			for (i = 0; i < count; i ++)
			{
				points[i].y	= y;
				points[i].x	= cx + (int)Math.Floor(radiusX*s + 0.5);
				points[i].z	= cz + (int)Math.Floor(radiusZ*c + 0.5);

				double tmp	= c*cos + s*sin;
				s			= s*cos - c*sin;
				c			= tmp;
			}

			step = angle;

			// -1 means no snapping; the segment path passes -1 so its rings keep their rounded
			// positions.
			if (maxX == -1)
				return count;

			int max		= int.MinValue;
			int index	= -1;

			for (i = 0; i < count; i ++)
			{
				if (points[i].x > max)
				{
					index	= i;
					max		= points[i].x;
				}
			}

			if (index == -1)
				return count;

			for (i = 0; i < count; i ++)
			{
				if (points[i].x == max)
					points[i].x = maxX;
			}

			return count;
		}

		/// <summary>
		/// Builds one side face into p: a triangle from the apex at the top-centre to base ring
		/// vertices min and max, or a quad between the top ring bufY and the base ring pts. The
		/// min/max order sets the winding IsPlaneVisible relies on.
		/// </summary>
		private static void BuildSides(bool left, Point3D[] p, ref Point3D p0, ref Point3D p1, Point3D[] pts, Point3D[] bufY, int max, int min)
		{
			if (left)
			{
				p[0].y		= p0.y;
				p[0].x		= (p0.x + p1.x)/2;
				p[0].z		= (p0.z + p1.z)/2;
				p[1].y		= p[2].y	= p1.y;
				p[1].x		= pts[min].x;
				p[1].z		= pts[min].z;
				p[2].x		= pts[max].x;
				p[2].z		= pts[max].z;
			}
			else
			{
				p[0].y		= p0.y;
				p[1].y		= p1.y;
				p[2].y		= p1.y;
				p[3].y		= p0.y;
				p[0].x		= bufY[min].x;
				p[1].x		= pts[min].x;
				p[2].x		= pts[max].x;
				p[3].x		= bufY[max].x;
				p[0].z		= bufY[min].z;
				p[1].z		= pts[min].z;
				p[2].z		= pts[max].z;
				p[3].z		= bufY[max].z;
			}
		}

		/// <summary>
		/// Darkens a face by its ring distance from index 0, counted the short way around, by
		/// distance*4/divisor of each channel; alpha is kept.
		/// </summary>
		private static Color Lighting(int index, int alpha, int r, int g, int b, int count, int half, int divisor)
		{
			int distance;

			if (index < half)
				distance = index;
			else
				distance = count - index;

			return GalleryUtils.ColorFromArgb(
				alpha, 
				r - distance*r*4/divisor,
				g - distance*g*4/divisor, 
				b - distance*b*4/divisor);
		}

		/// <summary>
		/// A sphere is a circle of radius size around the projected centre, shaded whenever
		/// SelectColor produced a top brush.
		/// </summary>
		public void Sphere(IGraphicsEx g, Point3D p0, int size, Brush brush, Pen pen)
		{
			if (size == 0)
				return;

			Point	point	= Project(ref p0);

			bool	shaded	= this.topBrush != null;

			DrawSphereShape(g, point.X - size, point.Y - size, size*2, size*2, brush, pen, shaded, this.color);
		}

		/// <summary>
		/// The smooth variant fills with a radial gradient centred a third of the way down, which
		/// places the highlight above the middle.
		/// </summary>
		public static void DrawSphereShape(IGraphicsEx g, int x, int y, int width, int height, Brush brush, Pen pen, bool smooth, Color color)
		{
			if (!smooth)
			{
				g.FillEllipse(brush, x, y, width, height);
				g.DrawEllipse(pen, x, y, width, height);
			}
			else
			{
				GraphicsPath gp	= new GraphicsPath();

				gp.AddEllipse(x, y, width, height);

				PathGradientBrush pgb	= new PathGradientBrush(gp);
				gp.Dispose();

				Color ctrColor;
				Color farColor;
				Color centerColor;
				Color outerColor;
				
				AdornmentPainter.GetShades(color, out ctrColor, out farColor, out centerColor, out outerColor);

				pgb.CenterColor		= outerColor;
				pgb.CenterPoint		= new Point(x + width/2, y + height/3);
				pgb.SurroundColors	= new Color[]{farColor};

				g.FillEllipse(pgb, x, y, width, height);
				g.DrawEllipse(pen, x, y, width, height);

				pgb.Dispose();
			}
		}

		/// <summary>
		/// Fills and outlines the slice top on ctr: a ring segment between ctr and the hole ellipse
		/// top with PieHole, otherwise a pie wedge. Returns the path for the caller to inspect and
		/// dispose.
		/// </summary>
		private static GraphicsPath Arc3D(IGraphicsEx g, ref Rectangle ctr, double startAngle, double sweepAngle, Pen pen, Brush brush, Flag3D flags, ref Rectangle top)
		{
			GraphicsPath gp = new GraphicsPath();

			if ((flags & Flag3D.PieHole) != 0)
			{
				gp.AddArc(ctr, (float)startAngle, (float)sweepAngle);
				gp.AddArc(top, (float)(startAngle + sweepAngle), (float)(-sweepAngle));
				gp.CloseFigure();
				g.FillPath(brush, gp);

				// Without InternalBorder only the curved edges are stroked. GDI+ reports some
				// degenerate arcs as OutOfMemoryException, which is swallowed so the fill still
				// shows.
				try
				{
					if ((flags & Flag3D.InternalBorder) != 0)
						g.DrawPath(pen, gp);
					else
					{
						g.DrawArc(pen, ctr.Left, ctr.Top, ctr.Width, ctr.Height, startAngle, sweepAngle);
						g.DrawArc(pen, top.Left, top.Top, top.Width, top.Height, startAngle + sweepAngle, -sweepAngle);
					}
				}
				catch (OutOfMemoryException)
				{
				}
			}
			else
			{
				gp.AddPie(ctr, (float)startAngle, (float)sweepAngle);
				g.FillPath(brush, gp);

				try
				{
					if ((flags & Flag3D.InternalBorder) != 0)
						g.DrawPath(pen, gp);
					else
						g.DrawArc(pen, ctr.Left, ctr.Top, ctr.Width, ctr.Height, startAngle, sweepAngle);
				}
				catch (OutOfMemoryException)
				{
				}
			}

			return gp;
		}

		/// <summary>
		/// Draws one 3D pie slice: in 3D mode the visible hole and outer walls extruded by depth,
		/// then the top via Arc3D, and with oddLeft the two radial side walls.
		/// </summary>
		public void PieSlice(IGraphicsEx g, ref Rectangle ctr, double startAngle, double sweepAngle, Brush brush, Pen pen, Flag3D flags,
			int depth, ref Rectangle top, bool oddLeft, bool oddTop)
		{
			GraphicsPath	gp;

			Color color;
			Color centerColor;
			Color hiliteColor;
			Color shadowColor;

			AdornmentPainter.GetShades(this.color, out color, out hiliteColor, out centerColor, out shadowColor);

			// Sets the caller's pen to Inset alignment; the change persists after the call.
			pen.Alignment = PenAlignment.Inset;

			if (!this.attributes.Enabled)
			{
				// Flat slices without oddTop get a plain top; with oddTop the top is filled with a
				// radial gradient.
				if (!oddTop)
				{
					gp = Arc3D(g, ref ctr, startAngle, sweepAngle, pen, brush, flags, ref top);
					gp.Dispose();
					return;
				}

				gp = new GraphicsPath();
				gp.AddEllipse(ctr);
				PathGradientBrush pgb = new PathGradientBrush(gp);
				gp.Dispose();

				Blend pieBlend;

				if ((flags & Flag3D.PieHole) == 0)
				{
					pieBlend				= new Blend(3);
					pieBlend.Factors[0]		= 1f;
					pieBlend.Factors[1]		= 0f;
					pieBlend.Factors[2]		= 0f;
					pieBlend.Positions[0]	= 0f;
					pieBlend.Positions[1]	= 0.2f;
					pieBlend.Positions[2]	= 1f;
				}
				else
				{
					pieBlend				= new Blend(5);
					// The blend stops scale with the ring thickness. Example: ctr width 200 and
					// hole 100 give ratio 0.5 and positions 0, 0.2, about 0.30, 0.5 and 1.
					float ratio				= ((float)ctr.Width - (float)top.Width)/ctr.Width;
					pieBlend.Factors[0]		= 1f;
					pieBlend.Factors[1]		= 0f;
					pieBlend.Factors[2]		= 0f;
					pieBlend.Factors[3]		= 1f;
					pieBlend.Factors[4]		= 1f;
					pieBlend.Positions[0]	= 0f;
					pieBlend.Positions[1]	= ratio/2.5f;
					pieBlend.Positions[2]	= ratio/1.66f;
					pieBlend.Positions[3]	= ratio;
					pieBlend.Positions[4]	= 1f;
				}

				pgb.Blend			= pieBlend;
				pgb.CenterColor		= hiliteColor;
				pgb.SurroundColors	= new Color[]{this.color};

				gp = Arc3D(g, ref ctr, startAngle, sweepAngle, pen, pgb, flags, ref top);
				pgb.Dispose();
				gp.Dispose();
				return;
			}

			double a	= startAngle;
			double a2	= startAngle + sweepAngle;

			GeometryMath.NormalizeAngle(ref a);
			GeometryMath.NormalizeAngle(ref a2);

			LinearGradientBrush lgb = null;
			Brush sideFill;
			Blend blend;

			// Walls get the side brush under the default shadow, otherwise a horizontal gradient
			// whose blend is set per wall below.
			if (this.attributes.Shadow == default(Shadow))
				sideFill = this.sideBrush;
			else
			{
				lgb			= new LinearGradientBrush(ctr, hiliteColor, this.color, LinearGradientMode.Horizontal);
				sideFill	= lgb;
			}

			// GDI+ angles run clockwise from the positive x axis, so angles above 180 are the back
			// half of the ellipse, where the inner hole wall is visible.
			if ((flags & Flag3D.PieHole) != 0 && (a > 180 || a2 > 180 || Math.Abs(sweepAngle) > 180))
			{
				if (lgb != null)
				{
					blend				= new Blend(3);
					blend.Factors[0]	= 1f;
					blend.Factors[1]	= 0f;
					blend.Factors[2]	= 1f;
					blend.Positions[0]	= 0f;
					blend.Positions[1]	= 0.5f;
					blend.Positions[2]	= 1f;
					lgb.Blend			= blend;
				}

				// The hole wall spans the hole ellipse and the same ellipse moved down by depth;
				// both arcs are widened by one pixel on each side so the wall covers the seam.
				Rectangle holeBottom = new Rectangle(new Point(top.Left, top.Top + depth), top.Size);

				gp = new GraphicsPath();
				gp.AddArc(top.Left - 1, top.Top - 1, top.Width + 2, top.Height + 2, (float)startAngle, (float)sweepAngle);
				gp.AddArc(holeBottom.Left - 1, holeBottom.Top - 1, holeBottom.Width + 2, holeBottom.Height + 2, (float)(startAngle + sweepAngle), (float)(-sweepAngle));
				gp.CloseFigure();

				if ((flags & Flag3D.InternalBorder) != 0)
					g.DrawPath(pen, gp);
				else
				{
					g.DrawArc(pen, ctr.Left, ctr.Top, ctr.Width, ctr.Height, startAngle, sweepAngle);
					g.DrawArc(pen, top.Left, top.Top, top.Width, top.Height, startAngle + sweepAngle, -sweepAngle);
				}

				g.FillPath(sideFill, gp);
				gp.Dispose();
			}

			// The outer wall is visible only on the front half (0 to 180). Arc ends beyond 180 are
			// clamped to 0 or 180: for a = 90 and a2 = 270 with a positive sweep, the wall covers
			// 90 to 180.
			if (a < 180 || a2 < 180 || Math.Abs(sweepAngle) > 180)
			{
				if (lgb != null)
				{
					blend				= new Blend(3);
					blend.Factors[0]	= 0f;
					blend.Factors[1]	= 1f;
					blend.Factors[2]	= 0f;
					blend.Positions[0]	= 0f;
					blend.Positions[1]	= 0.5f;
					blend.Positions[2]	= 1f;
					lgb.Blend			= blend;
				}

				Rectangle	beyond	= new Rectangle(new Point(ctr.Left, ctr.Top + depth), ctr.Size);
				int passes			= 1;
				bool split			= false;

				// A slice wider than 180 degrees with both ends on the front half wraps around the
				// back, so its front wall is drawn in two parts, one ending at 0 and one starting
				// at 180.
				if (Math.Abs(sweepAngle) > 180 && a < 180 && a2 < 180)
				{
					passes	= 2;
					split	= true;
				}

				while (passes-- != 0)
				{
					float sa	= (float)a;
					float sa2	= (float)a2;

					if (split)
					{
						if (passes == 1 && sweepAngle > 0)
							sa2 = 0f;
						else if (passes != 0)
							sa = 180f;
						else if (sweepAngle < 0)
							sa2 = 0f;
						else
							sa = 180f;
					}

					if (sa > 180f)
						sa = sweepAngle < 0 ? 180f : 0f;

					if (sa2 > 180f)
						sa2 = sweepAngle < 0 ? 0f : 180f;

					gp = new GraphicsPath();
					gp.AddArc(ctr.Left, ctr.Top, ctr.Width, ctr.Height, sa, sa2 - sa);
					gp.AddArc(beyond.Left, beyond.Top, beyond.Width, beyond.Height, sa2, sa - sa2);
					gp.CloseFigure();
					gp.FillMode = System.Drawing.Drawing2D.FillMode.Winding;
					g.FillPath(sideFill, gp);

					if ((flags & Flag3D.InternalBorder) == 0)
					{
						g.DrawArc(pen, ctr.Left, ctr.Top, ctr.Width, ctr.Height, (double)sa, (double)(sa2 - sa));
						g.DrawArc(pen, beyond.Left, beyond.Top, ctr.Width, ctr.Height, (double)sa2, (double)(sa - sa2));

						// Where a wall reaches the ellipse's leftmost or rightmost point, a
						// vertical line closes its silhouette.
						int middle = (ctr.Y + ctr.Bottom)/2;

						if (sa2 == 0f || sa == 0f)
							g.DrawLine(pen, ctr.Right, middle, ctr.Right, middle + depth + 1);

						if (sa2 == 180f || sa == 180f)
							g.DrawLine(pen, ctr.X, middle, ctr.X, middle + depth + 1);
					}
					else
						g.DrawPath(pen, gp);

					gp.Dispose();
				}
			}

			if (lgb != null)
				lgb.Dispose();

			// The top is drawn last, over the walls.
			gp = Arc3D(g, ref ctr, startAngle, sweepAngle, pen, brush, flags, ref top);

			// Collects the top path's corner points (start, line ends, closing point) to find the
			// slice's two radial edges, and extrudes each edge down by depth when it spans more
			// than one pixel in the direction of the sweep.
			if (oddLeft)
			{
				int count				= 0;
				Point[] corners			= new Point[4];
				PointF[] pathPoints		= gp.PathPoints;

				for (int i = 0; i < pathPoints.Length; i ++)
				{
					PointF pt = pathPoints[i];

					if (gp.PathTypes[i] == 0)
					{
						corners[count].X	= (int)pt.X;
						corners[count++].Y	= (int)pt.Y;
					}
					else if (gp.PathTypes[i] == 1)
					{
						corners[count].X	= (int)gp.PathPoints[i - 1].X;
						corners[count++].Y	= (int)gp.PathPoints[i - 1].Y;
						corners[count].X	= (int)pt.X;
						corners[count++].Y	= (int)pt.Y;
					}
					else if ((gp.PathTypes[i] & 128) != 0)
					{
						corners[count].X	= (int)pt.X;
						corners[count++].Y	= (int)pt.Y;
					}
				}

				Point[] side = new Point[4];

				if ((sweepAngle > 0 && corners[0].X + 1 < corners[3].X) || (sweepAngle < 0 && corners[0].X > corners[3].X + 1))
				{
					side[0]		= corners[0];
					side[1]		= corners[3];
					side[2]		= corners[3];
					side[2].Y	+= depth;
					side[3]		= corners[0];
					side[3].Y	+= depth;

					g.FillPolygon(this.sideBrush, side);
					g.DrawPolygon(pen, side);
				}

				if ((sweepAngle > 0 && corners[2].X + 1 < corners[1].X) || (sweepAngle < 0 && corners[2].X > corners[1].X + 1))
				{
					side[0]		= corners[1];
					side[1]		= corners[2];
					side[2]		= corners[2];
					side[2].Y	+= depth;
					side[3]		= corners[1];
					side[3].Y	+= depth;

					g.FillPolygon(this.sideBrush, side);
					g.DrawPolygon(pen, side);
				}
			}

			gp.Dispose();
		}
	}
}
