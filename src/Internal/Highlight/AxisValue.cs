/*
 * Axis and value pair passed as the item in axis highlight queries. Both are settable, and
 * AxisResolver.CanHighlight replaces the axis.
 */
namespace DravoTec.NetIEClient.Internal.Highlight {
  public sealed class AxisValue {
    private Axis axis;
    private double value;

    public AxisValue(Axis axis, double value) {
      this.axis = axis;
      this.value = value;
    }
    public AxisValue(Axis axis) 
      : this(axis, 0.0) {
    }

    public Axis Axis {
      get { return this.axis; }
      set { this.axis = value; }
    }
    public double Value {
      get { return this.value; }
      set { this.value = value; }
    }
  }
}
