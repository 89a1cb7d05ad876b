/*
 * Extends IDataArray with a settable IDataEx reference and operations to resize, reorder, remove
 * series and shift data.
 */
namespace DravoTec.NetIEClient.Internal
{
	public interface IDataArrayEx: IDataArray
	{
    IDataEx Data
    {
      get;
      set;
    }
    void SetSize(int seriesCount, int pointCount, bool allocHidden);
    void ReorderSeries(int[] order);
    void RemoveSeries(int seriesIndex);
    void ShiftData(int offset);
	}
}
