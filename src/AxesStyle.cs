using System;

namespace DravoTec.NetIEClient {
  /// <summary>
  /// Stored values 0 to 3; don't renumber them.
  /// </summary>
  public enum AxesStyle {
    /// <summary>no axes</summary>
    None = 0,
    /// <summary>axes as 3D frame</summary>
    Frame3D = 1,
    /// <summary>axes as mathematical graph</summary>
    Math = 2,
    /// <summary>axes as 3D frame (line only)</summary>
    FlatFrame = 3,
    
  }//\enum AxesStyle
}
