/*
 * Highlight resolver for one PointAttributes object. A series-point item is highlighted when the
 * chart's attributes for that series and point equal the tracked ones, and dimmed otherwise.
 * Attribute items are compared directly. Whole-series items report Never, plain point items stay
 * normal, and key presses are ignored. It claims attribute and series-point items without writing
 * anything into them.
 */
namespace DravoTec.NetIEClient.Internal.Highlight {
#pragma warning disable 1591

  public sealed class PointAttributesResolver : IHighlightResolver {
    private Chart chart;
    private PointAttributes attrs;

    public PointAttributesResolver(Chart chart, PointAttributes attributes) {
      this.chart = chart;
      this.attrs = attributes;
    }

    public override bool Equals(object obj) {
      PointAttributesResolver p = obj as PointAttributesResolver;
      return p != null && p.attrs == this.attrs;
    }
    public override int GetHashCode() {
      return base.GetHashCode();
    }

    HighlightState IHighlightResolver.GetState(HighlightType itemType, object item) {
      switch (itemType) {
        case HighlightType.Series:
          return HighlightState.Never;
        case HighlightType.Point:
          return HighlightState.Normal;
        case HighlightType.SeriesPoint:
          {
            SeriesPointInfo info = (SeriesPointInfo)item;
            // Negative indices can't be looked up in chart.Points, so such items stay normal
            // rather than being compared.
            if (info.Series < 0 || info.Point < 0)
              return HighlightState.Normal;
            else {
              // The attributes are fetched from the chart on each query, so changes made after the
              // resolver was built are reflected.
              PointAttributes current = chart.Points.GetAttributes(info.Series, info.Point);
              return
                  (current == this.attrs) 
                  ? 
                  HighlightState.Highlighted 
                  : HighlightState.Dimmed;
            }
          }
        case HighlightType.Attributes:
          PointAttributes p = (PointAttributes)item;
          return (p == this.attrs) ? HighlightState.Highlighted : HighlightState.Dimmed;
      }
      return HighlightState.Normal;
    }
    Highlightable IHighlightResolver.CanHighlight(HighlightType itemType, object item) {
      switch (itemType) {
        case HighlightType.Attributes:
          return Highlightable.Yes;
        case HighlightType.SeriesPoint:
          return Highlightable.Yes | Highlightable.Unknown;
        default:
          return Highlightable.No;
      }
    }
    bool IHighlightResolver.OnKey(bool down, System.Windows.Forms.KeyEventArgs key) {
      return false;
    }

    HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs() {
      return new HighlightingEventArgs(attrs);
    }
  }
}
