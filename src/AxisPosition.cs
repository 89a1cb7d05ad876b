namespace DravoTec.NetIEClient {
  /// <summary>
  /// Far is 2, not 1; keep the values as they are.
  /// </summary>
  public enum AxisPosition {
    /// <summary>near position</summary>
    Near = 0,
    /// <summary>far position</summary>
    Far = 2,
    
  }//\enum AxisPosition
}
