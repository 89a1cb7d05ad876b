/*
 * Highlight resolver for a series, a point index, or one point of a series. Series -1 means no
 * series was chosen and point -1 means a whole series. Which of the two is set decides what
 * CanHighlight claims and how GetState rates series, points, axes, axis sections and custom grid
 * lines. The chosen series is widened to a range through the chart's GetSeriesRange. An optional
 * pane limits dimming to items in that pane. With connected markers, segment items can match a
 * neighbouring point.
 */
using System.Windows.Forms;

namespace DravoTec.NetIEClient.Internal.Highlight {
#pragma warning disable 1591

  public sealed class SeriesPointResolver : IHighlightResolver {
    /// <summary>
    /// firstSeries is -1 when no series was given. lastSeries is the exclusive end of the series
    /// range.
    /// </summary>
    int firstSeries, lastSeries, point;
    Pane pane;
    Chart chart;
    Axis axisY, axisX;
    bool inBetween, connectedMarkers;
    /// <summary>
    /// Used in place of point whenever an item sets ForcePoint. The shorter constructors make it
    /// equal to point.
    /// </summary>
    int realPoint;

    public SeriesPointResolver(Chart chart, int series, int point, Pane pane, bool inBetween, bool connectedMarkers, int realPoint) {
      this.chart = chart;
      this.point = point;
      if (series != -1) {
        int lastS, firstS;
        // The second out value is added to the first, so it acts as a count: outputs 2 and 3 give
        // series 2 to 4, with lastSeries 5 as the exclusive end.
        chart.GetSeriesRange(series, out firstS, out lastS);
        firstSeries = firstS;
        lastSeries = firstS + lastS;
      }
      else firstSeries = -1;
      // Axes are only captured for a whole-series highlight (point == -1) of a chosen series, so
      // GetState can leave that series' own axes normal.
      if (point == -1 && series != -1) {
        SeriesAttributes attrs = chart.Series[series];
        axisY = attrs.AxisY;
        axisX = attrs.AxisX;
      }
      this.pane = pane;
      this.inBetween = inBetween;
      this.connectedMarkers = connectedMarkers;
      this.realPoint = realPoint;
    }
    public SeriesPointResolver(Chart chart, int series, int point, Pane pane, bool inBetween, bool connectedMarkers)
      : this(chart, series, point, pane, inBetween, connectedMarkers, point) {
    }
    public SeriesPointResolver(Chart chart, int series, int point)
      : this(chart, series, point, null, false, false) {
    }

    /// <summary>
    /// Equality ignores lastSeries, pane, connectedMarkers and realPoint.
    /// </summary>
    public override bool Equals(object obj) {
      SeriesPointResolver p = obj as SeriesPointResolver;
      if (p != null)
        if (p.point == this.point && p.firstSeries == this.firstSeries)
          return p.inBetween == this.inBetween;
      return false;
    }
    public override int GetHashCode() {
      return base.GetHashCode();
    }

    /// <summary>
    /// A point of -2 matches anything. When both sides use connected markers, segment items match a
    /// neighbour. For a test of 5, an in-between item matches 5 or 4 when this resolver is not
    /// in-between. A plain item matches 5 or 6 when this resolver is in-between.
    /// </summary>
    private bool pointTestValue(SeriesPointInfo info) {
      int value = info.Point;
      if (value == -2)
        return true;
      int test = info.ForcePoint ? this.realPoint : this.point;

      if (connectedMarkers && info.ConnectedMarkers) {
        if (this.inBetween) {
          if (info.InBetween) return value == test;
          else return value == test || value - 1 == test;
        }
        else {
          if (info.InBetween) return value == test || value == test - 1;
          else return value == test;
        }
      }
      return value == test;
    }
    /// <summary>
    /// A series of -2 matches anything. Otherwise the index must fall in the half-open range from
    /// firstSeries to lastSeries.
    /// </summary>
    private bool pointTestSeries(SeriesPointInfo info) {
      int value = info.Series;
      if (value == -2)
        return true;
      if (value >= this.firstSeries && value < this.lastSeries)
        return true;
      return false;
    }

