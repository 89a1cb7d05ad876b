/*
 * Declares the callbacks a chart data object makes into its host. These cover fitting new values
 * to an axis, reporting data and size changes, adjusting and resetting axis scale, invalidating
 * points, scrolling the plot area, and design-time data-source columns. IDataSource is aliased to
 * IEnumerable for this file.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using IDataSource =System.Collections.IEnumerable;

namespace DravoTec.NetIEClient.Internal
{
  public interface IDataAmbient : IAmbient
  {
    bool FitNewValue(Axis axis, int series, int point, double value);
    void DataChanged(IData data);
    void DataSizeChanged(IData data);
    void AdjustAxesScale();
    void ResetAxesScale();
    SeriesAttributesCollection GetSeriesAttributes(IData data);
    ILabelCollection GetValuesLegend(IData data, bool keys);
    void InvalidatePoint(int pointIndex, GalleryProp typeProp, bool invalidatePrevious, bool includeLegend, int extraDistance);
    void ScrollPlotArea(int increment, bool scrollLabels, bool useStep);
    void SetData(DataValues data);
    ISite Site
    {
      get;
    }
    void ChangeDataSourceAtDesignTime();
    PropertyDescriptorCollection CurrentDataSourceColumns
    {
      get;
    }
    PropertyDescriptorCollection GetDataSourceColumns(object dataSource);
    void ReadFromDataProvider(IDataProvider dataProvider);
  }
}
