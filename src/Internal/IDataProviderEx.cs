/*
 * Extends IDataProvider with field-map transformation, column post-processing, series and point
 * counts, and getting and setting a data source. It also declares IDataX and IDataXMethod.
 */
using System.ComponentModel;
using System.Collections;
using IDataSource = System.Collections.IEnumerable;

namespace DravoTec.NetIEClient.Internal
{
  public interface IDataProviderEx : IDataProvider
  {
    FieldMapCollection TransformFieldMap(FieldMapCollection fieldMap);
    PropertyDescriptorCollection PostColumnItems();
    bool DynamicSeriesIndex{get;}
    FieldUsage CurrentFieldUsage{get;set;}
    IDataProvider DataProvider{get;}
    bool ForceRandomData{get;set;}
    object GetDataSource(DravoTec.NetIEClient.Chart chart);
    void SetDataSource(object dataSource);
    int Series{get;set;}
    int Points{get;set;}
  }

  public interface IDataX
  {
    bool DataChanged();
  }

  /// <summary>
  /// Holds one member, DataChanged = 0, named after the single method of IDataX.
  /// </summary>
  public enum IDataXMethod
  {
    DataChanged = 0,
  }
}