    HighlightState IHighlightResolver.GetState(HighlightType itemType, object item) {
      bool available = false;
      SeriesPointInfo spoint = null;
      int pt = this.point;
      // Item types ordered from Series through SeriesPoint carry a SeriesPointInfo. Its ForcePoint
      // flag makes these tests use realPoint.
      if (itemType >= HighlightType.Series && itemType <= HighlightType.SeriesPoint) {
        spoint = item as SeriesPointInfo;
        if (spoint.ForcePoint)
          pt = this.realPoint;
      }
      switch (itemType) {
        case HighlightType.Series:
          // A point-level resolver leaves whole-series items normal.
          if (pt != -1)
            return HighlightState.Normal;
          available = this.pointTestSeries(spoint);
          if (available)
            return HighlightState.Highlighted;
          // Unmatched series are dimmed unless a pane is set and the series belongs to another
          // pane, in which case it stays normal.
          if (pane == null || chart == null || pane == chart.Series[spoint.Series].Pane)
            return HighlightState.Dimmed;
          return HighlightState.Normal;
        case HighlightType.Point:
          // Plain point items are rated only when no series was chosen, meaning one point index
          // across all series.
          if (firstSeries != -1)
            return HighlightState.Normal;
          return this.pointTestValue(spoint) ? HighlightState.Highlighted : HighlightState.Dimmed;
        case HighlightType.SeriesPoint:
          // A match starts true and is narrowed by series and, for point-level resolvers, by
          // point. When no series was chosen, items in other panes stay normal.
          available = true;
          if (firstSeries != -1)
            available &= this.pointTestSeries(spoint);
          else if (pane != null && chart.Series[spoint.Series].Pane != pane)
            return HighlightState.Normal;
          if (pt != -1)
            available &= this.pointTestValue(spoint);
          return available ? HighlightState.Highlighted : HighlightState.Dimmed;
        case HighlightType.Axis:
        case HighlightType.AxisValue:
          {
            // Axes are rated only for a whole-series resolver. The series' own X and Y axes stay
            // normal. Other axes are dimmed when no pane is set or when they are in the same pane.
            if (pt != -1 || firstSeries == -1)
              return HighlightState.Normal;
            AxisValue axisValue = (AxisValue)item;
            if (axisY == axisValue.Axis || axisX == axisValue.Axis)
              return HighlightState.Normal;
            if (pane == null || pane == axisValue.Axis.GetPane())
              return HighlightState.Dimmed;
            return HighlightState.Normal;
          }
        case HighlightType.AxisSectionText:
        case HighlightType.Attributes:
          return HighlightState.Normal;
        case HighlightType.AxisSection:
          {
            // A section tied to a series (index 0 or more) is highlighted only when that index is
            // firstSeries. An index of -3 leaves it normal, and other negative values dim it.
            AxisSection sect = ((AxisSectionTest)item).Section;
            if (sect.Series >= 0) {
              if (sect.Series == firstSeries)
                return HighlightState.Highlighted;
              return HighlightState.Dimmed;
            }
            if (sect.Series == -3)
              return HighlightState.Normal;
            return HighlightState.Dimmed;
          }
        case HighlightType.CustomGridLine:
          {
            // Same rule as axis sections, using the series index from the grid line's Highlight.
            CustomGridLine line = (CustomGridLine)item;
            int value = line.Highlight.Series;
            if (value >= 0) {
              if (value == firstSeries)
                return HighlightState.Highlighted;
              return HighlightState.Dimmed;
            }
            if (value == -3)
              return HighlightState.Normal;
            return HighlightState.Dimmed;
          }
      }
      return HighlightState.Normal;
    }
    Highlightable IHighlightResolver.CanHighlight(HighlightType itemType, object item) {
      SeriesPointInfo info = null;
      int pt = this.point;
      // Claiming an item writes the resolved indices into the SeriesPointInfo. Series needs a
      // series and no point, Point needs a point and no series, SeriesPoint needs both, and Axis
      // needs a series with no point.
      if (itemType >= HighlightType.Series && itemType <= HighlightType.SeriesPoint) {
        info = item as SeriesPointInfo;
        if (info.ForcePoint)
          pt = this.realPoint;
      }
      switch (itemType) {
        case HighlightType.Series:
          if (firstSeries == -1 || pt != -1)
            return Highlightable.No;
          // Only firstSeries is written, not the whole range from GetSeriesRange.
          info.Series = firstSeries;
          return Highlightable.Yes;
        case HighlightType.Point:
          if (pt == -1 || firstSeries != -1)
            return Highlightable.No;
          info.Point = pt;
          return Highlightable.Yes;
        case HighlightType.SeriesPoint:
          if (pt == -1 || firstSeries == -1)
            return Highlightable.No;
          info.Point = pt;
          info.Series = firstSeries;
          return Highlightable.Yes;
        case HighlightType.Axis:
          if (pt != -1 || firstSeries == -1)
            return Highlightable.No;
          return Highlightable.Yes | Highlightable.Unknown;
      }
      return Highlightable.No;
    }
    bool IHighlightResolver.OnKey(bool down, KeyEventArgs key) {
      return false;
    }

    HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs() {
      // The arguments carry firstSeries, the stored point rather than realPoint, and the inBetween
      // flag inverted.
      return new HighlightingEventArgs(new PointInteraction(chart, firstSeries, point, !inBetween, connectedMarkers));
    }
  }
}
