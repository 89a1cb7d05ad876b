using System;

namespace DravoTec.NetIEClient {
  /// <summary>
  /// Bit flags; values combine with |. All is a single separate bit, not the union of the others,
  /// so it must be tested on its own. Default leaves out AllowDrag and ResizePanes.
  /// </summary>
  [Flags]
  public enum AllowChanges {
    /// <summary>user can change selection with logic state</summary>
    AllowDrag = 1,
    /// <summary>user can change scrollbar properties</summary>
    AxisStep = 2,
    /// <summary>user can change general properties</summary>
    GlobalGallery = 4,
    /// <summary>user can change series gallery</summary>
    SeriesGallery = 8,
    /// <summary>user can change View3D properties</summary>
    View3D = 16,
    /// <summary>user can change axis</summary>
    AxisScale = 32,
    /// <summary>user can change title texts</summary>
    Titles = 64,
    /// <summary>user can change fonts</summary>
    Fonts = 128,
    /// <summary>user can print the chart</summary>
    Print = 256,
    /// <summary>user can rotate the chart with mouse</summary>
    Rotate = 512,
    /// <summary>user can copy/paste chart</summary>
    Clipboard = 1024,
    /// <summary>allow to change the axis scale</summary>
    LogarithmicScale = 2048,
    /// <summary>allow to change pane sizes</summary>
    ResizePanes = 4096,
    /// <summary>default value</summary>
    Default = Titles | Fonts | LogarithmicScale | Clipboard | Rotate | Print | Titles | AxisScale | View3D | SeriesGallery | GlobalGallery | AxisStep,
    /// <summary>all actions allowed</summary>
    All = 1073741824,
    
  }//\enum AllowChanges
}
