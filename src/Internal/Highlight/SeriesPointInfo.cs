/*
 * Series, point and flags passed as the item in series, point and series-point highlight queries.
 * SeriesPointResolver reads the indices and flags and writes Series and Point when it claims an
 * item. A value of -2 in either index matches anything there.
 */
namespace DravoTec.NetIEClient.Internal.Highlight {
  public sealed class SeriesPointInfo {
    private int series, point;
    private bool inBetween, connectedMarkers, forcePoint;

    public SeriesPointInfo() {
    }

    public int Series {
      get { return series; }
      set { series = value; }
    }
    public int Point {
      get { return point; }
      set { point = value; }
    }
    public bool InBetween {
      get { return inBetween; }
      set { inBetween = value; }
    }
    public bool ConnectedMarkers {
      get { return connectedMarkers; }
      set { connectedMarkers = value; }
    }
    public bool ForcePoint {
      get { return forcePoint; }
      set { forcePoint = value; }
    }
  }
}
