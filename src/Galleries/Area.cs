/*
 * Paints an area series point by point, drawing each segment as a trapezoid from the last stored
 * point to the current one. The state for that last point lives in AreaPointState objects kept
 * between Paint calls: one when unstacked, and one per series when stacked or multi-stacked.
 * Hidden points leave gaps unless interpolation is on, and the edges of each run are closed with
 * leading and trailing faces. PaintSegment splits a segment at the zero pixel when the axis breaks
 * at zero, then paints the point markers.
 */
namespace DravoTec.NetIEClient.Galleries
{
  using DravoTec.NetIEClient;
  using DravoTec.NetIEClient.Internal;
  using System.Drawing;

  public sealed class Area : IGalleryType
  {
    private const Face SideBorderMask = (Face) 0x06000000;

    private AreaPointState[] states;

    void IGalleryType.Reset()
    {
    }

    int IGalleryType.GetNumSeries(int subType)
    {
      return 1;
    }

    GalleryProp IGalleryType.GetProperties(int subType)
    {
      return (((((GalleryProp.Connected | GalleryProp.MustCluster) | GalleryProp.Stacked) | GalleryProp.XY) | GalleryProp.Centered) | GalleryProp.Axis) | GalleryProp.UseIniValues;
    }

    /// <summary>
    /// Handles only the Highlight attribute, borrowing the line gallery's point attributes; every
    /// other attribute yields null.
    /// </summary>
    object IGalleryType.GetAttr(int subType, GalleryAttribute attribute, object value, PaintMarkBase paintMark)
    {
      GalleryAttribute requested = attribute;
      if (requested == GalleryAttribute.Highlight)
      {
        return Chart.GetPointAttributes(Gallery.Lines, value);
      }
      return null;
    }

    /// <summary>
    /// Replaces the whole array, so any state from previous calls is lost when the series count
    /// changes.
    /// </summary>
    private void AllocateStates(int count)
    {
      this.states = new AreaPointState[count];
      for (int num = 0; num < count; num++)
      {
        this.states[num] = new AreaPointState();
      }
    }

