/*
 * Draws an axis's decorations (tick marks, grid lines, custom grid lines, title, sections and
 * server map areas) in flat or 3D mode, and hit-tests the axis by running its paint path in
 * detection mode. Tick helpers branch on the Show3D flag and pass 3D drawing to the engine.
 * AxisPaintInfo is passed by ref so helpers can set bits in axisPaintRet, which HitTest reads back
 * as Detected, After or Before. The rest swaps or clears label collections and stores Min, turning
 * AutoScale on or off.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Internal.Highlight;

namespace DravoTec.NetIEClient
{
	public abstract partial class Axis : AxisSectionBase
	{
		/// <summary>
		/// Draws one tick at a vertical pixel position. Example with xyAxis=100, tickLength=5,
		/// iDir=0: Inside spans 100→105, Outside 95→100, and any other mark 95→105. The grid line
		/// is drawn after the tick.
		/// </summary>
		private static void PaintTickY(SeriesPaintMark paint, ref AxisPaintInfo info, int position, ref SectionAttributes attributes, int tickLength)
		{
			if (paint.IsFlag(AttributesFlags.Show3D)) {
				PaintTickY3D(paint, attributes.penGrid, position, attributes.showGrid, ref info, tickLength);
				return;
			}

			if (attributes.tickMark != TickMark.None) {
				paint.m_gx.DrawLine(attributes.penGrid,
					attributes.tickMark == TickMark.Inside ? info.xyAxis + info.iDir : info.xyAxis - tickLength + info.iDir, position,
					attributes.tickMark != TickMark.Outside ? info.xyAxis + tickLength + info.iDir : info.xyAxis, position);
			}

			if (attributes.showGrid)
				paint.DrawDepthLine(attributes.penGrid, position, true);
		}

		/// <summary>
		/// Mirror of PaintTickY for a horizontal axis, with direction flipped. Inside runs from
		/// xyAxis-iDir toward smaller Y, Outside from xyAxis+tickLength-iDir back to xyAxis.
		/// </summary>
		private static void PaintTickX(SeriesPaintMark paint, ref AxisPaintInfo info, int position, ref SectionAttributes attributes, int tickLength)
		{
			if (paint.IsFlag(AttributesFlags.Show3D)) {
				PaintTickX3D(paint, attributes.penGrid, position, attributes.showGrid, ref info, tickLength);
				return;
			}

			if (attributes.tickMark != TickMark.None) {
				paint.m_gx.DrawLine(attributes.penGrid,
					position, attributes.tickMark == TickMark.Inside ? info.xyAxis - info.iDir : info.xyAxis + tickLength - info.iDir,
					position, attributes.tickMark != TickMark.Outside ? info.xyAxis - tickLength - info.iDir : info.xyAxis);
			}

			if (attributes.showGrid)
				paint.DrawVerticalDepthLine(attributes.penGrid, position, true);
		}

		/// <summary>
		/// A nonzero nWall replaces tickLength. When the axis sits at wall depth, the tick runs
		/// along Z from the wall by m_zSig*tickLength, one pixel left of the axis. Otherwise it
		/// runs along X by m_x3DSig*(tickLength-1).
		/// </summary>
		private static void PaintTickY3D(SeriesPaintMark paint, Pen pen, int position, bool showGrid, ref AxisPaintInfo info, int tickLength)
		{
			if (showGrid)
				paint.DrawDepthLine(pen, position, info.back);

			ScaleInfoBase scale = paint.m_scaleInfo;
			if (info.nWall != 0)
				tickLength = info.nWall;

			if ((info.zAxis == scale.m_zWall) && (info.nWall != 0)) {
				paint.m_engine3D.DrawLine(paint.m_gx, pen, info.xyAxis - 1, position, scale.m_zWall, info.xyAxis - 1, position, scale.m_zWall + scale.m_zSig * tickLength);
				return;
			}

			paint.m_engine3D.DrawLine(paint.m_gx, pen, info.xyAxis, position, info.zAxis, info.xyAxis + scale.m_x3DSig * (tickLength - 1), position, info.zAxis);
		}

		/// <summary>
		/// Uses the same wall and length rules as PaintTickY3D, but along Y.
		/// </summary>
		private static void PaintTickX3D(SeriesPaintMark paint, Pen pen, int position, bool showGrid, ref AxisPaintInfo info, int tickLength)
		{
			ScaleInfoBase scale = paint.m_scaleInfo;
			if (info.nWall != 0)
				tickLength = info.nWall;

			// Without a floor no tick is drawn; only the grid line from the chart bottom to top-1
			// at wall depth.
			if (!scale.HasFloor) {
				if (showGrid)
					paint.m_engine3D.DrawLine(paint.m_gx, pen, position, scale.m_rcChart.bottom, scale.m_zWall, position, scale.m_rcChart.top - 1, scale.m_zWall);
				return;
			}

			if (showGrid)
				paint.DrawVerticalDepthLine(pen, position, info.back);

			if ((info.zAxis == scale.m_zWall) && (info.nWall != 0)) {
				paint.m_engine3D.DrawLine(paint.m_gx, pen, position, info.xyAxis + 1, scale.m_zWall, position, info.xyAxis + 1, scale.m_zWall + scale.m_zSig * tickLength);
				return;
			}

			paint.m_engine3D.DrawLine(paint.m_gx, pen, position, info.xyAxis, info.zAxis, position, info.xyAxis + tickLength - 1, info.zAxis);
		}

		/// <summary>
		/// Skipped while detecting. The Before bit picks which pass the custom grid items draw in,
		/// and CustomGrid|After are then reported back to the caller.
		/// </summary>
		private void PaintCustomGrid(SeriesPaintMark paint, AxisPaint axisPaint, ref AxisPaintInfo info)
		{
			if (paint.m_bDetecting)
				return;

			if ((customGridLines != null) && ((axisPaint & AxisPaint.CustomGrid) != 0)) {
				customGridLines.ApplyToItems(paint, this, (axisPaint & AxisPaint.Before) != 0);
				info.axisPaintRet |= AxisPaint.CustomGrid | AxisPaint.After;
			}
		}

		/// <summary>
		/// While detecting, the title area is filled black instead of drawn so DetectCheck can test
		/// it. A hit sets After, which HitTest maps to the title, unless the DetectArea style
		/// clears it again.
		/// </summary>
		private void PaintTitle(SeriesPaintMark paint, Rectangle rc, ref AxisPaintInfo info, HighlightState highlight)
		{
			if (title == null)
				return;

			Rectangle rcTitle = GetTitleRect(paint, rc, ref info);
			if (!paint.m_bDetecting) {
				title.DrawTitle(paint, null, ref rcTitle, false, highlight);
				return;
			}

			paint.m_gx.FillRectangle(Brushes.Black, rcTitle);
			if (paint.DetectCheck()) {
				info.axisPaintRet |= AxisPaint.After;
				if ((styles & AxisStyles.DetectArea) != 0)
					info.axisPaintRet &= ~AxisPaint.After;
			}
		}

		/// <summary>
		/// The secondary axis is first shifted right and up by m_zDesp. Horizontal example:
		/// Bottom=200, sizeTitle=20, nSeparation=4 gives a primary title at Y=177, height 20.
		/// </summary>
		private static Rectangle GetTitleRect(SeriesPaintMark paint, Rectangle rc, ref AxisPaintInfo info)
		{
			ScaleInfoBase scale = paint.m_scaleInfo;
			if (info.bAxis2)
				rc.Offset(scale.m_zDesp, -scale.m_zDesp);

			if (info.bHorz) {
				if (info.bAxis2)
					rc.Y += info.nSeparation;
				else
					rc.Y = rc.Bottom - info.sizeTitle - info.nSeparation + 1;
				rc.Height = info.sizeTitle;
				return rc;
			}

			// For a vertical 3D axis, the title's top and bottom are projected at the axis depth
			// so the title height follows the projected axis. X is still adjusted below.
			if (paint.IsFlag(AttributesFlags.Show3D)) {
				int width = rc.Width;
				rc.Width = info.sizeTitle;
				if (info.bAxis2) {
					rc.X = info.xyAxis;
					Point3D top = new Point3D(rc.X, rc.Y, info.zAxis);
					Point3D bottom = new Point3D(rc.X, rc.Bottom, info.zAxis);
					Point ptTop = paint.m_engine3D.Project(ref top);
					Point ptBottom = paint.m_engine3D.Project(ref bottom);
					rc.X = ptTop.X + width - rc.Width;
					rc.Y = ptTop.Y;
					rc.Height = ptBottom.Y - ptTop.Y;
				} else {
					rc.X = info.xyAxis - width;
					Point3D top = new Point3D(rc.X + width, rc.Y, info.zAxis);
					Point3D bottom = new Point3D(rc.X + width, rc.Bottom, info.zAxis);
					Point ptTop = paint.m_engine3D.Project(ref top);
					Point ptBottom = paint.m_engine3D.Project(ref bottom);
					rc.X = ptTop.X - width;
					rc.Y = ptTop.Y;
					rc.Height = ptBottom.Y - ptTop.Y;
				}
			}

			// For a flat secondary axis with X=0, Width=300, sizeTitle=20, nSeparation=4, this
			// gives X=277. In 3D the width is already sizeTitle, so this only shifts X by
			// 1-nSeparation.
			if (info.bAxis2)
				rc.X = rc.Right - info.sizeTitle - info.nSeparation + 1;
			else
				rc.X += info.nSeparation;
			rc.Width = info.sizeTitle;
			return rc;
		}

		private void UpdateTitleDock(ScaleInfoBase scale)
		{
			if (title == null)
				return;

			// Option4 is cleared while Dock changes and set again after. Vertical axes dock Left
			// on either side.
			title.Flags &= ~RenderFlags.Option4;
			if (IsFarSide(scale))
				title.Dock = IsHorizontal(scale) ? DockArea.Top : DockArea.Left;
			else
				title.Dock = IsHorizontal(scale) ? DockArea.Bottom : DockArea.Left;
			title.Flags |= RenderFlags.Option4;
		}

		/// <summary>
		/// Nothing is drawn while detecting or when there are no sections. Each section paints with
		/// its primary highlight state.
		/// </summary>
		internal void PaintSections(SeriesPaintMark paint)
		{
			if ((sections == null) || paint.m_bDetecting)
				return;

			foreach (AxisSection section in sections) {
				HighlightState state, secondaryState;
				section.GetHighlightStates(paint, out state, out secondaryState);
				section.PaintSection(paint, this, state);
			}
		}

		/// <summary>
		/// Calls to this method compile only when the SERVER symbol is defined. Each shape is drawn
		/// with CurrentObject set to this axis and reset to null afterwards.
		/// </summary>
		[Conditional("SERVER")]
		private void PaintMapAreas(SeriesPaintMark paint, Rectangle[] rects, ref AxisPaintInfo info)
		{
			IGraphicsEx gx = paint.m_gx;
			// With no sections, the whole axis bounds become one transparent area. In 3D its four
			// corners are projected at the axis depth.
			if ((sections == null) || (sections.Count == 0)) {
				gx.CurrentObject = this;
				if (paint.IsFlag(AttributesFlags.Show3D)) {
					Point3D[] corners = new Point3D[4];
					corners[0] = new Point3D(bounds.X, bounds.Y, info.zAxis);
					corners[1] = new Point3D(bounds.Right, bounds.Y, info.zAxis);
					corners[2] = new Point3D(bounds.Right, bounds.Bottom, info.zAxis);
					corners[3] = new Point3D(bounds.X, bounds.Bottom, info.zAxis);
					paint.m_engine3D.Polygon3D(paint.m_gx, corners, 4, Brushes.Transparent, null);
				} else
					gx.FillRectangle(Brushes.Transparent, bounds);
				gx.CurrentObject = null;
			}

			if (info.scrollBarVisible) {
				gx.CurrentObject = this;
				PaintAxis(paint, rects[5], ref info);
				gx.CurrentObject = null;
			}
		}

		/// <summary>
		/// Runs PaintAxis in detection mode with every part enabled and turns the result into the
		/// object that was hit.
		/// </summary>
		internal IUIObject HitTest(SeriesPaintMark paint, int x, int y, Rectangle[] rects, ref RepaintFlags flags, bool customGridOnly)
		{
			// Reset on each call so a flag from an earlier hit does not carry over.
			isHitTarget = false;
			if (customGridOnly) {
				if (customGridLines == null)
					return null;
				return customGridLines.HitTest(paint, this, false);
			}

			AxisSection section;
			AxisPaint result = PaintAxis(paint, rects, ref flags,
				AxisPaint.Axis | AxisPaint.Grid | AxisPaint.Labels | AxisPaint.Title | AxisPaint.CustomGrid | AxisPaint.Before, out section);

			if ((result & AxisPaint.Detected) != 0) {
				// The hit pixel becomes a value, lowered by 0.5 when scrolling is on for this data
				// mode.
				int pixel = IsHorizontal(paint.m_scaleInfo) ? x : y;
				double value = PixelToValue(pixel);
				if (IsScrollEnabledFor(paint.m_scaleInfo.m_bUseXData))
					value -= 0.5;

				double step = (minorStep != 0) ? minorStep : this.step;
				// Snaps down to a step multiple from dataMin, kept only if it maps to the same
				// pixel. Example: dataMin=0, step=10, value=23.7 gives 20. The int cast truncates
				// toward zero.
				double snapped = (int)((value - dataMin) / step);
				snapped *= step;
				snapped += dataMin;
				if (ValueToPixel(snapped) == pixel)
					value = snapped;

				hitContext = value;
				if (section == null)
					return this;
				return section;
			}

			// After with no Detected bit means the title was hit.
			if ((result & AxisPaint.After) != 0)
				return title;

			// Before with no detection marks isHitTarget, so the caller can tell this hit apart from a hit
			// on a value.
			if ((result & AxisPaint.Before) != 0) {
				isHitTarget = true;
				return this;
			}

			return null;
		}

		internal double ValidatedMin
		{
			get { return dataMin; }
		}

		internal double ValidatedMax
		{
			get { return baseValue; }
		}

		/// <summary>
		/// Holds the value stored by the last HitTest that detected the axis or a section.
		/// </summary>
		internal double LastHitValue
		{
			get { return hitContext; }
		}

		/// <summary>
		/// Swaps collections: the axis keeps the passed ones, and the caller gets what Labels and
		/// KeyLabels returned before the swap.
		/// </summary>
		internal void SaveLabels(ref ILabelCollection labels, ref ILabelCollection keyLabels)
		{
			ILabelCollection newLabels = labels;
			ILabelCollection newKeyLabels = keyLabels;
			labels = Labels;
			keyLabels = KeyLabels;
			labelCollection = newLabels;
			keyLabelCollection = newKeyLabels;
		}

		internal void DisposeSections()
		{
			if (sections != null) {
				((IDisposable)sections).Dispose();
				// Set to null so a second call does nothing and PaintSections then skips drawing.
				sections = null;
			}
		}

		internal bool YAxis
		{
			get { return isVertical; }
		}

		internal void ClearLabels()
		{
			if (labelCollection != null) {
				labelCollection.Clear();
				labelCollection = null;
			}

			if (keyLabelCollection != null) {
				keyLabelCollection.Clear();
				keyLabelCollection = null;
			}

			RepaintFlags flags = RepaintFlags.Labels;
			// Axes with scrolling enabled also ask for layout, scroll bar and scale repaints.
			if (IsScrollEnabled())
				flags |= RepaintFlags.Layout | RepaintFlags.ScrollBar | RepaintFlags.Scale;
			Repaint(flags);
		}

		/// <summary>
		/// double.MaxValue and double.MinValue both mean the limit is unset.
		/// </summary>
		private static bool IsLimitSet(double value)
		{
			return (value != double.MaxValue) && (value != double.MinValue);
		}

		/// <summary>
		/// The minimum value to be used for this axis.
		/// </summary>
		/// <remarks>
		/// Setting this property to a value sets the AutoScale property to false. Setting this property
		/// to double.MaxValue or double.MinValue sets the AutoScale property to true.
		/// </remarks>
		[NotifyParentProperty(true), RefreshProperties(RefreshProperties.All), EldevexDescription("Axis.Min")]
		[TypeConverter(typeof(MinMaxConverter))]
		public double Min
		{
			get 
			{
				return minValue;
			}
			set
			{
				// Either extreme stores double.MaxValue, so after setting double.MinValue this
				// getter returns double.MaxValue. RepaintAll runs every time, and design mode also
				// repaints properties.
				if (IsLimitSet(value)) {
					minValue = value;
					styles &= ~AxisStyles.AutoScale;
				}  // if
				else {
					minValue = double.MaxValue;
					styles |= AxisStyles.AutoScale;
				}

				if ((Ambient != null) && Ambient.DesignMode)
					Repaint(RepaintFlags.Properties);

				RepaintAll();
			}
		}
	}
}
