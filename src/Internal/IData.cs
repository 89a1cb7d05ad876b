/*
 * Declares read access to chart data. It gives Y, X and YFrom value arrays, series and point
 * counts, hidden-point checks, real-time offsets, and a SuspendUpdate and ResumeUpdate pair.
 * IDualData pairs a Data view with a RawData view of the extended type.
 */
namespace DravoTec.NetIEClient.Internal
{
  /// <summary>
  /// Interface to access a data property from services provider
  /// </summary>
  public interface IData
  {
    IDataArray	Y{get;}
    IDataArray	X{get;}
    IDataArray	YFrom{get;}
    SeriesAttributesCollection	GetSeriesAttributes();
    ILabelCollection GetValuesLegend(bool keys);
    /// <summary>
    /// Both totals return a double and also hand back separate positive and negative sums through
    /// out parameters.
    /// </summary>
    double GetSeriesTotal(int seriesIndex, out double totalPossitive, out double totalNegative);
    double GetPointTotal(int pointIndex, out double totalPossitive, out double totalNegative);
    bool IsHidden(int seriesIndex, int pointIndex);
    int Series{get;set;}
    int Points{get;set;}
    int RealTimeDataOffset{get;}
    int RealTimeLabelOffset{get;}
    int RealTimeHeadPosition{get;}
    int GetPointIndex(int point);
    int GetPointIndexFromOffset(int offset);
    bool InterpolateHidden
    {
      get;
    }
    void SuspendUpdate();
    void ResumeUpdate();
  }

  /// <summary>
  /// Data and RawData are both IDataEx, and the settable DualData switch sits beside them.
  /// </summary>
  public interface IDualData
  {
    IDataEx Data
    {
      get;
    }
    IDataEx RawData
    {
      get;
    }
    bool RecalculateScaleIfNeeded();
    void PrepareRandomDataIfNeeded();
    bool DualData
    {
      get;
      set;
    }
  }
}
