/*
 * Highlight resolver for one axis. For axis items it rates its own axis as highlighted. Other axes
 * on the same side of the IsY test are dimmed, and everything else stays normal. It claims only
 * axis items, and when it claims one it writes its own axis into the caller's AxisValue, so later
 * queries see that axis.
 */
namespace DravoTec.NetIEClient.Internal.Highlight {
#pragma warning disable 1591

  public class AxisResolver : IHighlightResolver {
    private Axis axis;

    public AxisResolver(Axis axis) {
      this.axis = axis;
    }

    public override bool Equals(object obj) {
      AxisResolver p = obj as AxisResolver;
      return p != null && p.axis == this.axis;
    }
    public override int GetHashCode() {
      return base.GetHashCode();
    }

    HighlightState IHighlightResolver.GetState(HighlightType itemType, object item) {
      if (itemType == HighlightType.Axis) {
        AxisValue yValue = (AxisValue)item;
        // An axis on the other side of the IsY test falls through and stays normal, so
        // highlighting a Y axis never dims X axes.
        if (yValue.Axis == this.axis) return HighlightState.Highlighted;
        if (yValue.Axis.IsY() == this.axis.IsY())
          return HighlightState.Dimmed;
      }
      return HighlightState.Normal;
    }
    Highlightable IHighlightResolver.CanHighlight(HighlightType itemType, object item) {
      if (itemType == HighlightType.Axis) {
        AxisValue yVal = (AxisValue)item;
        yVal.Axis = this.axis;
        return Highlightable.Yes;
      }
      return Highlightable.No;
    }
    bool IHighlightResolver.OnKey(bool down, System.Windows.Forms.KeyEventArgs key) {
      return false;
    }

    HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs() {
      return new HighlightingEventArgs(this.axis);
    }
  }
}
