/*
 * Extends IData with clearing, compaction info, scale recalculation, random fill, size adjustment,
 * value fitting, committing changes, and series reordering and shifting.
 */
using System;
using System.Collections;
using IDataSource = System.Collections.IEnumerable;

namespace DravoTec.NetIEClient.Internal
{
  /// <summary>
  /// Interface to access a data property from services provider
  /// </summary>
  public interface IDataEx:IData
  {
    void Clear();
    bool Compacted{get;}
    double CompactedBy{get;}
    IDataEx CompactedData{get;}
    void RecalculateScale();
    void RandomIfNeeded(RandomFlags flags);
    void AdjustSize(IDataArrayEx dataArray, int seriesIndex, int pointIndex);
    void FitNewValue(int seriesIndex, int pointIndex, bool isXValue, double value);
    bool CommitChanges();
    void ReorderSeries(int[] order);
    void ShiftData(int offset);
  }

  /// <summary>
  /// None (0) means no options, and Invalidate is the only named bit a RandomIfNeeded call can
  /// pass.
  /// </summary>
  [Flags]
  public enum RandomFlags
  {
    None       = 0x0000,
    Invalidate = 0x0001,
  }
}
