/*
 * Draws a single data series as a pie or doughnut chart, places its point labels and finds which
 * slice lies under a given pixel. Paint and HitTest both start from CalculatePieArea, which
 * reserves label margins in the chart rectangle, then hands off to AdjustPieArea to shrink the
 * area further for exploded slices and 3D depth. Both therefore see the same centre and radii.
 * Options live in the PieOptions bit field and a few integer fields, which the public properties,
 * GetAttr's Reset and Serialize all read and write. Setters ask the ambient for a repaint, which
 * happens only once SetAmbient has supplied one.
 */
namespace DravoTec.NetIEClient.Galleries {
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.ComponentModel.Design.Serialization;
	using DravoTec.NetIEClient.Internal;
	using DravoTec.NetIEClient.Adornments;

	/// <summary>
	/// Pie and doughnut gallery.
	/// </summary>
	[DesignerSerializer("DravoTec.Designer.GalleryObjSerializer,DravoTec.Designer, Version=7.0.3306.26549", typeof(System.ComponentModel.Design.Serialization.CodeDomSerializer))]
	public sealed class Pie : IGalleryType
		, IGalleryTypeHitTest
		, IPersistable
		, IRequiresAmbient
		{
		/// <summary>
		/// Null until IRequiresAmbient.SetAmbient runs; while it is null, NotifyChanged and the
		/// Stacked setter skip repainting.
		/// </summary>
		IAmbient ambient;
		/// <summary>
		/// Set through GetAttr with GalleryAttribute.DesignString; when not null, ToString returns
		/// it instead of the fixed name.
		/// </summary>
		string designString;
		enum PieOptions {
			Square2 = 1,
			Shadows2 = 2,
			LabelsInside2 = 4,
			ShowLines2 = 8,
			Stacked2 = 16,
			/// <summary>
			/// 13 is 1 + 4 + 8, the sum of three of the bits above.
			/// </summary>
			Default = 13
		}
		/// <summary>
		/// Percentage of the chart width and height that label margins may take; CalculatePieArea
		/// always leaves at least (100 - value) percent for the pie.
		/// </summary>
		int maximumLabelMargin;
		PieOptions flags;
		ExplodingMode explodingMode;
		/// <summary>
		/// sliceSeparation and doughnutThickness are percentages of the radius; startAngle is in
		/// degrees; labelLineBreak is converted with LogicalToPhysical before it is used as a
		/// leader-line length.
		/// </summary>
		int sliceSeparation, doughnutThickness, labelLineBreak, startAngle;

		public Pie() {
			Reset();
		}

		/// <summary>
		/// These defaults match the defaults passed to persist.Serialize and the DefaultValue
		/// attributes, so a change here must be made in all three places.
		/// </summary>
		private void Reset() {
			maximumLabelMargin = 70;
			flags = PieOptions.Default; // square, show lines, LabelsInside
			explodingMode = ExplodingMode.None;
			sliceSeparation = 20;
			doughnutThickness = 50;
			labelLineBreak = 10;
			startAngle = 90;
		}
		/// <summary>
		/// One routine both loads and saves, depending on persist. With NotCompatible set, each
		/// option bit is stored under its own name; otherwise the whole enum is stored as "Flags".
		/// </summary>
		void IPersistable.Serialize(bool saving, IPersistBase persist) {
			if ((PersFlags.NotCompatible & persist.Flags) != 0) {
				// SerializeFlag takes the current bits and returns them with the named bit read or
				// kept, so the calls below chain through options.
				uint options = (uint)flags;
				options = AdornmentPainter.SerializeFlag(persist, "Square", options, (uint)PieOptions.Square2, true, true);
				options = AdornmentPainter.SerializeFlag(persist, "Shadows", options, (uint)PieOptions.Shadows2, false, true);
				options = AdornmentPainter.SerializeFlag(persist, "LabelsInside", options, (uint)PieOptions.LabelsInside2, true, true);
				options = AdornmentPainter.SerializeFlag(persist, "ShowLines", options, (uint)PieOptions.ShowLines2, true, true);
				options = AdornmentPainter.SerializeFlag(persist, "Stacked", options, (uint)PieOptions.Stacked2, false, true);
				flags = (PieOptions)options;
			}
			else {
				flags = (PieOptions)persist.Serialize("Flags", flags, PieOptions.Default);
			}
			persist.Serialize("MaximumLabelMargin", ref maximumLabelMargin, 70);
			persist.Serialize("SliceSeparation", ref sliceSeparation, 20);
			explodingMode = (ExplodingMode)persist.Serialize("ExplodingMode", explodingMode, ExplodingMode.None);
			persist.Serialize("DoughnutThickness", ref doughnutThickness, 50);
			persist.Serialize("LabelLineBreak", ref labelLineBreak, 10);
			persist.Serialize("StartAngle", ref startAngle, 90);
		}
		/// <summary>
		/// Empty; option defaults are restored through GetAttr with GalleryAttribute.Reset instead.
		/// </summary>
		void IGalleryType.Reset() {
		}
		int IGalleryType.GetNumSeries(int gallery) {
			return 1;
		}
		/// <summary>
		/// Returns fixed bits plus 0x2008 when Stacked is on, or 0x800000 when it is off; the
		/// Stacked setter recomputes the cached value because of this.
		/// </summary>
		GalleryProp IGalleryType.GetProperties(int gallery) {
			return (GalleryProp)(0x28020001L | (Stacked ? 0x2008L : 0x800000L));
		}
		object IGalleryType.GetAttr(int gallery, GalleryAttribute attribute, object value, PaintMarkBase paint) {
			switch (attribute) {
				case GalleryAttribute.Reset:		Reset(); return null;
				case GalleryAttribute.DesignString:	designString = value as string; return null;
				case GalleryAttribute.Highlight:	return Chart.GetPointAttributes(Gallery.Pie, value);
				// NumSeriesPaint breaks out and returns null, the same as any unlisted attribute.
				case GalleryAttribute.NumSeriesPaint: break;
			}
			return null;
		}
		/// <summary>
		/// Shrinks the area so that exploded slices still fit, takes vertical room for the 3D side
		/// wall, then recomputes the centre and radii from the final rectangle. Any incoming centre
		/// and radius values are overwritten.
		/// </summary>
		private void AdjustPieArea(PaintMarkBase paint, ref System.Drawing.Rectangle area, out int depth, ref int centerX, ref int centerY, ref int radiusX, ref int radiusY, out int separation) {
			separation = 0;
			if (paint.m_attributesThis.sliceSeparation != 0
				|| paint.IsMulti(MultiFlag.SeparateSlice)
				|| explodingMode != ExplodingMode.None) {
				// Per-point separation wins; the global sliceSeparation is used only when that is
				// zero and an exploding mode is set.
				separation = paint.m_attributesThis.sliceSeparation;
				if (separation == 0 && explodingMode != ExplodingMode.None)
					separation = sliceSeparation;

				// When slices may each have their own separation, every point is visited once to
				// find the largest, so the pie is shrunk enough for the widest explosion. After
				// the scan, the previous-point and previous-series fields are set back to -1.
				if (paint.IsMulti(MultiFlag.SeparateSlice)) {
					int points = paint.m_scaleInfo.m_data.Points;
					for (int point = 0; point < points; point++) {
						paint.BeginLoop();
						int pointSeparation = paint.m_attributesThis.sliceSeparation;
						if (pointSeparation > separation)
							separation = pointSeparation;
						paint.EndLoop(0, 1);
					}
					paint.m_previousPoint = -1;
					paint.m_previousSeries = -1;
				}

				// With radius r and separation s percent, an exploded edge reaches r + s*r/100, so
				// r is cut to half*100/(100+s). Example: width 200, s 20 gives half 100, shrink
				// 20*100/120 = 16 per side, radius 84, offset 16, and the edge lands back at 100.
				if (separation != 0) {
					int halfWidth = area.Width / 2;
					int halfHeight = area.Height / 2;
					int horizontal = separation * halfWidth / (100 + separation);
					int vertical = separation * halfHeight / (100 + separation);
					area.Inflate(-horizontal, -vertical);
				}
			}

			depth = 0;
			// The tilt comes from the 3D engine's AngleX when rotated, or 40 otherwise. It is then
			// folded into the range below 90: 200 becomes 160 and then 20, while exactly 90
			// becomes 85.
			if (paint.IsFlag(AttributesFlags.Show3D)) {
				int angle;
				if (paint.m_engine3D.Rotated)
					angle = paint.m_engine3D.AngleX;
				else
					angle = 40;

				if (angle > 180) angle = 360 - angle;
				if (angle >= 90) angle = 180 - angle;
				if (angle >= 90) angle = 85;

				// Example: height 300 and angle 40 give a totalDepth of about 133 and a depth of
				// about 44. The height drops to about 167 and the top moves down about 44, which
				// centres the remaining face.
				int totalDepth = AdornmentPainter.MulDiv(area.Height, angle, 90);
				depth = AdornmentPainter.MulDiv(area.Height / 3, angle, 90);
				area.Height -= totalDepth;
				area.Y += (totalDepth - depth) / 2;
			}

			radiusX = area.Width / 2;
			radiusY = area.Height / 2;
			centerX = (area.Left + area.Right) / 2;
			centerY = (area.Top + area.Bottom) / 2;
		}
		/// <summary>
		/// Starts from m_rcChart and, when point labels are visible, strips a margin of label size
		/// plus labelLineBreak from each side. It then squares the area if the Square bit is set
		/// and finishes with AdjustPieArea. clipArea is the chart rectangle grown by one pixel.
		/// needsClip turns true only when a margin had to be cut to respect maximumLabelMargin.
		/// </summary>
		private System.Drawing.Rectangle CalculatePieArea(PaintMarkBase paint, out PercLabelInfo labelInfo, out int centerX, out int centerY, out int radiusX, out int radiusY, out System.Drawing.Rectangle clipArea, out bool needsClip, out int depth, out int separation) {
			System.Drawing.Rectangle result = paint.m_rcChart;
			paint.InitPercentageLabel(out labelInfo);
			needsClip = false;
			clipArea = result;
			clipArea.Width += 1;
			clipArea.Height += 1;

			if (paint.m_attributesThis.pointLabels.visible) {
				int marginX = labelInfo.m_szSizeLabel.Width + this.labelLineBreak;
				int marginY = labelInfo.m_szSizeLabel.Height + this.labelLineBreak;
				// Example: width 400 and margin 70 give a minWidth of 120. A 200-pixel label plus
				// a break of 10 asks for 210 per side, leaving -20, so marginX becomes (400-120)/2
				// = 140, the width becomes 120 and clipping is switched on.
				int minWidth = result.Width * (100 - maximumLabelMargin) / 100;
				if (result.Width - marginX * 2 < minWidth) {
					marginX = (result.Width - minWidth) / 2;
					needsClip = true;
				}
				result.Width -= marginX * 2;
				result.X += marginX;

				int minHeight = result.Height * (100 - maximumLabelMargin) / 100;
				if (result.Height - marginY * 2 < minHeight) {
					marginY = (result.Height - minHeight) / 2;
					needsClip = true;
				}
				result.Height -= marginY * 2;
				result.Y += marginY;
			}
			GalleryUtils.Calc(ref result, out centerX, out centerY, out radiusX, out radiusY, (this.flags & PieOptions.Square2) != 0);
			this.AdjustPieArea(paint, ref result, out depth, ref centerX, ref centerY, ref radiusX, ref radiusY, out separation);
			return result;
		}
		/// <summary>
		/// A nonzero per-point separation is returned as is. Otherwise the exploding mode decides:
		/// All gives every point sliceSeparation, First only point 0 and Last only point count-1.
		/// Everything else gets 0. Points are data indices, not drawing order.
		/// </summary>
		private int GetSliceSeparation(int separation, int point, int count) {
			if (separation != 0)
				return separation;
			switch (this.explodingMode) {
				case ExplodingMode.All:
					return this.sliceSeparation;
				case ExplodingMode.First:
					if (point == 0)
						return this.sliceSeparation;
					break;
				case ExplodingMode.Last:
					if (point == count - 1)
						return this.sliceSeparation;
					break;
			}
			return separation;
		}
		/// <summary>
		/// Walks forward from firstPoint, drawing slices until one would end between 90 and 270
		/// degrees. It then restarts from firstPoint going backwards, so the remaining slices are
		/// drawn from the other end, and draws each point's label after its slice.
		/// </summary>
		void IGalleryType.Paint(int gallery, PaintMarkBase paint, out int numSeries, out int numValues) {
			Flag3D flags3D = Flag3D.None;
			Rectangle clipArea = new Rectangle(0, 0, 0, 0);
			bool needsClip = false;
			int leftLabelY = 0, rightLabelY = 0;

			numSeries = 1; // number of series
			numValues = 0; // number of values painted
			bool is3D = paint.IsFlag(AttributesFlags.Show3D);
			// The same three-way test appears in AdjustPieArea and HitTest; all three must stay in
			// agreement.
			bool separated = paint.m_attributesThis.sliceSeparation != 0
				|| paint.IsMulti(MultiFlag.SeparateSlice)
				|| explodingMode != ExplodingMode.None;

			PercLabelInfo labelInfo;
			int centerX, centerY, radiusX, radiusY, depth, maxSeparation;
			Rectangle pieArea = CalculatePieArea(paint, out labelInfo, out centerX, out centerY, out radiusX, out radiusY, out clipArea, out needsClip, out depth, out maxSeparation);
			// Nothing is drawn for a zero radius or a non-positive series total; numSeries stays 1
			// and numValues stays 0.
			if (radiusX == 0 || radiusY == 0 || paint.m_dTotalSeries <= 0)
				return;
			// depth can come back 0 for a very short area, and the pie is then drawn flat.
			if (depth <= 0)
				is3D = false;

			IData data = paint.m_scaleInfo.m_data;
			int points = data.Points;
			int direction = 1;
			double angle = (separated && is3D) ? -90 : -this.startAngle;
			int firstPoint = 0;
			// Only a rotated, non-exploded 3D pie is turned. The turn is expressed as a share of
			// the total, and the first point whose running sum passes the total starts the walk.
			// Example: total 100, rotation 90 and values 30, 40, 30 give running sums 55, 95, 125,
			// so firstPoint is 2 and the angle is -startAngle + 95/100*360.
			int rotation = (!separated && is3D && paint.m_engine3D.Rotated) ? paint.m_engine3D.AngleY : 0;
			if (rotation != 0) {
				double accumulated = rotation * paint.m_dTotalSeries / 360d;
				for (int point = 0; point < points; point++) {
					double value = Math.Abs(DataValues.ZeroIfHidden(data.Y[paint.m_currentSeries, point]));
					accumulated += value;
					if (accumulated > paint.m_dTotalSeries) {
						angle = -this.startAngle + (accumulated - value) / paint.m_dTotalSeries * 360d;
						firstPoint = point;
						break;
					}
				}
			}
			double initialAngle = angle;

			Rectangle holeArea;
			// Example: radiusX 100 and thickness 50 inset the hole by 50 on each side, leaving a
			// hole radius of 50.
			if (paint.m_attributesThis.gallery == Gallery.Doughnut) {
				holeArea = pieArea;
				holeArea.Inflate(-(radiusX * this.doughnutThickness / 100), -(radiusY * this.doughnutThickness / 100));
				flags3D |= Flag3D.PieHole;
			}
			else {
				holeArea = Rectangle.Empty;
			}

			Rectangle previousLabel = Rectangle.Empty;
			Rectangle labelRect = Rectangle.Empty;
			Region oldClip = null;
			Region clipRegion = null;
			// The label margins were cut short, so drawing is clipped to the chart rectangle. The
			// previous clip is restored after the loop.
			if (needsClip) {
				clipRegion = new Region(clipArea);
				oldClip = paint.m_gx.Clip;
				paint.m_gx.Clip = clipRegion;
			}

			int current = firstPoint;
			int values = paint.m_nValues;
			for (int count = 0; count < points; count++) {
				// current only ever grows by points + direction, so it stays non-negative, and the
				// modulo brings it back into 0..points-1.
				current %= points;
				paint.m_currentPoint = current;
				paint.BeginLoop();
				if (paint.m_dAcumMax > paint.m_dTotalSeries)
					paint.m_dAcumMax -= paint.m_dTotalSeries;

				double percentage = paint.m_dMarkerValue / paint.m_dTotalSeries;
				// Zero or negative values draw nothing, but they still go through BeginLoop and
				// EndLoop and count as one of the points.
				if (percentage <= 0) {
					paint.EndLoop(0, 0);
				}
				else {
					double sweep = direction * (percentage * 360d);
					double endAngle = angle + sweep;
					double middleAngle = angle + sweep / 2d;
					GeometryMath.NormalizeAngle(ref endAngle);
					GeometryMath.NormalizeAngle(ref middleAngle);

					// The triggering slice is not drawn now. count-- lets the loop run one extra
					// time, and with direction -1 the walk goes firstPoint-1, firstPoint-2 and so
					// on, ending on this slice. Because only a forward direction is tested, the
					// switch happens at most once.
					if (direction > 0 && endAngle > 90 && endAngle < 270) {
						// paint the back slices in reverse order
						direction = -1;
						current = firstPoint;
						angle = initialAngle;
						paint.m_dAcumMax = 0;
						count--;
						paint.EndLoop(0, 0);
					}
					else {
						int separation = GetSliceSeparation((int)paint.m_attributesThis.sliceSeparation, current, points);
						paint.SelectPoint(paint.m_currentSeries, current, false);
						paint.CreateGDIObjects(true);
						Rectangle sliceArea = pieArea;
						Rectangle sliceHole = holeArea;
						int offsetX = 0, offsetY = 0;
						// The slice moves along its middle angle; the vertical distance is scaled
						// to the ellipse. Example: separation 20, radiusX 100 and radiusY 50 give
						// offsets of 20 and 10.
						if (separation != 0) {
							int distance = separation * radiusX / 100;
							GeometryMath.RotatePointRounded(middleAngle, distance, distance * radiusY / radiusX, 0, 0, out offsetX, out offsetY);
							sliceArea.Offset(offsetX, offsetY);
							sliceHole.Offset(offsetX, offsetY);
						}

						if (paint.IsFlag(AttributesFlags.InternalBorder) || separated)
							flags3D |= Flag3D.InternalBorder;
						else
							flags3D &= ~Flag3D.InternalBorder;

						double sliceStart, sliceSweep, sliceMiddle;
						// On an ellipse, each circular angle is mapped with ComputeEllipseAngle. A
						// full 360 sweep is kept as is. The mapped difference can wrap, so it is
						// forced to the sign of the walking direction.
						if (radiusX == radiusY) {
							sliceSweep = sweep;
							sliceStart = angle;
							sliceMiddle = middleAngle;
						}
						else {
							sliceStart = GeometryMath.ComputeEllipseAngle(angle, radiusX, radiusY);
							if (sweep != 360d)
								sliceSweep = GeometryMath.ComputeEllipseAngle(angle + sweep, radiusX, radiusY) - sliceStart;
							else
								sliceSweep = 360d;
							if (direction < 0 && sliceSweep > 0)
								sliceSweep -= 360d;
							if (direction > 0 && sliceSweep < 0)
								sliceSweep += 360d;
							sliceMiddle = GeometryMath.ComputeEllipseAngle(middleAngle, radiusX, radiusY);
						}

						bool shadows;
						// Shadows apply only with fill mode 0 or Gradient, and only while the
						// Shadows option is on.
						if (paint.m_attributesThis.fillMode == 0 || paint.m_attributesThis.fillMode == FillMode.Gradient)
							shadows = (this.flags & PieOptions.Shadows2) != 0;
						else
							shadows = false;

						paint.m_engine3D.PieSlice(paint.m_gx, ref sliceArea, sliceStart, sliceSweep, paint.m_brushFill, paint.m_penBorder, flags3D, depth, ref sliceHole, separated, shadows);

						string label = null;
						// The percentage text can be replaced by the point-label event; a null
						// result means no label is drawn for this slice.
						if (paint.m_attributesThis.pointLabels.visible) {
							label = paint.GetPercentageLabel(labelInfo, percentage);
							label = paint.GetPointLabelFromEvent(paint.m_axisY, label, paint.m_currentSeries, paint.m_currentPoint);
						}

						if (label != null) {
							StringAlignment horizontalAlign = StringAlignment.Near;
							StringAlignment verticalAlign = StringAlignment.Near;
							int labelX = 0;
							int labelY = 0;
							bool showLines = (this.flags & PieOptions.ShowLines2) != 0;
							Size labelSize = paint.m_gx.MeasureString(label, paint.m_labelFont).ToSize();
							Pen linePen = new Pen(paint.m_attributesThis.pointLabels.textColor);
							bool placed = false;

							// Inside placement applies only to a pie without a hole and with
							// LabelsInside on. It picks the box offset from the centre by which
							// quadrants the two edge angles fall in, using both edges' tangents to
							// fit the box between them. A sweep over 270 puts the box's corner at
							// the centre.
							if (holeArea.IsEmpty && (this.flags & PieOptions.LabelsInside2) != 0) {
								double fromAngle = sliceStart;
								double toAngle = sliceStart + sliceSweep;
								GeometryMath.NormalizeAngle(ref fromAngle);
								GeometryMath.NormalizeAngle(ref toAngle);
								// In the backward pass the sweep is negative, so the edges are
								// swapped to keep fromAngle as the start in forward order.
								if (sweep < 0)
									AdornmentPainter.Swap(ref fromAngle, ref toAngle);
								double tanFrom = Math.Tan(GeometryMath.ToRadians(fromAngle));
								double tanTo = Math.Tan(GeometryMath.ToRadians(toAngle));
								double insideX, insideY;
								if (Math.Abs(sweep) > 270d) {
									insideX = insideY = 0;
								}
								else if (fromAngle >= 270d) {
									if (toAngle >= 270d) {
										insideY = (labelSize.Width * tanFrom * tanTo - labelSize.Height * tanFrom) / (tanFrom - tanTo);
										insideX = insideY / tanFrom;
									}
									else if (toAngle <= 90d) {
										insideX = labelSize.Height / (tanTo - tanFrom);
										insideY = insideX * tanFrom;
									}
									else {
										insideX = insideY = 0;
									}
								}
								else if (fromAngle <= 90d) {
									if (toAngle <= 90d) {
										insideX = (labelSize.Width * tanFrom + labelSize.Height) / (tanTo - tanFrom);
										insideY = insideX * tanTo - labelSize.Height;
									}
									else if (toAngle <= 180d) {
										insideX = -(labelSize.Width * tanFrom) / (tanFrom - tanTo);
										insideY = insideX * tanTo;
									}
									else {
										insideX = -labelSize.Width;
										insideY = 0;
									}
								}
								else if (fromAngle <= 180d) {
									if (toAngle <= 180d) {
										insideX = (labelSize.Height - labelSize.Width * tanFrom) / (tanFrom - tanTo);
										insideY = insideX * tanTo;
									}
									else if (toAngle <= 270d) {
										insideY = -(labelSize.Height * tanTo) / (tanTo - tanFrom);
										insideX = insideY / tanTo - labelSize.Width;
									}
									else {
										insideX = -labelSize.Width;
										insideY = -labelSize.Height;
									}
								}
								else {
									if (toAngle <= 180d) {
										insideX = 0;
										insideY = -labelSize.Height;
									}
									else {
										insideY = -((labelSize.Width * tanFrom + labelSize.Height) * tanTo) / (tanTo - tanFrom);
										insideX = (insideY + labelSize.Height) / tanFrom;
									}
								}

								labelRect.X = (int)insideX + centerX + offsetX;
								labelRect.Y = (int)insideY + centerY + offsetY;
								labelRect.Size = labelSize;
								// When the box cannot be fitted into the slice, placed stays false
								// and the label falls through to outside placement.
								if (GeometryMath.AdjustRectangleOverlap(ref labelRect, ref sliceArea, GeometryMath.ToRadians(sliceMiddle))) {
									labelX = labelRect.X;
									labelY = labelRect.Y;
									placed = true;
								}
							}

							if (!placed) {
								// Slices whose middle angle lies strictly between 90 and 270 put
								// their labels to the left of the pie.
								bool leftSide = middleAngle > 90d && middleAngle < 270d;
								// Labels form a column on each side, placed past the pie edge by
								// the break length and the largest separation. leftLabelY and
								// rightLabelY hold the bottom of the last label in each column, so
								// the next label never starts above it.
								if (showLines) {
									int lineBreak = paint.m_scaleInfo.LogicalToPhysical(this.labelLineBreak);
									int lineBreakY = radiusY * lineBreak / radiusX;
									int side = middleAngle > 180d ? 1 : -1;
									verticalAlign = StringAlignment.Center;
									int edge;
									if (leftSide) {
										horizontalAlign = StringAlignment.Far;
										labelX = pieArea.Left - lineBreak - maxSeparation;
										labelY = leftLabelY;
										edge = pieArea.Left;
									}
									else {
										horizontalAlign = StringAlignment.Near;
										labelX = pieArea.Right + lineBreak + maxSeparation;
										labelY = rightLabelY;
										edge = pieArea.Right;
									}

									int innerX, innerY, outerX, outerY;
									// The inner point is lineBreak inside the rim and the outer
									// point lineBreak outside it, both moved with the exploded
									// slice.
									GeometryMath.RotatePointRounded(middleAngle, radiusX - lineBreak, radiusY - lineBreakY, centerX + offsetX, centerY + offsetY, out innerX, out innerY);
									GeometryMath.RotatePointRounded(middleAngle, radiusX + lineBreak, radiusY + lineBreakY, centerX + offsetX, centerY + offsetY, out outerX, out outerY);
									// The natural spot is above the next free row in the column,
									// so the label is pushed down and the leader line bends.
									if (outerY < labelY) {
										int bendX, bendY;
										GeometryMath.RotatePointRounded(middleAngle, radiusX + 2, radiusY + 2, centerX, centerY, out bendX, out bendY);
										if (side * labelY >= side * bendY) {
											paint.m_gx.DrawLine(linePen, innerX, innerY, bendX, bendY);
											// A label no more than a third of its height below the
											// bend gets one horizontal line. Otherwise the line
											// runs along to the pie edge and then slants to the
											// label.
											if (labelY - bendY <= labelSize.Height / 3) {
												paint.m_gx.DrawLine(linePen, bendX, bendY, labelX, bendY);
											}
											else {
												paint.m_gx.DrawLine(linePen, bendX, bendY, edge, bendY);
												paint.m_gx.DrawLine(linePen, edge, bendY, labelX, labelY);
											}
										}
										else {
											int crossX, crossY;
											// With outerY equal to centerY, the y-based formula
											// would divide by zero, so the ray is cut at the
											// label's x instead; the crossing is then held to the
											// pie edge.
											if (outerY == centerY) {
												crossY = (labelX - centerX) * (outerY - centerY) / (outerX - centerX) + centerY;
												crossX = labelX;
											}
											else {
												crossX = (labelY - centerY) * (outerX - centerX) / (outerY - centerY) + centerX;
												crossY = labelY;
											}
											if (leftSide ? crossX < edge : crossX > edge) {
												crossX = edge;
												crossY = (crossX - centerX) * (outerY - centerY) / (outerX - centerX) + centerY;
											}
											paint.m_gx.DrawLine(linePen, innerX, innerY, crossX, crossY);
											paint.m_gx.DrawLine(linePen, crossX, crossY, labelX, labelY);
										}
									}
									else {
										// The natural spot is free, so the label sits level with
										// the outer point and the lines run straight out.
										labelY = outerY;
										paint.m_gx.DrawLine(linePen, innerX, innerY, outerX, outerY);
										paint.m_gx.DrawLine(linePen, outerX, outerY, labelX, labelY);
									}

									if (leftSide)
										leftLabelY = labelY + labelSize.Height;
									else
										rightLabelY = labelY + labelSize.Height;
								}
								else {
									// Without lines, the rim point anchors the label, and the
									// alignment makes the box extend away from the pie.
									GeometryMath.RotatePointRounded(middleAngle, radiusX, radiusY, centerX + offsetX, centerY + offsetY, out labelX, out labelY);
									labelRect.Size = labelSize;
									if (leftSide) {
										horizontalAlign = StringAlignment.Far;
										labelRect.X = labelX - labelSize.Width;
									}
									else {
										horizontalAlign = StringAlignment.Near;
										labelRect.X = labelX;
									}
									if (middleAngle > 180d) {
										verticalAlign = StringAlignment.Far;
										labelRect.Y = labelY - labelSize.Height;
									}
									else {
										verticalAlign = StringAlignment.Near;
										labelRect.Y = labelY;
									}
									// In 3D, labels on the lower half are moved below the side
									// wall, which is depth pixels tall.
									if (is3D && middleAngle < 180d) {
										labelRect.Y += depth + 1;
										labelY += depth + 1;
									}

									// Only the label placed just before is checked. An overlapping
									// box is pushed by the overlap plus one pixel, in a direction
									// chosen by the 90-degree sector around its middle angle.
									Rectangle overlap = Rectangle.Intersect(previousLabel, labelRect);
									if (!overlap.IsEmpty) {
										int shift;
										if (middleAngle >= 45d && middleAngle < 135d) {
											shift = Math.Abs(previousLabel.Bottom - labelRect.Top) + 1;
											labelY += shift;
											labelRect.Y += shift;
										}
										else if (middleAngle >= 135d && middleAngle < 225d) {
											shift = Math.Abs(previousLabel.Left - labelRect.Right) + 1;
											labelX -= shift;
											labelRect.X -= shift;
										}
										else if (middleAngle >= 225d && middleAngle < 315d) {
											shift = Math.Abs(previousLabel.Top - labelRect.Bottom) + 1;
											labelY -= shift;
											labelRect.Y -= shift;
										}
										else {
											shift = Math.Abs(previousLabel.Right - labelRect.Left) + 1;
											labelX += shift;
											labelRect.X += shift;
										}
									}
									previousLabel = labelRect;
								}
							}

							linePen.Dispose();
							DrawTextStyles style = DrawTextStyles.None;
							if (paint.m_attributesThis.pointLabels.richText)
								style = DrawTextStyles.RichText;
							DrawText drawText = new DrawText(paint.m_attributesThis.pointLabels.textColor, horizontalAlign, verticalAlign, style);
							paint.PaintPointLabel(drawText, label, new Point(labelX, labelY));
							drawText.Dispose();
						}

						// The sweep is signed, so the angle moves backwards in the reverse pass.
						angle += sweep;
						paint.EndLoop(0, 0);
					}
				}
				current += points + direction;
			}

			if (clipRegion != null) {
				paint.m_gx.Clip = oldClip;
				clipRegion.Dispose();
			}
			// Each slice's EndLoop has used up a value already; the pie takes one value a point.
			paint.m_nValues = values - (points - 1);
			paint.m_currentPoint = paint.m_lastPoint;
		}
		/// <summary>
		/// Rebuilds the pie geometry with CalculatePieArea and measures the click's distance and
		/// its angle, with y flipped and both axes divided by the radii so an ellipse compares like
		/// a circle. It then walks slice boundaries down from the start angle until one passes the
		/// click angle, and checks only that slice's radial band.
		/// </summary>
		bool IGalleryTypeHitTest.HitTest(int gallery, PaintMarkBase paint, int x, int y, out IUIObject obj) {
			obj = null;
			if (paint.m_dTotalSeries == 0) {
				return false;
			}

			bool show3D = paint.IsFlag(AttributesFlags.Show3D);
			PercLabelInfo labelInfo;
			int centerX;
			int centerY;
			int radiusX;
			int radiusY;
			Rectangle clipArea;
			bool needsClip;
			int depth;
			int maxSeparation;
			CalculatePieArea(paint, out labelInfo, out centerX, out centerY, out radiusX, out radiusY, out clipArea, out needsClip, out depth, out maxSeparation);
			if (radiusX == 0 || radiusY == 0)
				return false;

			bool separated = paint.m_attributesThis.sliceSeparation != 0
				|| paint.IsMulti(MultiFlag.SeparateSlice)
				|| explodingMode != ExplodingMode.None;
			int deltaY = centerY - y;
			int deltaX = x - centerX;
			int distance = (int)Math.Sqrt((double)(deltaX * deltaX) + (double)(deltaY * deltaY));
			double angle = GeometryMath.Atan2Degrees((double)deltaX / (double)radiusX, (double)deltaY / (double)radiusY);
			GeometryMath.NormalizeAngle(ref angle);
			IData data = paint.m_scaleInfo.m_data;

			int rotation = (!separated && show3D && paint.m_engine3D.Rotated) ? paint.m_engine3D.AngleY : 0;
			double sliceAngle = this.startAngle - rotation;
			GeometryMath.NormalizeAngle(ref sliceAngle);

			int point = 0;
			// A click angle past the start means the slice wraps below 0. The walk finds the slice
			// that crosses 0, restores its start and adds a full turn. Example: start 90 and
			// shares of 90, 90 and 180 give 360 for point 1, so an angle of 200 then matches point
			// 2, which spans 270 to 90.
			if (angle > sliceAngle) {
				while (sliceAngle >= 0) {
					sliceAngle -= Math.Abs(DataValues.ZeroIfHidden(data.Y[paint.m_currentSeries, point]) / paint.m_dTotalSeries * 360d);
					point++;
				}
				point--;
				sliceAngle += Math.Abs(DataValues.ZeroIfHidden(data.Y[paint.m_currentSeries, point]) / paint.m_dTotalSeries * 360d);
				sliceAngle += 360d;
			}

			for (; point < data.Points; point++) {
				double value = DataValues.ZeroIfHidden(data.Y[paint.m_currentSeries, point]);
				sliceAngle -= Math.Abs(value / paint.m_dTotalSeries * 360d);
				if (sliceAngle < angle) {
					int outerRadius = 0;
					int innerRadius = 0;
					int offsetX = 0;
					int offsetY = 0;
					paint.SelectPoint(paint.m_currentSeries, point, false);
					// An exploded slice is tested as a ring from its offset out to radius plus
					// offset, in the click's direction. Gallery 13 also adds the doughnut hole to
					// the inner bound.
					int separation = GetSliceSeparation((int)paint.m_attributesThis.sliceSeparation, point, data.Points);
					if (separation != 0) {
						offsetX = separation * radiusX / 100;
						offsetY = separation * radiusY / 100;
					}

					int edgeX, edgeY;
					GeometryMath.RotatePointRounded(angle, radiusX + offsetX, radiusY + offsetY, 0, 0, out edgeX, out edgeY);
					outerRadius = (int)Math.Sqrt((double)(edgeX * edgeX + edgeY * edgeY));
					if (gallery == 13) {
						offsetX += radiusX * this.doughnutThickness / 100;
						offsetY += radiusY * this.doughnutThickness / 100;
					}
					if (offsetX != 0 || offsetY != 0) {
						int innerX, innerY;
						GeometryMath.RotatePointRounded(angle, offsetX, offsetY, 0, 0, out innerX, out innerY);
						innerRadius = (int)Math.Sqrt((double)(innerX * innerX + innerY * innerY));
					}

					if (distance <= outerRadius && distance >= innerRadius) {
						paint.m_currentPoint = point;
						return true;
					}
					// For 3D, a click outside the ring at 180 degrees or more still selects the
					// point, and the result depends on comparing the vertical offset with depth.
					if (paint.IsFlag(AttributesFlags.Show3D) && angle >= 180d) {
						paint.m_currentPoint = point;
						return y + (edgeY - centerY) <= depth;
					}
					return false;
				}
			}
			return false;
		}
		void IRequiresAmbient.SetAmbient(IAmbient ambient) {
			this.ambient = ambient;
		}
		/// <summary>
		/// Asks for the standard repaint; nothing happens before SetAmbient has been called.
		/// </summary>
		private void NotifyChanged() {
			if (ambient != null) {
				ambient.Repaint((RepaintFlags)0x1000020);
			}
		}
		/// <summary>
		/// Sets or clears one option bit and then requests a repaint.
		/// </summary>
		private void SetOption(PieOptions option, bool value) {
			if (value)
				this.flags |= option;
			else
				this.flags &= ~option;
			NotifyChanged();
		}
		public override string ToString() {
			if (designString != null) {
				return designString;
			}
			return "Pie/Doughnut";
		}
		[NotifyParentProperty(true)]
		[EldevexDescription("Pie.MaximumLabelMargin")]
		[DefaultValue(70)]
		public int MaximumLabelMargin {
			get {
				return maximumLabelMargin;
			}
			set {
				// Values are clamped, so 150 is stored as 100 and -5 as 0.
				maximumLabelMargin = Math.Max(0, Math.Min(value, 100));
			}
		}
		[NotifyParentProperty(true)]
		[EldevexDescription("Pie.Square")]
		[DefaultValue(true)]
		public bool Square {
			get {
				return (this.flags & PieOptions.Square2) != 0;
			}
			set {
				SetOption(PieOptions.Square2, value);
			}
		}
		[EldevexDescription("Pie.Shadows")]
		[NotifyParentProperty(true)]
		[DefaultValue(false)]
		public bool Shadows {
			get {
				return (this.flags & PieOptions.Shadows2) != 0;
			}
			set {
				SetOption(PieOptions.Shadows2, value);
			}
		}
		[DefaultValue(true)]
		[EldevexDescription("Pie.LabelsInside")]
		[NotifyParentProperty(true)]
		public bool LabelsInside {
			get {
				return (this.flags & PieOptions.LabelsInside2) != 0;
			}
			set {
				SetOption(PieOptions.LabelsInside2, value);
			}
		}
		[EldevexDescription("Pie.ShowLines")]
		[NotifyParentProperty(true)]
		[DefaultValue(true)]
		public bool ShowLines {
			get {
				return (this.flags & PieOptions.ShowLines2) != 0;
			}
			set {
				SetOption(PieOptions.ShowLines2, value);
			}
		}
		[DefaultValue(ExplodingMode.None)]
		[NotifyParentProperty(true)]
		[EldevexDescription("Pie.ExplodingMode")]
		public ExplodingMode ExplodingMode {
			get {
				return this.explodingMode;
			}
			set {
				this.explodingMode = value;
				NotifyChanged();
			}
		}
		[DefaultValue(20)]
		[EldevexDescription("Pie.SliceSeparation")]
		[NotifyParentProperty(true)]
		public int SliceSeparation {
			get {
				return this.sliceSeparation;
			}
			set {
				this.sliceSeparation = value;
				NotifyChanged();
			}
		}
		[DefaultValue(false)]
		[EldevexDescription("Pie.Stacked")]
		[NotifyParentProperty(true)]
		public bool Stacked {
			get {
				return (this.flags & PieOptions.Stacked2) != 0;
			}
			set {
				// SetOption has already repainted. Because Stacked changes the bits GetProperties
				// returns, the cached typeProp in the global attributes is recomputed from the
				// active gallery before a second repaint with wider flags.
				SetOption(PieOptions.Stacked2, value);
				if (ambient != null) {
					AttributesBase attributes = ambient.GlobalAttributes;
					attributes.typeProp = attributes.galleryType.GetProperties((int)attributes.gallery);
					ambient.Repaint((RepaintFlags)0x1000030);
				}
			}
		}
		[EldevexDescription("Pie.DoughnutThickness")]
		[NotifyParentProperty(true)]
		[DefaultValue(50)]
		public int DoughnutThickness {
			get {
				return this.doughnutThickness;
			}
			set {
				// Clamped to 0..100; 100 insets the hole by the whole radius.
				this.doughnutThickness = Math.Max(0, Math.Min(value, 100));
				NotifyChanged();
			}
		}
		[EldevexDescription("Pie.LabelLineBreak")]
		[DefaultValue(10)]
		[NotifyParentProperty(true)]
		public int LabelLineBreak {
			get {
				return this.labelLineBreak;
			}
			set {
				this.labelLineBreak = value;
				NotifyChanged();
			}
		}
		[NotifyParentProperty(true)]
		[DefaultValue(90)]
		[EldevexDescription("Pie.StartAngle")]
		public int StartAngle {
			get {
				return this.startAngle;
			}
			set {
				// Paint uses the negated value as its first angle, while HitTest uses it directly.
				this.startAngle = value;
				NotifyChanged();
			}
		}
	}
}
