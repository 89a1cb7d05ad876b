/*
 * Draws a series as a smooth curve or a filled curve area, in two passes over the same points. On
 * the first pass Paint stores each point's pixel position in m_points and splits the run into
 * segments at hidden points or where the brush or pen changes. At the last point it pads both ends
 * with neighbouring data, computes the spline when GDI+ curves are not used, and rewinds the point
 * counter. On the second pass Paint draws each stored segment when it reaches the point after that
 * segment's first point, then draws the marker. Drawing uses GDI+ curves in native 2D mode,
 * otherwise a cubic spline drawn pixel by pixel in 2D or as trapezoids in 3D.
 */
namespace DravoTec.NetIEClient.Galleries
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Collections;
	using System.ComponentModel;
	using DravoTec.NetIEClient.Internal;
	using System.ComponentModel.Design.Serialization;

	[DesignerSerializer("DravoTec.Designer.GalleryObjSerializer,DravoTec.Designer, Version=7.0.3306.26549", typeof(CodeDomSerializer))]
	public sealed class Curve : IGalleryType, IPersistable, IRequiresAmbient
	{
		/// <summary>
		/// Used only to request a repaint when Native or Tension changes; stays null until
		/// SetAmbient is called.
		/// </summary>
		private IAmbient m_ambient;

		// Marker position of the previous point (second pass).
		private int m_prevX;
		/// <summary>
		/// Needed because Line.PaintPointMarker connects the previous marker position to the
		/// current one.
		/// </summary>
		private int m_prevY;

		// Index of the next free item in m_points.
		private int m_nCoords;

		// Have all the coordinates been collected?
		private bool m_bDone;

		// Cached coordinates of the curve.
		private Point[] m_points;

		// Parameters for the computation of the spline.
		private double[] m_diag, m_dif, m_sol;

		// Segments: flag, first point, first index, end index.
		private ArrayList m_data;
		/// <summary>
		/// Flat copy of m_data built once all points are collected; each group of four ints is
		/// flag, first data point, first m_points index, end m_points index.
		/// </summary>
		private int[] m_intervals;
		/// <summary>
		/// Index in m_points where the open segment begins.
		/// </summary>
		private int m_segmentStart;
		/// <summary>
		/// Data point index where the open segment begins, stored as the second entry of its group.
		/// </summary>
		private int m_segmentPoint;
		/// <summary>
		/// Offset into m_intervals of the next group to draw during the second pass; always a
		/// multiple of four.
		/// </summary>
		private int m_segmentIndex;

		/// <summary>
		/// True only in 2D when the graphics caps include LabMode and Native is set; it selects
		/// GDI+ curve drawing over the computed spline.
		/// </summary>
		private bool m_bUseCurve;
		/// <summary>
		/// Selects a GraphicsPath instead of DrawCurve for plain curves; only read when m_bUseCurve
		/// is true.
		/// </summary>
		private bool m_bUsePath;

		// Number of extra points kept before and after the curve.
		private int m_marginCurve;

		/// <summary>
		/// Index in m_points of the last stored coordinate; FinishPoints pads after it.
		/// </summary>
		private int m_lastIndex;
		/// <summary>
		/// Passed only to the GDI+ curve calls; the computed spline ignores it.
		/// </summary>
		private float m_tension;
		/// <summary>
		/// False forces the computed spline even when the device supports native curves.
		/// </summary>
		private bool m_bNative;
		private string m_designString;

		public Curve()
		{
			// Two padding slots at each end give the spline neighbours to shape the first and last
			// intervals. The first real coordinate therefore sits at index 2.
			m_marginCurve = 2;
			m_bNative = true;
			m_tension = 0.5f;
		}

		/// <summary>
		/// Persists Native and Tension under defaults that match the constructor, so unchanged
		/// values keep their defaults.
		/// </summary>
		void IPersistable.Serialize(bool bWrite, IPersistBase storage)
		{
			storage.Serialize("Native", ref m_bNative, true);
			storage.Serialize("Tension", ref m_tension, 0.5f);
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			m_ambient = ambient;
		}

		void IGalleryType.Reset()
		{
			ResetSegments();
		}

		internal void ResetSegments()
		{
			// Restarting at the margin leaves slots 0 and 1 free for the padding that FinishPoints
			// writes before the first point.
			m_nCoords = m_marginCurve;
			m_bDone = false;
			m_segmentStart = m_marginCurve;

			m_data.Clear();
			m_intervals = null;
			m_segmentIndex = 0;
		}

		int IGalleryType.GetNumSeries(int count)
		{
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int nSerie)
		{
			// Series index 6 gets pen, marker and connected-line properties; every other index is
			// reported as a clustered series without a marker.
			if (nSerie == 6)
			{
				return GalleryProp.NeedPen | GalleryProp.Connected | GalleryProp.Marker | GalleryProp.XY | GalleryProp.Centered | GalleryProp.Axis | GalleryProp.NoClip;
			}
			else
			{
				return GalleryProp.Connected | GalleryProp.MustCluster | GalleryProp.XY | GalleryProp.Centered | GalleryProp.Axis | GalleryProp.NoClip;
			}
		}

		object IGalleryType.GetAttr(int nSerie, GalleryAttribute attr, object param, PaintMarkBase paint)
		{
			switch (attr)
			{
				case GalleryAttribute.Highlight:
				{
					return Chart.GetPointAttributes(Gallery.Lines, param);
				}
				case GalleryAttribute.NumSeriesPaint:
				{
					return null;
				}
				case GalleryAttribute.DesignString:
				{
					// A param that is not a string clears the design string, and ToString then
					// falls back to "Curve".
					m_designString = param as string;
					return null;
				}
			}
			return null;
		}

		void IGalleryType.Paint(int nSerie, PaintMarkBase paint, out int xOffset, out int yOffset)
		{
			xOffset = 0;
			yOffset = 1;

			if (paint.m_bFirst)
			{
				// EnsureBuffers must run first because ResetSegments clears m_data, which
				// EnsureBuffers creates.
				EnsureBuffers(paint);
				ResetSegments();
				m_segmentPoint = paint.m_firstPoint;
			}

			int x = paint.m_p3DMarker.x;
			int y = paint.m_p3DMarker.y;

			if (m_bDone)
			{
				// Second pass: draw the segment that ends before this point, then the marker.
				if (m_segmentIndex < m_intervals.Length && m_intervals[m_segmentIndex + 1] == paint.m_currentPoint - paint.m_pointSign)
				{
					PaintSegments(paint, m_segmentIndex, m_segmentIndex + 4);
					m_segmentIndex += 4;
				}

				bool curve = !paint.IsFlag(AttributesFlags.Show3D) && paint.m_attributesThis.gallery == Gallery.Curve;
				Line.PaintPointMarker(paint, m_prevX, m_prevY, x, y, curve);

				// Keeps the coordinate counter moving for each point that carries a value, as the
				// first pass does.
				if (paint.m_dValue != double.MaxValue)
				{
					++m_nCoords;
				}

				// Clearing after the last point makes the next paint begin a fresh collection
				// pass.
				if (paint.m_currentPoint == paint.m_lastPoint)
				{
					ResetSegments();
				}

				m_prevX = x;
				m_prevY = y;
				return;
			}

			// First pass: collect the coordinates of the points.
			if (paint.m_dValue == double.MaxValue)
			{
				return;
			}

			bool valid = true;
			if (paint.m_hiddenCount != 0)
			{
				bool newSegment = true;
				// A hidden point closes the open segment as a final one and is not stored itself.
				if (paint.m_hidden)
				{
					newSegment = AddSegment(paint, true);
					valid = false;
				}

				if (newSegment)
				{
					m_segmentPoint = paint.m_currentPoint;
					m_segmentStart = m_nCoords;
				}
			}

			// A new brush or pen starts a new segment.
			if ((paint.m_flags & (PaintMarkFlags.NewBrush | PaintMarkFlags.NewPen)) != 0 && m_nCoords != m_marginCurve && valid)
			{
				if (AddSegment(paint, false))
				{
					m_segmentPoint = paint.m_currentPoint - paint.m_pointSign;
					m_segmentStart = m_nCoords - 1;
				}
			}

			if (valid)
			{
				m_points[m_nCoords].X = x;
				// X is the marker position while Y comes from m_xyValue, so markers and curve may
				// take their vertical positions from different values.
				m_points[m_nCoords].Y = paint.m_xyValue;
				m_lastIndex = m_nCoords;
				++m_nCoords;
			}

			++paint.m_nValues;

			if (paint.m_currentPoint == paint.m_lastPoint)
			{
				AddSegment(paint, true);
				m_bDone = true;
				m_nCoords = m_marginCurve;
				// Setting the counter one step before the first point lets the following iteration
				// start again at the first point, with m_bDone now selecting the drawing pass.
				paint.m_currentPoint = paint.m_firstPoint - paint.m_pointSign;
				paint.m_bHitMarker = false;
				m_segmentPoint = paint.m_firstPoint;
				FinishPoints(paint);
			}

			// Resets on every first-pass call so the second pass starts from the first group of
			// m_intervals.
			m_segmentIndex = 0;
		}

		private void EnsureBuffers(PaintMarkBase paint)
		{
			int size = paint.m_scaleInfo.m_nNumMark;

			if (paint.IsFlag(AttributesFlags.Show3D))
			{
				m_bUseCurve = false;
			}
			else
			{
				GraphicsExCaps caps = paint.m_gx.Caps;
				// In 3D the curve is always computed, since the trapezoid drawing needs the spline
				// values.
				m_bUseCurve = (caps & GraphicsExCaps.LabMode) != 0;
				m_bUsePath = (caps & GraphicsExCaps.Transparency) != 0;
			}

			if (!m_bNative)
			{
				m_bUseCurve = false;
			}

			if (m_data == null)
			{
				m_data = new ArrayList();
			}

			// Adds two padding slots at each end. Example: 10 marks give an array of 14, with real
			// points from index 2.
			size += m_marginCurve * 2;
			// Arrays are kept when the size is unchanged, so repeated paints of the same data
			// allocate nothing.
			if (m_points != null && m_points.Length == size)
			{
				return;
			}

			m_points = new Point[size];
			m_diag = new double[size];
			m_dif = new double[size];
			m_sol = new double[size];
		}

		// Draw 'count' intervals starting at index 'start' and detect the point under the mouse.
		// Returns false when the point has been found.
		private bool PaintSegment(PaintMarkBase paint, int start, int count, int point)
		{
			int length = m_points.Length;
			if (start >= length)
			{
				return true;
			}

			// Caps the interval count so that start + segments stays inside m_points. Example:
			// length 14, start 11, count 5 gives 2.
			int segments = Math.Min(length - start - 1, count);

			// When hit testing cannot rely on one native curve, each interval is tested alone. On
			// a hit the data point after that interval is recorded, overriding what the inner call
			// stored.
			if (paint.m_bDetecting && ((paint.m_flags & PaintMarkFlags.UseXData) != 0 || !m_bUseCurve) && segments > 1)
			{
				// Detect each interval separately.
				for (int i = 0; i < segments; ++i)
				{
					int next = point + paint.m_pointSign;
					if (!PaintSegment(paint, start, 1, point))
					{
						paint.m_currentPoint = next;
						return false;
					}
					++start;
					point = next;
				}
				return true;
			}

			if (m_bUseCurve)
			{
				// A GDI+ failure on these calls skips this segment rather than aborting the whole
				// paint.
				try
				{
					if (paint.m_attributesThis.gallery == Gallery.CurveArea)
					{
						Point[] points = new Point[4];
						GraphicsPath path = new GraphicsPath();

						if (segments > 1 || segments < m_points.Length)
						{
							path.AddCurve(m_points, start, segments, m_tension);
						}
						else
						{
							path.AddLine(m_points[start], m_points[start + segments]);
						}

						// These four points run from the curve's end down to the baseline
						// m_xyZero, back along it and up to the start, closing the path so it can
						// be filled.
						points[0] = m_points[start + segments];
						points[1] = new Point(m_points[start + segments].X, paint.m_xyZero);
						points[2] = new Point(m_points[start].X, paint.m_xyZero);
						points[3] = m_points[start];
						path.AddLines(points);

						paint.m_gx.FillPath(paint.m_brushFill, path);
						paint.m_gx.DrawPath(paint.m_penBorder, path);
						path.Dispose();

						if (paint.IsFlag(AttributesFlags.InternalBorder))
						{
							for (int i = start; i < start + segments; ++i)
							{
								paint.m_gx.DrawLine(paint.m_penBorder, m_points[i].X, m_points[i].Y, m_points[i].X, paint.m_xyZero);
							}
						}
					}
					else if (m_bUsePath)
					{
						GraphicsPath path = new GraphicsPath();
						path.AddCurve(m_points, start, segments, m_tension);
						paint.m_gx.DrawPath(paint.m_penBorder, path);
						path.Dispose();
					}
					else
					{
						paint.m_gx.DrawCurve(paint.m_penBorder, m_points, start, segments, m_tension);
					}
				}
				catch (OutOfMemoryException)
				{
				}
			}
			else
			{
				for (int i = 0; i < segments; ++i)
				{
					// Each call gets the interval's two stored endpoints; index start is the
					// interval's position, which SplineInter needs to find its second derivatives.
					DrawInterval(paint, start, i, segments, m_points[start].X, m_points[start].Y, m_points[start + 1].X, m_points[start + 1].Y);
					++start;
				}
			}

			if (!paint.m_bDetecting || !paint.DetectCheck())
			{
				return true;
			}

			// A hit records the lower data index of the segment. For multi-interval segments it is
			// refined from the mouse x. Example: point 10, count 5, sign 1 gives end 15. A mouse
			// position mapping to 12.7 gives 12 - 1 = 11, which is within 10..15.
			int end = point + count * paint.m_pointSign;
			if (paint.m_pointSign > 0)
			{
				paint.m_currentPoint = point;
			}
			else
			{
				paint.m_currentPoint = end;
			}

			if ((paint.m_flags & PaintMarkFlags.UseXData) != 0 || segments == 1)
			{
				return false;
			}

			paint.m_currentPoint = (int)paint.m_axisX.PixelToValue(paint.m_xDetect) - 1;
			if (point > end)
			{
				AdornmentPainter.Swap(ref point, ref end);
			}
			paint.m_currentPoint = Math.Max(paint.m_currentPoint, point);
			paint.m_currentPoint = Math.Min(paint.m_currentPoint, end);
			return false;
		}

		// Fill up to m_marginCurve visible points beyond 'pointer', moving in the direction of 'sign'.
		private int FillPoints(PaintMarkBase paint, int pointer, int destination, int sign)
		{
			int count = 0;
			while (count < m_marginCurve)
			{
				// Steps through the raw series data away from the curve, in the data's direction;
				// reaching either end of the data stops early with fewer points.
				pointer += sign * paint.m_pointSign;
				if (pointer < 0 || pointer >= paint.m_scaleInfo.m_pointCount)
				{
					break;
				}

				double value = paint.m_scaleInfo.m_data.Y[paint.m_currentSeries, pointer];
				// Hidden values are skipped without using up a padding slot, so the padding uses
				// the nearest visible neighbours.
				if (DataValues.IsHiddenValue(value))
				{
					continue;
				}

				destination += sign;
				m_points[destination].Y = paint.m_axisY.ValueToPixel(paint.m_scaleInfo, value);
				m_points[destination].X = paint.GetMarkerPos(paint.m_currentSeries, pointer, out value);
				++count;
			}
			return count;
		}

		// Save the segment from m_segmentStart to m_nCoords.
		private bool AddSegment(PaintMarkBase paint, bool last)
		{
			// A segment needs at least two coordinates to form an interval. Example: start 2 and
			// m_nCoords 3 hold one point and are rejected.
			if (Math.Abs(m_nCoords - m_segmentStart) <= 1)
			{
				return false;
			}

			m_data.Add(last ? 1 : 0);
			m_data.Add(m_segmentPoint);
			m_data.Add(m_segmentStart);
			m_data.Add(m_nCoords);
			return true;
		}

		// Complete the points before the first and after the last one, and compute the spline.
		private void FinishPoints(PaintMarkBase paint)
		{
			int start = m_marginCurve;
			// Padding before the first point is written to indices 1 then 0. Slots left unfilled
			// repeat the outermost filled point. Example: before = 1 copies index 1 into index 0,
			// and before = 0 copies the first real point into both.
			int before = FillPoints(paint, paint.m_firstPoint, m_marginCurve, -1);
			int i = start - before;
			Point fill = m_points[i];

			for (--i; i >= 0; --i)
			{
				m_points[i] = fill;
			}

			int after = FillPoints(paint, paint.m_lastPoint, m_lastIndex, 1);
			i = m_lastIndex + after;
			// The array may be longer than the stored points when some were hidden; every slot
			// past the padding repeats the last filled point.
			if (i < m_points.Length)
			{
				fill = m_points[i];
				for (++i; i < m_points.Length; ++i)
				{
					m_points[i] = fill;
				}
			}

			if (!m_bUseCurve)
			{
				// Spline bounds include the padding, so only the outermost padding points get the
				// zero curvature of a natural spline.
				ComputeSpline(start - before, m_lastIndex + after);
			}

			m_intervals = (int[])m_data.ToArray(typeof(int));
		}

		// Draw the segments stored in m_intervals from 'from' to 'to'.
		private void PaintSegments(PaintMarkBase paint, int from, int to)
		{
			if (paint.m_regionClip != null)
			{
				paint.m_gx.Clip = paint.m_regionClip;
			}

			to = Math.Min(m_intervals.Length, to);
			int i = from;
			while (i < to)
			{
				// Skips the group's flag, then reads data point, first index and end index.
				// Example: start 2, end 6 holds four points, giving three intervals.
				++i;
				int point = m_intervals[i++];
				int start = m_intervals[i++];
				int end = m_intervals[i++];
				int count = Math.Abs(end - start) - 1;

				if (count >= 1 && !PaintSegment(paint, start, count, point))
				{
					break;
				}
			}

			if (paint.m_regionClip != null)
			{
				// Restores the full region after drawing, but only when a clip region was set.
				paint.m_gx.Clip = paint.m_regionFull;
			}
		}

		// Return distance separating 2 pixels.
		private double Dif(int x)
		{
			// The argument is an index into m_points, not a pixel; the result is the horizontal
			// pixel width of the interval that starts there.
			return m_points[x + 1].X - m_points[x].X;
		}

		// Compute the second derivatives of the spline between 'start' and 'end'.
		private void ComputeSpline(int start, int end)
		{
			int i;

			// This is a natural cubic spline in tridiagonal form. The diagonal is twice the span
			// over the two neighbouring intervals. Zero widths, from points on the same pixel
			// column, are replaced by 1 to avoid division by zero.
			for (i = start + 1; i < end; ++i)
			{
				m_diag[i] = 2 * (m_points[i + 1].X - m_points[i - 1].X);
				if (m_diag[i] == 0d)
				{
					m_diag[i] = 1d;
				}
			}

			for (i = start + 1; i < end; ++i)
			{
				double difNext = Dif(i);
				if (difNext == 0d)
				{
					difNext = 1d;
				}
				double difPrev = Dif(i - 1);
				if (difPrev == 0d)
				{
					difPrev = 1d;
				}
				// Right-hand side: six times the change in slope across point i.
				m_dif[i] = 6d * ((m_points[i + 1].Y - m_points[i].Y) / difNext - (m_points[i].Y - m_points[i - 1].Y) / difPrev);
			}

			// Zero second derivatives at both ends make this a natural spline.
			m_sol[start] = 0d;
			m_sol[end] = 0d;

			// Forward elimination of the tridiagonal system; the back substitution below then
			// yields each point's second derivative in m_sol.
			for (i = start + 1; i < end - 1; ++i)
			{
				m_dif[i + 1] -= m_dif[i] * Dif(i) / m_diag[i];
				m_diag[i + 1] -= Dif(i) * Dif(i) / m_diag[i];
			}

			for (i = end - 1; i > start; --i)
			{
				m_sol[i] = (m_dif[i] - Dif(i) * m_sol[i + 1]) / m_diag[i];
			}
		}

		// Draw one interval of the spline pixel by pixel (2D) or in small trapezoids (3D).
		private void DrawInterval(PaintMarkBase paint, int index, int segment, int segments, int x1, int y1, int x2, int y2)
		{
			int xSign = paint.m_scaleInfo.m_xSign;
			// Skips intervals whose ends both lie beyond the same horizontal limit; xSign makes
			// the test work when the axis runs right to left.
			if (x1 * xSign < paint.m_minXPix * xSign && x2 * xSign < paint.m_minXPix * xSign)
			{
				return;
			}
			if (x1 * xSign > paint.m_maxXPix * xSign && x2 * xSign > paint.m_maxXPix * xSign)
			{
				return;
			}

			IGraphicsEx gx = paint.m_gx;
			int x;
			int y = 0;

			if (!paint.IsFlag(AttributesFlags.Show3D))
			{
				if (x1 > x2)
				{
					AdornmentPainter.Swap(ref x1, ref x2);
					AdornmentPainter.Swap(ref y1, ref y2);
				}

				x1 = Math.Max(paint.m_minXPix, x1);
				x2 = Math.Min(paint.m_maxXPix, x2);

				bool prevClipped = true, clipped = true;
				int prevX = 0, prevY = 0;

				SmoothFlags smooth = gx.Smooth;
				// Smoothing is switched off for the one-pixel steps and restored afterwards.
				gx.Smooth = 0;

				for (x = x1; x <= x2; ++x)
				{
					if (x == x1)
					{
						y = y1;
					}
					else if (x == x2)
					{
						y = y2;
					}
					else
					{
						y = SplineInter(x, index);
					}

					// A larger y is lower on screen, so m_minYPix is the bottom edge and m_maxYPix
					// the top.
					if (y > paint.m_minYPix || y < paint.m_maxYPix)
					{
						y = Math.Min(y, paint.m_minYPix);
						y = Math.Max(y, paint.m_maxYPix);
						clipped = true;
						paint.m_clippedFlags = Outside.Up;
					}
					else
					{
						clipped = false;
					}

					if (x == x1)
					{
						prevX = x;
						prevY = y;
					}

					// A step is drawn when either end is inside the plot. While both ends are
					// clipped the previous point is kept, so the next visible column connects back
					// to the last drawn position.
					if (!prevClipped || !clipped)
					{
						gx.DrawLine(paint.m_penBorder, prevX, prevY, x, y);
						prevX = x;
						prevY = y;
					}

					if (paint.m_attributesThis.gallery == Gallery.CurveArea)
					{
						gx.FillRectangle(paint.m_brushFill, x, y, 1, paint.m_xyZero - y);
					}

					prevClipped = clipped;
				}

				gx.Smooth = smooth;

				if (paint.m_attributesThis.gallery != Gallery.CurveArea)
				{
					return;
				}

				gx.DrawLine(paint.m_penBorder, x1, paint.m_xyZero, x2, paint.m_xyZero);

				if (paint.m_currentPoint == paint.m_firstPoint + 1)
				{
					gx.DrawLine(paint.m_penBorder, x1, paint.m_xyZero, x1, y1);
				}

				if (paint.m_currentPoint == paint.m_lastPoint || paint.IsFlag(AttributesFlags.InternalBorder))
				{
					// The loop leaves x at x2 + 1, so x - 1 is the last column drawn.
					gx.DrawLine(paint.m_penBorder, x - 1, paint.m_xyZero, x - 1, y);
				}
				return;
			}

			IEngine3D engine3D = paint.m_engine3D;
			int zFront = paint.m_p3DMarker.z;
			int zBack = zFront;
			Point3D visible;
			// Depending on the engine's visibility result, the depth width is added to the back or
			// to the front.
			if (engine3D.IsVisible(0, 0, -100, out visible))
			{
				zBack += paint.m_zWidth;
			}
			else
			{
				zFront += paint.m_zWidth;
			}

			// Taken before the swap, so it marks the end where the side face belongs for drawing
			// or hit testing.
			int sideX = paint.m_bDetecting ? x1 : x2;
			Face side;
			if (x1 > x2)
			{
				AdornmentPainter.Swap(ref x1, ref x2);
				AdornmentPainter.Swap(ref y1, ref y2);
				side = paint.m_bDetecting ? Face.Right : Face.Left;
			}
			else
			{
				side = paint.m_bDetecting ? Face.Left : Face.Right;
			}

			// The side face is only drawn at the end of the last interval.
			if (segment != segments - 1)
			{
				side = 0;
			}

			Face faces;
			if (paint.m_attributesThis.gallery == Gallery.CurveArea)
			{
				faces = Face.Front | Face.Back | Face.Top | Face.Bottom | Face.NoSideBorders;
			}
			else
			{
				faces = Face.Top | Face.Bottom | Face.NoSideBorders;
				side = 0;
			}

			Point3D point1 = new Point3D();
			Point3D point2 = new Point3D();
			point1.z = zFront;
			point2.z = zBack;

			y = y1;
			bool outside = false;
			int clipX, clipY;

			x = x1;
			while (x < x2)
			{
				point1.x = x;
				point1.y = y;
				// The interval is built from trapezoids about six pixels wide, the last one
				// shortened to end at x2.
				x += 6;
				x = Math.Min(x, x2);
				point2.x = x;
				y = SplineInter(x, index);

				if (paint.m_attributesThis.gallery == Gallery.CurveArea)
				{
					y = Math.Min(y, paint.m_minYPix);
					y = Math.Max(y, paint.m_maxYPix);
					point1.y = Math.Min(point1.y, paint.m_minYPix);
					point1.y = Math.Max(point1.y, paint.m_maxYPix);
					point2.y = paint.m_xyZero;

					Face areaFaces = faces;
					if (point1.x == sideX || point2.x == sideX)
					{
						areaFaces |= side;
					}

					engine3D.Trapezoid(gx, point1, point2, paint.m_brushFill, paint.m_penBorder,
						paint.m_clippedFlags != 0 ? paint.m_brushClipped : null, areaFaces, Flag3D.None, 0, y - point1.y);
					continue;
				}

				point2.y = y;

				if (outside || y > paint.m_minYPix || y < paint.m_maxYPix)
				{
					// A flat step cannot cross the plot edge, and skipping it avoids dividing by
					// zero below.
					if (y == point1.y)
					{
						continue;
					}

					paint.m_clippedFlags = Outside.Up;
					// Finds where the step crosses the bottom edge, then the top edge. Example:
					// from (100, 50) to (106, 20) with top edge 30 gives x = (30 - 50) * 6 / -30 +
					// 100 = 104.
					clipX = (int)((paint.m_minYPix - point1.y) * (x - point1.x) / (double)(y - point1.y) + point1.x);
					if (clipX < point1.x || clipX > x)
					{
						clipX = (int)((paint.m_maxYPix - point1.y) * (x - point1.x) / (double)(y - point1.y) + point1.x);
						if (clipX < point1.x || clipX > x)
						{
							outside = true;
							continue;
						}
						clipY = paint.m_maxYPix;
					}
					else
					{
						clipY = paint.m_minYPix;
					}

					// Entering from outside moves the start to the crossing; leaving moves the
					// end.
					if (outside)
					{
						point1.x = clipX;
						point1.y = clipY;
					}
					else
					{
						point2.x = clipX;
						point2.y = clipY;
					}

					outside = y > paint.m_minYPix || y < paint.m_maxYPix;
				}

				engine3D.Trapezoid(gx, point1, point2, paint.m_brushFill, paint.m_penBorder, null, faces, Flag3D.None, point1.y - point2.y, point2.y - point1.y);
			}

			if (paint.m_attributesThis.gallery != Gallery.CurveArea)
			{
				return;
			}

			// Index 2 is the first stored coordinate while m_marginCurve keeps its constructor
			// value.
			if (!paint.IsFlag(AttributesFlags.InternalBorder) && index != 2)
			{
				return;
			}

			engine3D.MoveTo3D(gx, x1, paint.m_xyZero, zFront);
			engine3D.LineTo3D(gx, paint.m_penBorder, x1, y1, zFront);
			engine3D.LineTo3D(gx, paint.m_penBorder, x1, y1, zBack);
		}

		private static double Spline(double x)
		{
			// Zero at 0 and 1, so the curvature term vanishes at both ends of an interval.
			return x * x * x - x;
		}

		// Value of the spline at pixel 'x' inside the interval starting at 'index'.
		private int SplineInter(int x, int index)
		{
			double dif = Dif(index);
			if (dif == 0d)
			{
				dif = 1d;
			}

			// Standard cubic spline evaluation: linear interpolation plus a curvature correction.
			// Example: points (0, 100) and (10, 80) with zero second derivatives give 90 at x = 5.
			double t = (x - m_points[index].X) / dif;
			double linear = t * m_points[index + 1].Y + (1d - t) * m_points[index].Y;
			double curve = Dif(index) * Dif(index) * (Spline(t) * m_sol[index + 1] + Spline(1d - t) * m_sol[index]) / 6d;
			return (int)(linear + curve);
		}

		private void SetAmbient()
		{
			if (m_ambient != null)
			{
				// Property changes ask the host to repaint; without an ambient the change shows on
				// the next paint.
				m_ambient.Repaint(RepaintFlags.AxisRenderingValidity | RepaintFlags.MustAvoidComputingShapes);
			}
		}

		public override string ToString()
		{
			if (m_designString != null)
			{
				return m_designString;
			}

			return "Curve";
		}

		#region Properties

		[DefaultValue(true)]
		[NotifyParentProperty(true), SfxDescription("Curve.Native")]
		public bool Native
		{
			get
			{
				return m_bNative;
			}

			set
			{
				m_bNative = value;
				SetAmbient();
			}
		}

		[NotifyParentProperty(true), DefaultValue(0.5f), SfxDescription("Curve.Tension")]
		public float Tension
		{
			get
			{
				return m_tension;
			}
			set
			{
				m_tension = value;
				SetAmbient();
			}
		}
		#endregion
	}
}