    void IGalleryType.Paint(int subType, PaintMarkBase paintMark, out int seriesStep, out int pointStep)
    {
      AreaPointState state;
      Face leadingFace;
      Face trailingFace;
      Stacked stacked = paintMark.m_attributesThis.stacked;
      if ((stacked == Stacked.No) && !paintMark.m_scaleInfo.m_multiStacked)
      {
        if ((this.states == null) || (this.states.Length != 1))
        {
          this.AllocateStates(1);
        }
        state = this.states[0];
      }
      else
      {
        // Stacked calls advance by series (seriesStep 1), so each series needs its own state,
        // indexed by m_currentSeries.
        if ((this.states == null) || (this.states.Length != paintMark.m_scaleInfo.m_seriesCount))
        {
          this.AllocateStates(paintMark.m_scaleInfo.m_seriesCount);
        }
        state = this.states[paintMark.m_currentSeries];
      }

      int x = paintMark.m_p3DMarker.x;
      int y = paintMark.m_p3DMarker.y;
      int zero = paintMark.m_xyZero;
      // A negative m_pointSign means points run in descending order, so the left and right end
      // faces trade roles.
      if (paintMark.m_pointSign > 0)
      {
        leadingFace = Face.Left | Face.LeftBorder;
        trailingFace = Face.Right | Face.RightBorder;
      }
      else
      {
        leadingFace = Face.Right | Face.RightBorder;
        trailingFace = Face.Left | Face.LeftBorder;
      }

      // The first point only records state, as a segment needs two points; only a series of one
      // point is painted at it.
      bool paintRequested = paintMark.m_bPaint;
      if (paintMark.m_currentPoint == paintMark.m_firstPoint)
      {
        paintMark.m_bPaint = false;
        state.IsValid = false;
        state.IsHighlighted = false;
        state.Hidden = false;
        state.PrevHidden = false;
      }

      bool interpolateHidden = paintMark.m_scaleInfo.m_data.InterpolateHidden;
      // state.Hidden refers to the previous point, so a segment starting from a hidden point is
      // skipped and leaves a gap.
      if (state.Hidden && !interpolateHidden)
      {
        paintMark.m_bPaint = false;
      }

      // IsHighlighted is set when a hidden point followed the last stored point. A zero-width
      // segment at that point draws its trailing face to close the run before the gap, or at the
      // last point.
      if (state.IsValid && (state.IsHighlighted || (paintMark.m_hidden && (paintMark.m_currentPoint == paintMark.m_lastPoint))))
      {
        if ((!paintMark.m_hidden && !interpolateHidden) || (paintMark.m_currentPoint == paintMark.m_lastPoint))
        {
          PaintSegment(paintMark, state.X, state.Y, state.X, state.Y, state.Z, state.Z, (Face) (((int) trailingFace) | ((int) paintMark.m_attributesThis.borderEffect)));
        }
      }

      // Segments are painted when the point moved in pixels or 3D is on; a one-point series is
      // painted only if painting was requested before the first-point reset.
      if ((state.IsValid && paintMark.m_bPaint && ((x != state.X) || (y != state.Y) || paintMark.IsFlag(AttributesFlags.Show3D)))
        || (paintRequested && (paintMark.m_currentPoint == paintMark.m_firstPoint) && (paintMark.m_firstPoint == paintMark.m_lastPoint)))
      {
        if (paintMark.m_currentPoint == paintMark.m_firstPoint)
        {
          if (paintMark.m_firstPoint == paintMark.m_lastPoint)
          {
            // A one-pixel-wide sliver with all faces stands in for the area of a single point.
            PaintSegment(paintMark, x, y, x + 1, y, zero, zero, Face.All);
          }
        }
        else
        {
          Face face = (Face) (0x30000 | ((int) paintMark.m_attributesThis.borderEffect));
          if (paintMark.IsFlag(AttributesFlags.InternalBorder))
          {
            if (paintMark.m_dValue == double.MaxValue)
            {
              face |= Face.NoSideBorders | Face.LeftBorder;
            }
            else if (state.Value == double.MaxValue)
            {
              face |= Face.NoSideBorders;
              leadingFace &= ~SideBorderMask;
            }
          }
          else
          {
            face |= Face.NoSideBorders;
          }

          // The leading face closes the start of a run, either on the first real segment or after
          // a point two steps back was hidden and interpolation is off.
          if ((paintMark.m_currentPoint == (paintMark.m_firstPoint + paintMark.m_pointSign)) || (state.PrevHidden && !interpolateHidden))
          {
            face |= leadingFace;
          }

          if (paintMark.m_currentPoint == paintMark.m_lastPoint)
          {
            face |= trailingFace;
          }

          if (stacked == Stacked.No)
          {
            face |= Face.Top | Face.Bottom;
          }
          else if (!paintMark.m_bDetecting || (paintMark.m_currentSeries == paintMark.m_lastSeries))
          {
            if (paintMark.m_currentSeries == paintMark.m_firstSeries)
            {
              face |= Face.Top | Face.Bottom;
            }
            else
            {
              int stackFace = ((paintMark.m_dValue * paintMark.m_axisY.PixelsPerUnit) >= 0.0) ? 0x100000 : 0x200000;
              face = (Face) (((int) face) | stackFace);
            }
          }

          PaintSegment(paintMark, state.X, state.Y, x, y, state.Z, zero, face);
        }
      }

      // A hidden point leaves the stored point in place, so the next visible point connects back
      // to it when interpolating.
      if (paintMark.m_hidden)
      {
        state.IsHighlighted = true;
      }
      else
      {
        state.X = x;
        state.Y = y;
        state.Z = zero;
        state.Value = paintMark.m_dValue;
        state.IsValid = true;
        state.IsHighlighted = false;
      }

      // After this shift, during the next call Hidden refers to the previous point and PrevHidden
      // to the one before it.
      state.PrevHidden = state.Hidden;
      state.Hidden = paintMark.m_hidden;
      // Stacked painting resets the clip flags and asks to advance by series; otherwise it asks to
      // advance by point.
      if ((stacked != Stacked.No) || paintMark.m_scaleInfo.m_multiStacked)
      {
        paintMark.m_clippedFlags = Outside.None;
        seriesStep = 1;
        pointStep = 0;
        return;
      }

      seriesStep = 0;
      pointStep = 1;
    }

