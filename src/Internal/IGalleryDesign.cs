using System;

namespace DravoTec.NetIEClient.Internal
{
  /// <summary>
  /// Used to set default values on a gallery when adding it at runtime.
  /// </summary>
  public interface IGalleryDesign
  {
    /// <summary>
    /// Fills dataArray with random values for one point and is also given the full series and point
    /// counts. Its output can be bounded through SetRange.
    /// </summary>
    void GetRandomData(double[] dataArray, Random random, int seriesIndex, int seriesCount, int pointIndex, int pointCount);
    void SetRange(double min, double max);
    string GetLabel(int pointIndex);
    /// <summary>
    /// Preferred data size to use when the gallery is added at runtime.
    /// </summary>
    int DesiredSeries{get;}
    int DesiredPoints{get;}
  }
}
