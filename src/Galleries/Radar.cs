using System;
using System.Drawing;
using DravoTec.NetIEClient.Internal;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace DravoTec.NetIEClient.Galleries
{
	/// <summary>
	/// Radar (polar) gallery type.
	/// </summary>
	[DesignerSerializer("DravoTec.Designer.GalleryObjSerializer,DravoTec.Designer, Version=7.0.3306.26549", typeof(CodeDomSerializer))]
	public sealed class Radar : IGalleryType, IRequiresAmbient, IPersistable
	{
		GalleryKind flags;
		IAmbient amb;

		#region Constructors
		/// <summary>
		/// Creates a <see cref="Radar"/> gallery.
		/// </summary>
		public Radar()
		{
			Reset();
		}

		/// <summary>
		/// Resets the <see cref="Radar"/> gallery to its default constructor state.
		/// </summary>
		void Reset()
		{
			flags = GalleryKind.None2;
		}
		#endregion
		#region IPersistable
		void IPersistable.Serialize(bool saving, IPersistBase store)
		{
			if ((store.Flags & PersFlags.Binary) != 0)
			{	// binary serialization
				// Each option bit is read or written separately with its own default. The returned
				// value carries the merged bits back into flags.
				uint usedFlags = (uint)this.flags;
				usedFlags = AdornmentPainter.SerializeFlag(store, "ShowLines", usedFlags, (uint)GalleryKind.ShowLines, true, true);
				usedFlags = AdornmentPainter.SerializeFlag(store, "FillArea", usedFlags, (uint)GalleryKind.FillArea, false, true);
				usedFlags = AdornmentPainter.SerializeFlag(store, "Circular", usedFlags, (uint)GalleryKind.Circular, false, true);
				usedFlags = AdornmentPainter.SerializeFlag(store, "Closed", usedFlags, (uint)GalleryKind.Closed, true, true);
				usedFlags = AdornmentPainter.SerializeFlag(store, "Clockwise", usedFlags, (uint)GalleryKind.Clockwise, true, true);
				usedFlags = AdornmentPainter.SerializeFlag(store, "Shadows", usedFlags, (uint)GalleryKind.Shadows, false, true);
				this.flags = (GalleryKind)usedFlags;
			}
			else
			{	// non-binary serialization
				flags = (GalleryKind)store.Serialize(null, (System.Enum)flags, GalleryKind.None2);
			}
		}
		#endregion
		#region IGalleryMisc
		void IGalleryType.Reset()
		{
		}

		int IGalleryType.GetNumSeries(int nSeries)
		{
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int nSeries)
		{
			return GalleryProp.NeedPen | GalleryProp.Connected | GalleryProp.Marker | GalleryProp.XY | GalleryProp.No3D | GalleryProp.NoCluster | GalleryProp.NoCrossTab;
		}

		object IGalleryType.GetAttr(int nSeries, GalleryAttribute att, object par, PaintMarkBase m)
		{
			switch (att)
			{
				case GalleryAttribute.Reset:
					Reset();
					break;
				case GalleryAttribute.Highlight:
					return Chart.GetPointAttributes(Gallery.Lines, par);
			}

			return null;
		}
		#endregion
		#region IGalleryPaint
		void IGalleryType.Paint(int nSeries, PaintMarkBase m, out int nSkip, out int nPadding)
		{
			nSkip = 1;
			nPadding = 0;
			IData d = m.m_scaleInfo.m_data;
			int nPoints = d.Points;
			Rectangle rc = m.m_rcChart;

			if (m.m_axisX.Visible)
			{	// leave room for the labels around the radar
				ILabelCollection labels = m.m_axisX.GetLabelCollection();
				Size tExt;
				if (labels.Count == 0)
				{
					string s = String.Format(m.m_culture, "{0}", nPoints);
					tExt = m.m_gx.MeasureString(s, m.m_axisX.Font).ToSize();
				}
				else
				{
					bool bDummy;
					tExt = labels.GetTextExtent(m.m_gx, m.m_axisX.Font, false, out bDummy);
				}
				rc.Inflate(-tExt.Width, -tExt.Height);
			}

			int cx, cy, width, height;
			GalleryUtils.Calc(ref rc, out cx, out cy, out width, out height, true);
			// The size is kept at least 1 pixel so the radius scale and the later geometry stay
			// positive.
			width = Math.Max(width, 1);
			height = Math.Max(height, 1);

			bool bUseXData = ((m.m_flags & PaintMarkFlags.UseXData) != 0);
			double deg;
			if (m.m_axisX.IsAutoStep)
				deg = bUseXData ? 45d : 360d / nPoints;
			else
				deg = m.m_axisX.Step;
			// Counterclockwise plotting is done by negating the step; the sector count uses its
			// absolute value.
			if (!Clockwise)
				deg = -deg;

			int howMany = PaintBackground(m, cx, cy, width, height, rc, deg);
			if (!PaintValueAxis(m, cx, cy, width, height, deg, howMany, Circular))
				return;

			double angle = bUseXData ? 0d : -90d;
			bool bStop = false, bBreak = false;
			int stopSeries = 0, stopPoint = 0;

			for (int series = m.m_firstSeries; series <= m.m_lastSeries; series++)
			{
				m.m_currentSeries = series;
				m.SelectSeries(series);
				if (m.IsFlag(AttributesFlags.HideSeries))
					continue;

				bool bFirstHidden = false;
				int x = 0, y = 0, prevX = 0, prevY = 0, firstX = 0, firstY = 0;
				double dPrevValue = 0d;
				double dMinY = m.m_minY, dMaxY = m.m_maxY;
				// Pixels per value unit along the radius. Example: width 100 over a range of 0..50
				// gives 2 pixels per unit. PaintValueAxis has already returned early when min >=
				// max, so this never divides by zero.
				double scale = width / (dMaxY - dMinY);

				for (int point = 0; point < nPoints; point++)
				{
					m.m_currentPoint = point;
					m.BeginLoop();
					m.CreateGDIObjects(true);
					// Once a hit is recorded, the next point breaks the loop even in InBetween
					// mode, so detection stops after the point that follows the hit.
					bBreak = bStop;
					double dValue = m.m_dValue;
					// With X data the angle comes from each point's X value, negated for
					// counterclockwise so it follows the sign of deg; otherwise the angle starts
					// at -90 (top) and advances by deg per point.
					if (bUseXData)
						angle = Clockwise ? m.m_dXValue : -m.m_dXValue;
					GeometryMath.NormalizeAngle(ref angle);

					if (DataValues.IsHiddenValue(dValue))
					{
						// A hidden first value leaves no first point, so the closing segment is
						// later drawn without a line.
						if (point == 0)
							bFirstHidden = true;
						else if (!DataValues.IsHiddenValue(dPrevValue) &&
							!PaintSegment(m, prevX, prevY, x, y, series, point, point - 1, true, cx, cy, ref stopSeries, ref stopPoint))
						{
							bStop = true;
							if ((m.m_flags & PaintMarkFlags.InBetween) == 0)
								bBreak = true;
							if (bBreak)
								break;
						}
					}
					else
					{
						// Values outside the axis range keep the previous x and y, so the next
						// segment starts from the last plotted position.
						if (dValue <= dMaxY && dValue >= dMinY)
						{
							dValue -= dMinY;
							int radius = (int)(dValue * scale);
							GeometryMath.RotatePointRounded(angle, radius, radius, cx, cy, out x, out y);
							if (point == 0)
							{
								firstX = x;
								firstY = y;
							}
							else if (!DataValues.IsHiddenValue(dPrevValue) &&
								!PaintSegment(m, prevX, prevY, x, y, series, point, point - 1, false, cx, cy, ref stopSeries, ref stopPoint))
							{
								bStop = true;
								if ((m.m_flags & PaintMarkFlags.InBetween) == 0)
									bBreak = true;
							}
						}
						prevX = x;
						prevY = y;
						if (bBreak)
							break;
					}

					dPrevValue = dValue;
					angle += deg;
					m.EndLoop(0, 0);
				}

				if (bBreak)
					break;
				if (DataValues.IsHiddenValue(dPrevValue))
					continue;

				// last point: closing segment (or just its marker)
				m.m_bConnected = false;
				m.BeginLoop();
				m.CreateGDIObjects(true);
				if (!Closed)
				{
					firstX = x;
					firstY = y;
				}
				// Closing segment from the last point back to the first. When the figure is open
				// the end is set to the last point itself, so the segment has zero length. The
				// last point's marker and label are still drawn.
				if (!PaintSegment(m, x, y, firstX, firstY, series, m.m_currentPoint, m.m_currentPoint, bFirstHidden, cx, cy, ref stopSeries, ref stopPoint))
				{
					bStop = true;
					break;
				}
				m.EndLoop(0, 0);

				// When the first value was hidden there is no first point to revisit, and hit
				// testing needs no second pass. An open figure never paints the first point from
				// the start of the loop, because its segment was zero length.
				if (bFirstHidden || m.m_bDetecting || !Closed)
					continue;

				// first point: its marker and label
				m.m_currentPoint = 0;
				m.m_bConnected = false;
				m.BeginLoop();
				m.CreateGDIObjects(true);
				// prevPoint -1 suppresses the point label. The marker and label of point 0 are
				// drawn only here, after the closing segment.
				PaintSegment(m, firstX, firstY, firstX, firstY, series, 0, -1, true, cx, cy, ref stopSeries, ref stopPoint);
				m.EndLoop(0, 0);
			}

			if (bStop)
			{
				m.m_currentSeries = stopSeries;
				m.m_currentPoint = stopPoint;
				// A hit was found: the caller gets the hit series and point, and zero skip and
				// padding, so it stops iterating.
				nPadding = nSkip = 0;
				return;
			}

			// Nothing reaches here if a hit stopped painting. The whole radar was painted in one
			// call, so all points but one are taken off the remaining value count and the current
			// point is moved to the last one.
			m.m_nValues -= nPoints - 1;
			m.m_currentPoint = m.m_lastPoint;
		}

		/// <summary>
		/// Paints the radar background, its sectors, spokes and point labels. Returns the number of sectors.
		/// </summary>
		int PaintBackground(PaintMarkBase m, int cx, int cy, int width, int height, Rectangle rc, double deg)
		{
			Axis axis = m.m_axisX;
			bool bMono = m.IsStyle(ChartStyles.Monochrome);
			Point[] aPoints = new Point[3];
			aPoints[0].X = cx;
			aPoints[0].Y = cy;

			bool bCircular = Circular;
			bool bShadows = Shadows;

			Color rgb = m.InsideColor;

			// The number of sectors around the circle. Example: deg -60 gives 6. A step larger
			// than 360 gives 0, and then no sectors or labels are painted.
			int howMany = (int)Math.Abs(360d / deg);
			int r, g, b;

			if (bShadows && rgb.A != 0 && !bMono)
			{	// calculate the RGBs which will be used to fade progressively more and more from 1st point to the next
				// The fade step per sector is the inside color's channel divided by sectors+1.
				// Across half of the sectors the channels darken by this amount, then they
				// brighten back toward the original.
				r = rgb.R / (howMany + 1);
				g = rgb.G / (howMany + 1);
				b = rgb.B / (howMany + 1);
			}
			else
			{
				bShadows = false;
				r = g = b = 0;
			}

			Brush brush = new SolidBrush(rgb);
			Pen penX = m.m_axisX.Line.CreatePen(Color.Empty);
			Pen penY = m.m_axisY.Line.CreatePen(Color.Empty);

			if (bCircular && !m.m_bDetecting)
			{
				// With shadows the pie sectors provide the fill, so the full ellipse is not filled
				// underneath them.
				if (!bShadows)
					m.m_gx.FillEllipse(brush, rc.Left, rc.Top, width * 2, height * 2);
				m.m_gx.DrawEllipse(penX, rc.Left, rc.Top, width * 2, height * 2);
			}

			GridLine grid = axis.Grids.Major;
			bool bGrids = grid.Visible;
			Pen gridPen = null;
			if (bGrids)
				gridPen = m.CreatePen(grid, ElementColor.Center);

			ILabelCollection labels = axis.GetLabelCollection();
			int labelsCount = labels.Count;
			int firstLabel = axis.FirstLabel;
			Font f = axis.Font;
			Color textColor = bMono ? Color.Black : axis.TextColor;
			double angle = ((m.m_flags & PaintMarkFlags.UseXData) != 0) ? 0d : 270d;
			// A manual step is already applied as the sector angle, so every spoke is one step.
			int labelStep = 1;

			Color clr = rgb;
			Brush sectorBrush = brush;
			m.m_gx.CurrentObject = null;
			int x0, y0, x1, y1;
			GeometryMath.RotatePointRounded(angle, width, height, cx, cy, out x0, out y0);

			for (int i = 0; i < howMany; i++)
			{
				// Labels are shown every labelStep spokes, with the phase shifted by FirstLabel.
				// Example: step 2, FirstLabel 0 labels i = 1, 3, 5 and so on.
				bool bLabel = !m.m_bDetecting && axis.Visible && (i + 1 + (labelStep - firstLabel)) % labelStep == 0;
				if (bLabel)
					PaintPointLabel(m, howMany, labels, labelsCount, f, textColor, x0, y0, angle, i);

				angle += deg;
				GeometryMath.NormalizeAngle(ref angle);
				GeometryMath.RotatePointRounded(angle, width, height, cx, cy, out x1, out y1);
				aPoints[1].X = x0;
				aPoints[1].Y = y0;
				aPoints[2].X = x1;
				aPoints[2].Y = y1;
				// The triangle vertex order is reversed for clockwise plotting. FillPolygon gives
				// the same result for either order.
				if (Clockwise)
					AdornmentPainter.Swap(ref aPoints[1], ref aPoints[2]);

				if (!m.m_bDetecting)
				{
					if (bShadows)
						sectorBrush = new SolidBrush(clr);
					if (!bCircular)
					{
						m.m_gx.FillPolygon(sectorBrush, aPoints);
						m.m_gx.DrawLine(penX, x0, y0, x1, y1);
					}
					else if (bShadows)
						m.m_gx.FillPie(sectorBrush, rc, angle - deg, deg);
					if (bShadows)
						sectorBrush.Dispose();

					// The first spoke is drawn with the value axis pen, and the others with the
					// grid pen only when grids are visible.
					if ((i == 0 || bGrids) && bLabel)
						m.m_gx.DrawLine((i == 0) ? penY : gridPen, cx, cy, x0, y0);
				}

				if (bShadows)
				{	// darken the first half of the sectors and lighten the second half
					if (i < (howMany + 1) / 2)
						clr = GalleryUtils.ColorFromArgb((int)rgb.A, clr.R - r, clr.G - g, clr.B - b);
					else if (i != howMany)
						clr = GalleryUtils.ColorFromArgb((int)rgb.A, clr.R + r, clr.G + g, clr.B + b);
					else
						clr = rgb;
				}

				x0 = x1;
				y0 = y1;
			}

			penX.Dispose();
			penY.Dispose();
			if (gridPen != null)
				gridPen.Dispose();
			brush.Dispose();
			return howMany;
		}

		/// <summary>
		/// Paints the label of a spoke of the radar.
		/// </summary>
		static void PaintPointLabel(PaintMarkBase m, int howMany, ILabelCollection labels, int labelsCount, Font f, Color clr, int x, int y, double angle, int index)
		{
			StringAlignment alignmentX = StringAlignment.Near;
			StringAlignment alignmentY;

			if (angle == 270d || angle == 90d)
				alignmentX = StringAlignment.Center;
			else if (angle >= 90d && angle <= 270d)
				alignmentX = StringAlignment.Far;
			// Alignment depends on the quadrant, so labels grow away from the center: left of
			// center they are right-aligned, and above it they are bottom-aligned.
			alignmentY = (angle >= 180d) ? StringAlignment.Far : StringAlignment.Near;

			string s;
			if (labelsCount != 0)
				s = labels[index];
			else if ((m.m_flags & PaintMarkFlags.UseXData) == 0)
				s = String.Format(m.m_culture, "{0}", index + 1);
			else
				s = String.Format(m.m_culture, "{0}°", index * 360 / howMany);

			s = m.GetAxisLabelFromEvent(m.m_axisX, s);
			DrawText t = new DrawText(clr, alignmentX, alignmentY);
			t.DrawString(m.m_gx, f, s, new Point(x, y));
			t.Dispose();
		}

		/// <summary>
		/// Paints the value axis: its labels, ticks and grid rings. Returns false when there is no range to plot.
		/// </summary>
		static bool PaintValueAxis(PaintMarkBase m, int cx, int cy, int width, int height, double deg, int howMany, bool bCircular)
		{
			double dMinY = m.m_minY;
			double dMaxY = m.m_maxY;
			if (dMinY >= dMaxY)
				return false;

			Axis axis = m.m_axisY;
			AxisStyles style = axis.Style;
			if ((style & AxisStyles.Hide) != 0 || m.m_bDetecting)
				return true;

			double dStep = axis.CurrentStep;
			if (dStep <= 0d)
			{
				// When no step is set yet, the axis lays itself out using the radius height.
				axis.ApplyAutoLayout(m.m_scaleInfo, m.m_gx, height, true);
				dStep = axis.CurrentStep;
			}
			bool bShowText = (style & AxisStyles.HideText) == 0;
			// A NaN or non-positive step after layout draws nothing, but plotting still goes on.
			if (!(dStep > 0d))
				return true;

			ValueFormat format = axis.LabelsFormat;
			Font f = axis.Font;
			bool bMono = m.IsStyle(ChartStyles.Monochrome);
			ILabelCollection labels = axis.GetLabelCollection();
			int labelsCount = labels.Count;
			Color clr = bMono ? Color.Black : axis.TextColor;
			GridLine grid = axis.Grids.Major;
			bool bGrids = grid.Visible;
			Pen pen = m.CreatePen(grid, ElementColor.Center);
			DrawText t = new DrawText(clr, StringAlignment.Near, StringAlignment.Near);
			double scale = width / (dMaxY - dMinY);
			Size tExt = m.m_gx.MeasureString(format.FormatNumber(m.m_maxY), f).ToSize();
			int textH = tExt.Height;
			int prevX = 0, prevY = 0;

			// The rings start one step above the minimum, so the center itself gets no ring or
			// label.
			for (double dValue = dMinY + dStep; dValue <= dMaxY; dValue += dStep)
			{
				double angle = 270d;
				int radius = (int)((dValue - dMinY) * scale);
				if (bGrids && bCircular)
					m.m_gx.DrawEllipse(pen, cx - radius, cy - radius, radius * 2, radius * 2);

				// Only i == 0 does any work when the background is circular or grids are hidden;
				// polygonal grids walk howMany+1 spokes so the ring closes on itself.
				for (int i = 0; i <= howMany; i++)
				{
					int x, y;
					GeometryMath.RotatePointRounded(angle, radius, radius, cx, cy, out x, out y);
					if (i == 0)
					{
						if (bShowText)
						{
							string s;
							if (labelsCount == 0)
								s = format.FormatNumber(dValue);
							else
							{
								// The +0.1 absorbs floating-point shortfall before rounding down,
								// so a value exactly on a label step maps to that label's index.
								int index = (int)GeometryMath.RoundDown((dValue - dMinY) / axis.LabelValue + 0.1);
								s = labels[index];
							}
							s = m.GetAxisLabelFromEvent(axis, s);
							t.DrawString(m.m_gx, f, s, new Point(x + 4, y - textH / 2));
						}
						m.m_gx.DrawLine(pen, x - 2, y, x + 2, y);
					}
					else if (bGrids && !bCircular)
						m.m_gx.DrawLine(pen, prevX, prevY, x, y);
					else
						break;

					angle += deg;
					prevX = x;
					prevY = y;
				}
			}

			t.Dispose();
			pen.Dispose();
			return true;
		}

		/// <summary>
		/// Paints the segment between two points, the area below it and the marker and label of the first point.
		/// Returns false when painting must stop because an element was hit.
		/// </summary>
		private bool PaintSegment(PaintMarkBase m, int x1, int y1, int x2, int y2, int series, int point, int prevPoint, bool bNoLine,
			int cx, int cy, ref int stopSeries, ref int stopPoint)
		{
			bool bStopped = false;
			bool bDetecting = m.m_bDetecting;

			if (!bNoLine)
			{
				if (FillArea)
				{
					Point[] aPoints = new Point[3];
					aPoints[0].X = x1;
					aPoints[0].Y = y1;
					aPoints[1].X = x2;
					aPoints[1].Y = y2;
					aPoints[2].X = cx;
					aPoints[2].Y = cy;
					m.m_gx.FillPolygon(m.m_brushFill, aPoints);
				}
				if (ShowLines)
					m.m_gx.DrawLine(m.m_penBorder, x1, y1, x2, y2);

				// A hit on the line or area is recorded as InBetween, meaning between prevPoint
				// and the next point. A later marker hit clears that flag.
				if (bDetecting && m.DetectCheck())
				{
					stopSeries = series;
					stopPoint = prevPoint;
					m.m_flags |= PaintMarkFlags.InBetween;
					bStopped = true;
					m.ResetDetect();
				}
			}

			int count = point;
			int markerStep;
			if (m.m_attributesThis.markerStep >= 0)
				markerStep = Math.Max(m.m_attributesThis.markerStep, (short)1);
			else
			{
				markerStep = -m.m_attributesThis.markerStep;
				count += markerStep - 1;
			}

			// this is the 'DrawMarker' routine
			if (m.m_attributesThis.markerShape != MarkerShape.None && count % markerStep == 0)
			{
				if ((m.m_flags & (PaintMarkFlags.HighlightPoint | PaintMarkFlags.HighlightMarker)) != 0 &&
					m.SelectPoint(m.m_currentSeries, prevPoint, false))
					m.CreateGDIObjects(true);
				m.DrawMarker(x1, y1, 0);

				if (bDetecting && m.DetectCheck())
				{
					m.m_flags &= ~PaintMarkFlags.InBetween;
					stopSeries = series;
					stopPoint = prevPoint;
					return false;
				}
			}

			if (bDetecting)
				return !bStopped;

			m.m_gx.CurrentObject = null;
			if (m.m_attributesThis.pointLabels.visible && prevPoint != -1)
				m.PaintCurrentPointLabel(new Point(x1, y1), prevPoint != point);
			return true;
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			amb = ambient;
		}

		#endregion

		#region Helpers
		/// <summary>
		/// Any flag change triggers a layout repaint through the ambient, if one is set.
		/// </summary>
		void Set(GalleryKind flag, bool bVal)
		{
			if (bVal)
				flags |= flag;
			else
				flags &= ~flag;
			OnChanged();
		}

		void OnChanged()
		{
			if (amb != null)
				amb.Repaint(RepaintFlags.RecalcLayout);
		}

		#endregion

		public override string ToString()
		{
			return "Radar / Polar";
		}

		/// <summary>
		/// Gets or sets a value that specifies whether lines are used to connect the data values.
		/// </summary>
		/// <value><b>true</b> to connect the data values; otherwise, <b>false</b> to avoid connecting the data values.</value>
		[DefaultValue(true), EldevexDescription("Radar.ShowLines"), NotifyParentProperty(true)]
		public bool ShowLines
		{
			get
			{
				return (this.flags & GalleryKind.ShowLines) != 0;
			}
			set
			{
				Set(GalleryKind.ShowLines, value);
			}
		}

		/// <summary>
		/// Gets or sets a value that specifies whether paths within the data range should be shaded.
		/// </summary>
		/// <value>
		/// <b>true</b> to shade the  the area inside the data range; otherwise, <b>false</b>
		/// to avoid shading the area inside the data range.
		/// </value>
		[DefaultValue(false), EldevexDescription("Radar.FillArea"), NotifyParentProperty(true)]
		public bool FillArea
		{
			get
			{
				return (this.flags & GalleryKind.FillArea) != 0;
			}
			set
			{
				Set(GalleryKind.FillArea, value);
			}
		}

		/// <summary>
		/// Gets or sets a value that specifies whether the radar background is drawn as a circle instead of a polygon.
		/// </summary>
		/// <value>
		/// <b>true</b> to draw a circular background; otherwise, <b>false</b>
		/// to draw a polygonal background.
		/// </value>
		[DefaultValue(false), NotifyParentProperty(true)]
		public bool Circular
		{
			get
			{
				return (this.flags & GalleryKind.Circular) != 0;
			}
			set
			{
				Set(GalleryKind.Circular, value);
			}
		}

		/// <summary>
		/// Gets or sets a value that specifies whether all data values 
		/// within a set should be connected to form a circular figure.
		/// </summary>
		/// <value>
		/// <b>true</b> to ensure that all data values within a set are connected 
		/// to form a circular figure; otherwise, <b>false</b> to avoid closing the connections.
		/// </value>
		[DefaultValue(true), NotifyParentProperty(true)]
		public bool Closed
		{
			get
			{
				return (this.flags & GalleryKind.Closed) != 0;
			}
			set
			{
				Set(GalleryKind.Closed, value);
			}
		}

		/// <summary>
		/// Gets or sets a value that specifies whether a shadow effect is applied.
		/// </summary>
		/// <value>
		/// <b>true</b> to apply a shadow effect; otherwise, <b>false</b> to display without shadows.
		/// </value>
		[DefaultValue(false), NotifyParentProperty(true)]
		public bool Shadows
		{
			get
			{
				return (this.flags & GalleryKind.Shadows) != 0;
			}
			set
			{
				Set(GalleryKind.Shadows, value);
			}
		}

		/// <summary>
		/// Gets or sets the direction in which data is plotted.
		/// </summary>
		/// <value>
		/// <b>true</b> to display the data values clockwise; otherwise, <b>false</b>
		/// to display the data values counterclockwise.
		/// </value>
		[DefaultValue(true), NotifyParentProperty(true)]
		public bool Clockwise
		{
			get
			{
				return (this.flags & GalleryKind.Clockwise) != 0;
			}
			set
			{
				Set(GalleryKind.Clockwise, value);
			}
		}
	}

}
