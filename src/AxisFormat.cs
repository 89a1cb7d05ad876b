using System;

namespace DravoTec.NetIEClient {
  /// <summary>
  /// Numeric values 0 to 8 are fixed members; keep them stable.
  /// </summary>
  public enum AxisFormat {
    /// <summary>none</summary>
    None = 0,
    /// <summary>positive/negative format</summary>
    Number = 1,
    /// <summary>$ format</summary>
    Currency = 2,
    /// <summary>e+ format</summary>
    Scientific = 3,
    /// <summary>% format</summary>
    Percentage = 4,
    /// <summary>short date (day/month/year)</summary>
    Date = 5,
    /// <summary>long date (day month year)</summary>
    LongDate = 6,
    /// <summary>time format</summary>
    Time = 7,
    /// <summary>
    /// Combined date and time format.
    /// </summary>
    DateTime = 8,
    
  }//\enum AxisFormat
}