    private static void PaintSegment(PaintMarkBase paintMark, int x1, int y1, int x2, int y2, int zero1, int zero2, Face face)
    {
      Point3D pointd = default(Point3D);
      Point3D pointd2 = default(Point3D);
      // Swapping x, y and baseline together keeps each end's values paired while ordering the
      // segment left to right.
      if (x1 > x2)
      {
        AdornmentPainter.Swap(ref x1, ref x2);
        AdornmentPainter.Swap(ref y1, ref y2);
        AdornmentPainter.Swap(ref zero1, ref zero2);
      }

      pointd.z = paintMark.m_p3DMarker.z;
      pointd2.z = paintMark.m_p3DMarker.z + paintMark.m_zWidth;
      Brush brushClipped = (paintMark.m_clippedFlags != Outside.None) ? paintMark.m_brushClipped : null;
      int zeroPixel = paintMark.m_axisY.ValueToPixel(paintMark.m_scaleInfo, paintMark.m_fZero);

      // The strict crossing test and x2 != x1 ensure that the slope computed below is non-zero and
      // finite.
      bool splitAtZero = ((paintMark.m_axisY.Style & AxisStyles.BreakZero) != 0)
        && (paintMark.m_minY <= 0.0)
        && (paintMark.m_maxY >= 0.0)
        && (x2 != x1)
        && !paintMark.m_scaleInfo.m_data.YFrom.HasData
        && (((y1 > zeroPixel) && (y2 < zeroPixel)) || ((y1 < zeroPixel) && (y2 > zeroPixel)));

      if (!splitAtZero)
      {
        pointd.x = x1;
        pointd.y = y1;
        pointd2.x = x2;
        pointd2.y = zero2;
        paintMark.m_engine3D.Trapezoid(paintMark.m_gx, pointd, pointd2, paintMark.m_brushFill, paintMark.m_penBorder, brushClipped, face, Flag3D.CubeExactBorder, zero1 - zero2, y2 - y1);
      }
      else
      {
        double slope;
        double intercept;
        // The crossing is found on the baseline if the baseline itself crosses zero, otherwise on
        // the top edge. For x 0..100, y 50..150 and zeroPixel 100, the slope is 1 and the
        // intercept 50, so crossX is 50 and two trapezoids cover 0..50 and 50..100.
        if (((zero1 > zeroPixel) && (zero2 < zeroPixel)) || ((zero1 < zeroPixel) && (zero2 > zeroPixel)))
        {
          slope = ((double) (zero2 - zero1)) / ((double) (x2 - x1));
          intercept = zero1 - (slope * x1);
        }
        else
        {
          slope = ((double) (y2 - y1)) / ((double) (x2 - x1));
          intercept = y1 - (slope * x1);
        }

        int crossX = (int) ((zeroPixel - intercept) / slope);
        pointd.x = x1;
        pointd.y = y1;
        pointd2.x = crossX;
        pointd2.y = zeroPixel;
        if (y1 >= zeroPixel)
        {
          paintMark.m_engine3D.Trapezoid(paintMark.m_gx, pointd, pointd2, paintMark.m_brushFill, paintMark.m_penBorder, brushClipped, face, Flag3D.None, (zero1 > zeroPixel) ? (zero1 - zeroPixel) : 0, zeroPixel - y1);
        }
        else
        {
          paintMark.m_engine3D.Trapezoid(paintMark.m_gx, pointd, pointd2, paintMark.m_brushFill, paintMark.m_penBorder, brushClipped, face, Flag3D.None, zero1 - zeroPixel, zeroPixel - y1);
        }

        pointd.x = crossX;
        pointd.y = zeroPixel;
        pointd2.x = x2;
        pointd2.y = y2;
        if (y2 <= zeroPixel)
        {
          paintMark.m_engine3D.Trapezoid(paintMark.m_gx, pointd, pointd2, paintMark.m_brushFill, paintMark.m_penBorder, brushClipped, face, Flag3D.None, zeroPixel - y2, zero2 - zeroPixel);
        }
        else
        {
          paintMark.m_engine3D.Trapezoid(paintMark.m_gx, pointd, pointd2, paintMark.m_brushFill, paintMark.m_penBorder, brushClipped, face, Flag3D.None, zeroPixel - y2, (zero2 > zeroPixel) ? (zero2 - zeroPixel) : 0);
        }
      }

      Line.PaintPointMarker(paintMark, x1, y1, x2, y2, false);
    }

    public override string ToString()
    {
      return "Area";
    }

    /// <summary>
    /// Holds the last visible point of a series: pixel X and Y, its baseline pixel in Z, and its
    /// value. It also tracks whether the previous two points were hidden.
    /// </summary>
    private class AreaPointState
    {
      public int X;
      public int Y;
      public int Z;
      public bool Hidden;
      public bool PrevHidden;
      public double Value;
      public bool IsValid;
      public bool IsHighlighted;
    }
  }
}
