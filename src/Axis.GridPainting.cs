/*
 * Paints one axis's ticks, grid lines, interlaced bands and tick labels. PaintAxis sets edge rules
 * and label gaps from the orientation and repaint flags. It then walks values from min to max,
 * first with the minor step when it differs from the major step and then with the major step. It
 * can clamp the last step onto an end and, when ShouldBreakAtZero holds, walk back down below
 * zero. Each step resolves section attributes, paints the tick through PaintTickX or PaintTickY,
 * and passes labels to PaintTickLabel, which shares lastPixel, lastLabelPixel and
 * info.lastLabelIndex with the walk.
 */
using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Internal.Highlight;
using System;
using System.Drawing;

namespace DravoTec.NetIEClient
{
  public abstract partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, IScrollBarContainer, IUIObjPaint, IUIObjectTrack, IHighlightObject, IRequiresAmbient, IRequiresIndex, IDisposable
  {
    private void PaintAxis(PaintMarkBase paintMarkBase, Rectangle[] rectangles, RepaintFlags repaintFlags, AxisPaint axisPaint, ref SectionAttributes attributes, ref AxisPaintInfo info, double min, double max)
    {
      // The mark must be a SeriesPaintMark; its graphics, scale info and flags drive the whole
      // walk.
      SeriesPaintMark paintMark = paintMarkBase as SeriesPaintMark;
      IGraphicsEx graphicsEx = paintMark.m_gx;
      ScaleInfoBase scaleInfo = paintMark.m_scaleInfo;
      bool show3D = paintMark.IsFlag(AttributesFlags.Show3D);
      // Saved so dashed lines can switch smoothing off per tick and restore it afterwards.
      SmoothFlags smoothFlags = graphicsEx.Smooth;
      // lowEdge lets a tick sit on the low edge of the rectangle (left, or bottom); highEdge does
      // the same for the right or top edge.
      bool lowEdge;
      if (paintMark.m_axesStyle == AxesStyle.None)
        lowEdge = true;
      else if (show3D)
        lowEdge = paintMark.m_axesStyle == AxesStyle.Math;
      else
        lowEdge = false;
      int x = 0;
      int y = 0;
      if (info.bHorz)
      {
        // The repaint flag bit for this axis position also opens the low edge.
        if (((int) repaintFlags & (info.bAxis2 ? 2 : 8)) != 0)
          lowEdge = true;
        y = info.xyAxis;
        info.yGap = info.nGap;
        // In 3D, an axis off the z wall and first in its group keeps the wall thickness as label
        // gap instead of the tick length; vertically the wall's sign comes from m_x3DSig.
        if (show3D && info.zAxis != scaleInfo.m_zWall && info.bFirstInGroup && info.nWall != 0)
          info.yGap += info.nWall;
        else
          info.yGap += info.nTick;
      }
      else
      {
        if (((int) repaintFlags & (info.bAxis2 ? 4 : 1)) != 0)
          lowEdge = true;
        x = info.xyAxis;
        info.xGap = info.nGap;
        if (show3D && info.zAxis != scaleInfo.m_zWall && info.bFirstInGroup && info.nWall != 0)
          info.xGap -= scaleInfo.m_x3DSig * info.nWall;
        else
          info.xGap += info.nTick;
      }
      bool highEdge = lowEdge || paintMark.m_axesStyle == AxesStyle.Math;
      // With scrolled x data, values shift by half a unit so ticks fall between points, and max
      // shrinks by the same half.
      bool useXData = this.IsScrollEnabledFor(scaleInfo.m_bUseXData);
      double halfOffset = 0.0;
      if (useXData)
      {
        halfOffset = 0.5;
        max -= halfOffset;
      }
      bool major = this.minorStep == this.step || this.minorStep == 0.0;
      bool repeat = true;
      while (repeat)
      {
        bool showLabels;
        int firstLabelValue;
        double stepSize;
        GridLine grid;
        if (major)
        {
          showLabels = (this.styles & AxisStyles.HideText) == 0 && (axisPaint & AxisPaint.Labels) != 0;
          firstLabelValue = this.firstLabel;
          stepSize = this.step;
          grid = this.Grids.Major;
          repeat = false;
        }
        else
        {
          showLabels = false;
          firstLabelValue = 0;
          stepSize = this.minorStep;
          grid = this.Grids.Minor;
        }
        attributes.ReadGridInfo(paintMark, grid, info.highlightGridState);
        attributes.major = major;
        if (paintMark.m_bDetecting)
          attributes.showGrid = false;
        // Grid lines are drawn only in the pass matching GridFront: the back pass without it, the
        // front pass with it.
        if (info.back ? (this.styles & AxisStyles.GridFront) != 0 : (this.styles & AxisStyles.GridFront) == 0)
          attributes.showGrid = false;
        info.lastLabelIndex = -1;
        info.labelOffset = 0;
        int realTimeOffset = 0;
        double realTimeShift = 0.0;
        if (useXData)
        {
          realTimeShift = halfOffset;
          realTimeOffset = scaleInfo.m_data.RealTimeDataOffset;
          info.labelOffset = scaleInfo.m_data.RealTimeLabelOffset;
        }
        bool breakAtZero = this.ShouldBreakAtZero();
        // Breaking at zero starts at 0, walks up to max and then turns to walk down from -step.
        double value = breakAtZero ? 0.0 : min + halfOffset;
        bool centered = major && (this.styles & AxisStyles.Centered) != 0;
        double logMin = this.ToLogScale(breakAtZero ? 0.0 : info.paintMin + halfOffset);
        // ComputeStep may change both the step and centered; a negative step is clamped to 0.
        stepSize = System.Math.Max(this.axisScale.ComputeStep(this.ToLogScale(value), logMin, stepSize, ref centered), 0.0);
        bool showEnds = (this.styles & AxisStyles.ShowEnds) != 0 || centered;
        int tickSize = info.nTick;
        // Minor ticks are half length with integer division, so 7 becomes 3.
        if (!major)
          tickSize /= 2;
        info.gridOffset = 0.0;
        if (centered)
        {
          if (useXData)
            info.gridOffset = halfOffset;
          if ((this.styles & AxisStyles.LongTick) != 0 && major && !paintMark.m_rotatedView)
          {
            if (info.nTick >= 0)
              tickSize += info.labelPixels;
            else
              tickSize -= info.labelPixels;
          }
        }
        // A first label on a linear axis sets the distance to the first tick: firstLabel 3 with
        // minorStep 2 gives 6, or 5 with x data.
        if (this.logBase == 0.0 && firstLabelValue != 0)
        {
          double scaledStep = firstLabelValue;
          if (this.minorStep > 0.0)
            scaledStep *= this.minorStep;
          stepSize = useXData ? scaledStep - 1.0 : scaledStep;
        }
        info.dataOffset = 0.0;
        if (useXData && realTimeOffset != 0)
        {
          double absStep = System.Math.Abs(this.step);
          // dataOffset is what remains of realTimeOffset minus labelOffset past whole steps:
          // offset 7, step 5 leaves 2.
          info.dataOffset = realTimeOffset - info.labelOffset - GeometryMath.RoundDown((realTimeOffset - info.labelOffset) / absStep) * absStep;
          // The first step is stretched to the next step multiple: offset 7, step 5 gives
          // remainder 2, so the step grows by 3.
          int remainder = (int) (realTimeOffset - GeometryMath.RoundDown(realTimeOffset / absStep) * absStep);
          if (remainder != 0)
            stepSize += absStep - remainder;
        }
        // The first tick lies one step past the start; with centered ticks, lastPixel begins at
        // min's pixel.
        value += stepSize;
        int index = (int) (min - halfOffset);
        if (this.sections != null)
          this.sections.ResetSections(false);
        int pixel = 0;
        int lastPixel = centered ? this.ValueToPixel(min) : 0;
        int lastLabelPixel = lastPixel;
        bool clampedMin = false;
        bool clampedMax = false;
        int direction = 1;
        bool first = true;
        while (true)
        {
          // A thousandth of a step, signed by direction, absorbs rounding at both ends.
          double tolerance = direction * (stepSize / 1000.0);
          bool forceLabel = false;
          if (value > max + tolerance)
          {
            // With ShowEnds or centered, a first overshoot shortens the step so a tick lands
            // exactly on max with a forced label.
            if (showEnds && !clampedMax && value != max + stepSize)
            {
              stepSize = max - (value - stepSize);
              clampedMax = true;
              value = max;
              lastPixel = pixel;
              forceLabel = true;
            }
            else
            {
              // Past max without clamping ends the walk, unless breaking at zero reverses it with
              // index 1 and sections reset for the downward pass.
              if (!breakAtZero)
                break;
              value = -stepSize;
              stepSize = -stepSize;
              direction = -1;
              index = 1;
              if (this.sections != null)
              {
                this.sections.ReleaseAttributes(ref attributes);
                this.sections.ResetSections(true);
              }
              continue;
            }
          }
          if (value < min - tolerance)
          {
            // Below min, the walk ends unless one clamp onto min is still allowed.
            if (!showEnds || clampedMin || value == min + stepSize)
              break;
            value = min;
            clampedMin = true;
            lastPixel = pixel;
            forceLabel = true;
          }
          double labelShift = info.dataOffset;
          double labelValue = value + info.labelOffset + info.dataOffset;
          bool isLast;
          bool showLabel;
          // ComputeLabelOffset yields the next step, whether this is the last label, whether to
          // show it, and may adjust labelValue.
          double nextStep = direction * System.Math.Max(this.axisScale.ComputeLabelOffset(value, max, out isLast, out showLabel, ref labelValue), 0.0);
          labelValue = labelValue * this.labelInterval / this.axisOffset;
          // Sections can override the attributes for the value being painted.
          if (this.sections != null)
            info.axisSection = this.sections.ResolveSection(paintMark, this, major, labelValue, ref attributes);
          bool hasTicks = !(attributes.tickMark == TickMark.None);
          bool interlace = major && attributes.interlaced && info.back && !paintMark.m_bDetecting;
          // Bands fill every other index on the major back pass; the realTimeOffset parity keeps
          // the band pattern steady while scrolling, and the range is reversed when walking down.
          if (interlace && (index & 1) != (realTimeOffset & 1))
          {
            Brush brush = new SolidBrush(attributes.colorInterlaced);
            if (direction < 0)
              paintMark.FillAxisRange(brush, attributes.colorInterlaced, value + nextStep + info.gridOffset, value + info.gridOffset, this);
            else
              paintMark.FillAxisRange(brush, attributes.colorInterlaced, value + info.gridOffset, value + info.gridOffset + nextStep, this);
            brush.Dispose();
          }
          object currentObject = graphicsEx.CurrentObject;
          // Ticks and grid paint with no current object; the saved one is restored before the
          // label.
          graphicsEx.CurrentObject = null;
          pixel = this.ValueToPixel(scaleInfo, value + info.gridOffset);
          if (attributes.dashLine)
            graphicsEx.Smooth = SmoothFlags.None;
          if (info.bHorz)
          {
            x = pixel;
            // A tick within one pixel of a closed edge is skipped; vertically the margins and
            // padding also count.
            if ((hasTicks || attributes.showGrid) && (highEdge || x < rectangles[info.nRectangleIndex].Right - 1) && (lowEdge || x > rectangles[info.nRectangleIndex].Left + 1))
              PaintTickX(paintMark, ref info, x, ref attributes, tickSize);
          }
          else
          {
            y = pixel;
            if ((hasTicks || attributes.showGrid) && (highEdge || y > rectangles[info.nRectangleIndex].Top + this.endMargin + 1) && (lowEdge || y < rectangles[info.nRectangleIndex].Bottom - this.bottomPadding - 1))
              PaintTickY(paintMark, ref info, y, ref attributes, tickSize);
          }
          if (attributes.dashLine)
            graphicsEx.Smooth = smoothFlags;
          if (centered)
          {
            // Centered labels sit half a step back, between ticks; the first one is moved a
            // further half for x data, forced when the step is nonzero, or hidden when it is zero.
            labelShift -= stepSize / 2.0 - realTimeShift;
            if (first)
            {
              if (useXData)
                labelShift -= halfOffset;
              else if (stepSize != 0.0)
                forceLabel = true;
              else
                showLabel = false;
            }
          }
          graphicsEx.CurrentObject = currentObject;
          if (showLabels && showLabel && (labelShift == 0.0 || value + labelShift <= max || value + labelShift >= min))
          {
            // Clipped labels with custom steps get a label box sized for this step.
            if (info.clipped && this.customSteps != null)
            {
              Size labelSize = this.CalculateAxisSize(stepSize, info.clipped, info.bHorz, info.useTwoLevels, info.szLabel);
              info.rcLabel = CalculateAlignedBounds(info.alignment, info.lineAlignment, labelSize);
            }
            this.PaintTickLabel(paintMark, ref info, x, y, ref attributes, value, index, pixel, ref lastPixel, ref lastLabelPixel, forceLabel, labelShift, labelValue, isLast);
            // During detection the first label hit ends the walk and marks the axis detected.
            if (paintMark.m_bDetecting && paintMark.DetectCheck())
            {
              info.axisPaintRet |= AxisPaint.Detected;
              break;
            }
          }
          ++index;
          stepSize = nextStep;
          value += stepSize;
          first = false;
        }
        if (this.sections != null)
          this.sections.ReleaseAttributes(ref attributes);
        if (attributes.penGrid != null)
          attributes.penGrid.Dispose();
        // After the minor pass, the next pass is major.
        major = true;
      }
      // The last tick position is handed back to the caller.
      info.xAct = x;
      info.yAct = y;
    }

    /// <summary>
    /// Draws the label of one tick. The text is the axis label at index (plus the real-time
    /// label offset) or else the formatted label value, and it passes through GetAxisLabel. The
    /// label box sits at the tick pixel, moved by labelShift; with two levels the odd labels go
    /// one label further out. While detecting, the box is filled for the hit check instead.
    /// </summary>
    private void PaintTickLabel(SeriesPaintMark paint, ref AxisPaintInfo info, int x, int y, ref SectionAttributes attributes, double value, int index, int pixel, ref int lastPixel, ref int lastLabelPixel, bool forceLabel, double labelShift, double labelValue, bool isLast)
    {
      string text;
      if (info.hasLabels)
      {
        int labelIndex = index + info.labelOffset;
        // Indexes outside the label list, or equal to the previous one such as a clamped end, draw
        // nothing.
        if (labelIndex < 0 || labelIndex >= info.pLabel.Count || labelIndex == info.lastLabelIndex)
          return;
        info.lastLabelIndex = labelIndex;
        text = info.pLabel[labelIndex];
      }
      else
        text = this.axisScale.FormatValue(labelValue, this.GetActiveValueFormat());
      // The event may replace the text; null or empty skips the label.
      text = paint.GetAxisLabelFromEvent(this, text);
      if (string.IsNullOrEmpty(text))
        return;
      if (labelShift != 0.0)
        pixel = this.ValueToPixel(paint.m_scaleInfo, value + labelShift + info.gridOffset);
      // With two levels, odd indexes step out one label height or width; sign flips the direction
      // for the secondary axis.
      int outward = info.useTwoLevels && (index & 1) != 0 ? 1 : 0;
      int sign = info.bAxis2 ? -1 : 1;
      Point3D anchor;
      if (info.bHorz)
        anchor = new Point3D(pixel, y + info.yGap + sign * outward * info.szLabel.Height, info.zAxis);
      else
        anchor = new Point3D(x - info.xGap - sign * outward * info.szLabel.Width, pixel, info.zAxis);
      // rcLabel is relative to the anchor, which is projected to screen in 3D before the box is
      // offset.
      Point pt = info.is3D ? paint.m_engine3D.Project(ref anchor) : new Point(anchor.x, anchor.y);
      Rectangle rect = info.rcLabel;
      rect.Offset(pt.X, pt.Y);
      if (paint.m_bDetecting)
        paint.m_gx.FillRectangle(Brushes.Black, rect);
      else
        attributes.udt.DrawString(paint.m_gx, attributes.font, text, ref rect);
      lastPixel = lastLabelPixel = pixel;
    }
  }
}
