/*
 * Connects a chart to an external data source and copies that source's rows into the chart's data
 * arrays, labels and series headers. Setting DataSource picks an IDataProvider by examining the
 * object: a custom provider, a binding manager from the chart's BindingContext, or an ADO.NET
 * table, set or view. Refresh then rewinds or saves the provider's position and builds or
 * transforms the field map. It counts the field usages, sizes the chart data, reads each row into
 * value and label arrays, writes the column headers and restores the position. While a refresh
 * runs, an Updating flag blocks the provider's change event from triggering another repaint.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text;
using DravoTec.NetIEClient.DataProviders;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient {
  /// <summary>
  /// Defines the data source structure.
  /// </summary>
  /// <remarks>
  /// Use this class to define the way data are retrieved at run-time. The <see cref="DataSource"/>
  /// can be set to:<see langword="null"/> (ASP.NET style), a class implementing the
  /// <see cref="IDataProvider">IDataProvider</see> (custom data source) or
  /// one of the supported ADO.NET data sources.
  /// </remarks>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public sealed class DataSourceSettings : IPersistable, IAssignDataProvider {
    /// <summary>
    /// Used by LabelSeparator whenever no separator has been set or loaded, so a null _labelSep
    /// never reaches the join.
    /// </summary>
    const string DefaultLabelSeparator = " - ";
    /// <summary>
    /// Written into the Y or X array in place of a null or DBNull cell; FromValue cells get 0
    /// instead.
    /// </summary>
    const double HiddenValue = 1e108;
    //
    object _dataSource;
    /// <summary>
    /// Either assigned directly through IAssignDataProvider or found by DetectDataProvider from
    /// _dataSource; null means Refresh does nothing.
    /// </summary>
    IDataProvider _dataProvider;
    Chart _chart;
    //
    enum DataSourceStates {
      Updating = 1,
      Rebinding = 2
    }

    /// <summary>
    /// Built once in the constructor and kept, so the same delegate instance can later be removed
    /// from the provider's event.
    /// </summary>
    DataChangedEventHandler _dataChangedHandler;
    /// <summary>
    /// Bit set of DataSourceStates; Refresh sets Updating for the duration of a reload and clears
    /// it in a finally block.
    /// </summary>
    DataSourceStates _flags;
    /// <summary>
    /// Stays null until the Fields getter or deserialization creates it; a null or empty map makes
    /// EvaluateFields build one from the item properties.
    /// </summary>
    FieldMapCollection _fields;
    DataSourceStyles _style;
    string _labelSep;

    /// <summary>
    /// Constructs a new instance of the <see cref="DataSourceSettings"/> class.
    /// </summary>
    public DataSourceSettings() {
      _dataChangedHandler = new DataChangedEventHandler(this.DataChanged);
      // RewindBeforeReading is the default, so a refresh reads from the first row unless the style
      // is changed.
      _style = DataSourceStyles.RewindBeforeReading;
    }

    /// <exclude/>
    internal DataSourceSettings(Chart chart) : this() {
      _chart = chart;
    }

    void IPersistable.Serialize(bool save, IPersistBase stream) {
      stream.Serialize("LabelSeparator", ref _labelSep);
      // The same call both loads and saves; the third argument is the default value for Flags.
      _style = (DataSourceStyles)stream.Serialize("Flags", _style, DataSourceStyles.RewindBeforeReading);
      _fields = (FieldMapCollection)stream.Serialize("Fields", _fields, "FieldMapCollection", ObjFlags.ImplicitCreate);
    }

    internal void SetChart(Chart chart) {
      _chart = chart;
    }

    /// <exclude/>
    IDataProvider IAssignDataProvider.DataProvider { 
      set { _dataProvider = value; }
    }

    internal IDataProvider DataProvider { 
      get {
        return _dataProvider;
      }
    }

    /// <summary>
    /// Falls back to detecting a provider on the fly without storing it, then unwraps an
    /// IDataProviderEx that wraps an inner provider.
    /// </summary>
    internal IDataProvider GetDataProvider() {
      IDataProvider provider = _dataProvider;
      IDataProviderEx t;

      if (provider == null) {
        provider = DetectDataProvider(_dataSource, _chart);
      }

      if ((t = provider as IDataProviderEx) != null && t.DataProvider != null) {
        return t.DataProvider;
      }

      return provider;
    }
    /// <summary>
    /// Detaching first removes the handler from the old provider before the field is overwritten;
    /// attaching afterwards subscribes to the new one.
    /// </summary>
    internal void ReplaceDataProvider() {
      this.DetachDataChanged();
      _dataProvider = DataSourceSettings.DetectDataProvider(_dataSource, _chart);
      this.AttachDataChanged();
    }

    // detects the data source
    // b.v. if dataSource is a DataTable then we check if there is an active BindingManagerBase present
    /// <exclude/>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static IDataProvider DetectDataProvider(object dataSource, Chart chart) {
      // Precedence: an object that already is an IDataProvider, then a binding manager from the
      // chart, then DataTable, DataSet and DataView; anything else yields null.
      if (dataSource == null) {
        return null;
      }

      IDataProvider provider = dataSource as IDataProvider;

      if (provider != null) {
        IDataProviderEx ex = provider as IDataProviderEx;

        if (ex != null && chart != null) {
          // The returned manager is discarded; indexing the BindingContext has the context create
          // a manager for the provider's source if it has none yet.
          object source = ex.GetDataSource(chart);
          GetBindingManagerBase(source, chart);
        }

        return provider;
      }

      if (chart != null) {
        // When the chart has a BindingContext, a DataTable or DataView is wrapped in a
        // BindingManagerProvider here and never reaches the ADO.NET cases below.
        BindingManagerBase manager = GetBindingManagerBase(dataSource, chart);

        if (manager != null) {
          return new BindingManagerProvider(manager, dataSource);
        }
      }

      DataTable table = dataSource as DataTable;
      if (table != null) {
        return new DataTableProvider(table);
      }

      DataSet set = dataSource as DataSet;

      if (set != null) {
        // A DataSet is read through its first table only.
        return new DataTableProvider(set.Tables[0]);
      }

      DataView view = dataSource as DataView;

      if (view != null) {
        return new DataViewProvider(view);
      }

      return null;
    }

    /// <summary>
    /// Returns null when the control has no BindingContext or the source is null.
    /// </summary>
    static BindingManagerBase GetBindingManagerBase(object dataView, Control control) {
      BindingManagerBase manager = null;
      BindingContext context = control.BindingContext;

      if (context != null) {
        if (dataView != null) {
          manager = context[dataView];
        }
      }

      return manager;
    }
    /// <summary>
    /// Each case unboxes to the exact CLR type, so the TypeCode, which callers take from the
    /// property type, must match the boxed value's type or the cast throws. Strings are parsed with
    /// the chart's culture, dates become OLE Automation numbers, true/false become 1/0, and
    /// unlisted codes such as Object give 0.
    /// </summary>
    double DataToDouble(TypeCode type, object v) {
      switch (type) {
      case TypeCode.Single:
        return (float)v;
      case TypeCode.SByte:
        return (sbyte)v;
      case TypeCode.Byte:
        return (byte)v;
      case TypeCode.Int16:
        return (short)v;
      case TypeCode.Int32:
        return (int)v;
      case TypeCode.Int64:
        return (long)v;
      case TypeCode.DBNull:
        return 0;
      case TypeCode.Boolean:
        return ((bool)v) ? 1 : 0;
      case TypeCode.Char:
        return (char)v;
      case TypeCode.String:
        return double.Parse((string)v, _chart.Culture);
      case TypeCode.UInt16:
        return (ushort)v;
      case TypeCode.UInt32:
        return (uint)v;
      case TypeCode.DateTime:
        return DateConverter.ToOADate((DateTime)v);
      case TypeCode.UInt64:
        return (ulong)v;
      case TypeCode.Double:
        return (double)v;
      case TypeCode.Decimal:
        return decimal.ToDouble((decimal)v);
      }
      return 0;
    }

    /// <summary>
    /// Dates use the X axis label format when the format's numeric value is 5 or more, otherwise
    /// the short date pattern; other non-string values use ToString.
    /// </summary>
    static string DataToString(TypeCode type, object v, Axis axis) {
      if ((type == TypeCode.String)) {
        return (string)v;
      }

      if (type == TypeCode.DateTime) {
        DateTime date = (DateTime)v;
        ValueFormat format = axis.LabelsFormat;

        if ((int)format.Format >= 5) {
          return format.FormatDateTime(date, format.Culture);
        }

        return date.ToShortDateString();
      }
      return v.ToString();
    }
    void DataChanged(object sender, DataChangedEventArgs e) {
      // A Refresh in progress sets Updating, so changes raised while reading do not trigger
      // another repaint.
      if ((_flags & DataSourceStates.Updating) == 0) {
        _chart.RequestRepaint(RepaintFlags.SeriesChanged | RepaintFlags.Force);
      }
    }

    internal void DetachDataChanged() {
      // Only providers reporting the ChangedEvent flag are subscribed to, so only those are
      // unsubscribed.
      if (_dataProvider != null && ((_dataProvider.Flags & DataProviderFlags.ChangedEvent) != 0)) {
        _dataProvider.DataChanged -= _dataChangedHandler;
      }
    }
    internal void AttachDataChanged() {
      if (_dataProvider != null && ((_dataProvider.Flags & DataProviderFlags.ChangedEvent) != 0)) {
        _dataProvider.DataChanged += _dataChangedHandler;
      }
    }

    /// <summary>
    /// BeginUpdate and EndUpdate bracket the reload; the finally block clears Updating and ends the
    /// update even when reading throws.
    /// </summary>
    internal void Refresh() {
      _chart.BeginUpdate();
      _flags |= DataSourceStates.Updating;
      try {
        this._ReloadData();
      }
      finally {
        _flags &= ~DataSourceStates.Updating;
        _chart.EndUpdate();
      }
    }

    void _ReloadData() {
      FieldMapCollection fields;
      PropertyDescriptorCollection propDescs;
      int backupPosition;

      if (_dataProvider == null) {
        return;
      }

      // All reads go to the raw data, which may differ from the chart's Data; the empty-source
      // branch clears both.
      IDataEx rawData = ((IDualData)_chart).RawData;

      if (this.EvaluateFields(out fields, out propDescs, out backupPosition)) {
        FieldCounts counts = new FieldCounts(fields, propDescs);

        // Unless KeepScale is set, axis scales are reset so they are recomputed from the new
        // values.
        if ((_style & DataSourceStyles.KeepScale) == 0) {
          ((IDataAmbient)_chart).ResetAxesScale();
        }

        // Runs before reading, because DataToString checks the X axis label format that this may
        // switch.
        this.PreAllocateSeries(counts);

        // Conditional attributes are suspended during the read only when they would be serialized,
        // then recalculated once after ResumeUpdate.
        bool conditional = _chart.ShouldSerializeConditionalAttributes();
        if (conditional) {
          _chart.ConditionalAttributes.SuspendUpdate();
        }

        bool swapped;
        try {
          this.DeduceOrientation(rawData, counts, out swapped);
          this.ReadData(rawData, fields, propDescs, counts, swapped);
          this.ReadHeaders(rawData, fields, propDescs, swapped);
          rawData.CommitChanges();
        }
        finally {
          if (conditional) {
            _chart.ConditionalAttributes.ResumeUpdate();
          }
        }

        if (conditional) {
          _chart.ConditionalAttributes.Recalculate();
        }

        // Puts the cursor back: -1 after a rewind, or the position saved before reading when
        // rewinding is off.
        _dataProvider.Position = backupPosition;
        return;
      }

      // No first row: the data is cleared, and design mode or a provider asking for random data
      // gets random sample data.
      rawData.Clear();
      IDataEx chartData = ((IDualData)_chart).Data;

      if (rawData != chartData) {
        chartData.Clear();
      }

      IDataProviderEx provider = _dataProvider as IDataProviderEx;

      if (_chart.IsDesignMode || (provider != null && provider.ForceRandomData)) {
        _chart.RandomData.Update();
      }
    }

    /// <summary>
    /// Returns false when the provider has no first row; true means the provider now sits on the
    /// first row to read and propDescs is filled.
    /// </summary>
    bool EvaluateFields(out FieldMapCollection fields, out PropertyDescriptorCollection propDescs, out int backupPosition) {
      IDataProviderEx provider = _dataProvider as IDataProviderEx;

      fields = _fields;
      propDescs = null;

      if (provider != null) {
        // An IDataProviderEx may replace the stored field map with its own transformed map.
        fields = provider.TransformFieldMap(_fields);
      }

      backupPosition = -1;

      if ((_style & DataSourceStyles.RewindBeforeReading) == 0) {
        backupPosition = _dataProvider.Position;
      }
      else {
        // -1 puts the cursor before the first row, so the MoveNext below lands on row 0; otherwise
        // MoveNext advances from the current position.
        _dataProvider.Position = -1;
      }

      if (!_dataProvider.MoveNext()) {
        return false;
      }

      propDescs = _dataProvider.GetItemProperties();

      if (fields == null || fields.Count == 0) {
        // A map built here is only local to this refresh and is not stored in _fields.
        fields = new FieldMapCollection(this);
        fields.BuildFields(propDescs);
      }

      return true;
    }

    /// <summary>
    /// Unswapped, each Value field is a series and each row a point; swapped, each row is a series
    /// and each Value field a point. Example: 10 rows and 3 Value fields give 3 series of 10
    /// points, or 10 series of 3 points when swapped.
    /// </summary>
    void DeduceOrientation(IDataEx chartData, FieldCounts counts, out bool swapped) {
      int seriesCount, seriesValCount;

      swapped = (_style & DataSourceStyles.Transpose) != 0;

      // One X field with several Value fields overrides Transpose and forces the unswapped layout.
      if (counts.XValueCount == 1 && counts.ValueCount > 1) {
        swapped = false;
      }

      int count = _dataProvider.Count;

      if (swapped) {
        // A count of -1 means the provider cannot report its row count: one series when swapped,
        // zero points when unswapped.
        if (count == -1) {
          seriesCount = 1;
        }
        else {
          seriesCount = count;
        }
        seriesValCount = counts.ValueCount;
      }
      else {
        seriesCount = counts.ValueCount;

        if (count != -1) {
          seriesValCount = _dataProvider.Count;
        }
        else {
          seriesValCount = 0;
        }
      }

      IDataProviderEx provider = _dataProvider as IDataProviderEx;

      // Providers flagged RequiredDataSize are also told the final dimensions.
      if (provider != null && (_dataProvider.Flags & DataProviderFlags.RequiredDataSize) != 0) {
        provider.Series = seriesCount;
        provider.Points = seriesValCount;
      }

      chartData.Clear();
      chartData.Series = seriesCount;
      chartData.Points = seriesValCount;
    }
    /// <summary>
    /// Sets the X axis format to Date when an XValue or Label column is DateTime and to None
    /// otherwise, changing it only if the date state differs.
    /// </summary>
    void PreAllocateSeries(FieldCounts counts) {
      Axis axisX = _chart.AllSeries.AxisX;

      if (counts.HasDateTimeColumn) {
        if (!axisX.LabelsFormat.IsDateTime) {
          axisX.LabelsFormat.Format = AxisFormat.Date;
        }
      }
      else {
        if (axisX.LabelsFormat.IsDateTime) {
          axisX.LabelsFormat.Format = AxisFormat.None;
        }
      }
    }
    /// <summary>
    /// Walks every row from the current one onwards, filling cells by running series and point
    /// counters. Unswapped, each Value field advances series, and each row ends with point+1 and
    /// series reset to 0. Example: fields Label, Value A, Value B on row 0 give labels[0],
    /// values[0,0], values[1,0], then point 1. Swapped, each Value field advances point and each
    /// row advances series.
    /// </summary>
    void ReadData(IDataEx chartData, FieldMapCollection fields, PropertyDescriptorCollection propDescs, FieldCounts counts, bool swapped) {
      Axis axisX = _chart.AllSeries.AxisX;
      IDataProviderEx provider = _dataProvider as IDataProviderEx;
      IDataArray values, valuesX, valuesFrom;
      ILabelCollection labels, keyLabels;
      StringBuilder labelBuilder, keyLabelBuilder;
      bool dynamicIndex;

      if (provider != null) {
        // When the provider turns off dynamic indexing, Value and XValue fields no longer move the
        // counters, so ColumnHeading and RowHeading fields must set them; they have to precede the
        // Value fields in the map. Example: ColumnHeading 3, RowHeading 7, Value 42 writes
        // values[3,7] = 42.
        dynamicIndex = provider.DynamicSeriesIndex;
      }
      else {
        dynamicIndex = true;
      }

      // Used to treat a DBNull cell like null.
      TypeCode nullType = Type.GetTypeCode(DBNull.Value.GetType());
      this.AllocData(chartData, counts, swapped, out values, out valuesX, out valuesFrom, out labels, out keyLabels);

      labelBuilder = new StringBuilder(512);
      keyLabelBuilder = new StringBuilder(512);

      int series = 0, xSeries = 0, point = 0, xPoint = 0, index = 0;

      do {
        object row = _dataProvider.Current;

        foreach (FieldMap fieldMap in fields) {
          // Fields with no matching property are skipped entirely and move no counters.
          PropertyDescriptor prop = propDescs.Find(fieldMap.Name, true);

          if (prop == null) {
            continue;
          }

          TypeCode valueType = Type.GetTypeCode(prop.PropertyType);

          if (provider != null) {
            // Lets an IDataProviderEx know which usage the next GetValue serves.
            provider.CurrentFieldUsage = fieldMap.Usage;
          }

          object val = prop.GetValue(row);
          bool isDBNull = (val == null) || Type.GetTypeCode(val.GetType()) == nullType;
          string text;

          switch (fieldMap.Usage) {
          case FieldUsage.Value:
            values[series, point] = isDBNull ? HiddenValue : this.DataToDouble(valueType, val);
            if (dynamicIndex) {
              if (swapped) {
                point++;
              }
              else {
                series++;
              }
            }
            break;
          case FieldUsage.KeyLabel:
            if (isDBNull || keyLabels == null) {
              break;
            }
            text = DataToString(valueType, val, axisX);
            // A single key label in the unswapped layout is stored directly at the row index;
            // otherwise pieces are joined and stored once the row is finished.
            if (counts.KeyLabelCount == 1 && !swapped) {
              keyLabels[index] = text;
              break;
            }
            if (keyLabelBuilder.Length != 0) {
              keyLabelBuilder.Append(LabelSeparator);
            }
            keyLabelBuilder.Append(text);
            break;
          case FieldUsage.XValue:
            valuesX[xSeries, xPoint] = isDBNull ? HiddenValue : this.DataToDouble(valueType, val);
            if (dynamicIndex) {
              if (swapped) {
                xPoint++;
              }
              else {
                xSeries++;
              }
            }
            break;
          case FieldUsage.FromValue:
            // FromValue shares the Y counters, so it goes to the same cell as the most recently
            // advanced Value position and does not move the counters.
            valuesFrom[series, point] = isDBNull ? 0 : this.DataToDouble(valueType, val);
            break;
          case FieldUsage.Label:
            if (isDBNull || labels == null) {
              break;
            }
            text = DataToString(valueType, val, axisX);
            if (counts.LabelCount == 1 && !swapped) {
              labels[index] = text;
              break;
            }
            // Several label fields on one row are joined, e.g. North and East become "North -
            // East" with the default separator.
            if (labelBuilder.Length != 0) {
              labelBuilder.Append(LabelSeparator);
            }
            labelBuilder.Append(text);
            break;
          case FieldUsage.ColumnHeading:
            if (isDBNull) {
              break;
            }
            // ColumnHeading sets both series counters to the cell's numeric value, truncated to
            // int.
            series = xSeries = (int)this.DataToDouble(valueType, val);
            break;
          case FieldUsage.RowHeading:
            if (isDBNull) {
              break;
            }
            // RowHeading sets the point counters and the label index together, so labels follow
            // the same row position.
            xPoint = point = index = (int)this.DataToDouble(valueType, val);
            break;
          } //switch
        }

        if (swapped) {
          // Keeps the series attributes in step with the data before this row's labels are written
          // into them in the swapped layout.
          PreAddColumns(chartData);
        }

        // Joined labels are flushed at row end, and the builder is emptied for the next row.
        if (labels != null && (counts.LabelCount > 1 || (counts.LabelCount == 1 && swapped))) {
          labels[index] = labelBuilder.ToString();
          labelBuilder.Length = 0;
        }
        if (keyLabels != null && (counts.KeyLabelCount > 1 || (counts.KeyLabelCount == 1 && swapped))) {
          keyLabels[index] = keyLabelBuilder.ToString();
          keyLabelBuilder.Length = 0;
        }

        if (swapped) {
          series++;
          xSeries++;
          point = xPoint = 0;
        } else {
          point++;
          xPoint++;
          xSeries = series = 0;
        }

        index++;
      } while (_dataProvider.MoveNext());
    }

    /// <summary>
    /// Picks the target arrays: X only when an XValue field exists, shared across series when there
    /// is exactly one, and FromValue only when one exists. With KeepLabels set, both label
    /// collections stay null, so label fields are skipped. Swapped, labels go to the series
    /// attributes instead of the value legend.
    /// </summary>
    void AllocData(IDataEx chartData, FieldCounts counts, bool swapped, out IDataArray values, out IDataArray valuesX, out IDataArray valuesFrom, out ILabelCollection labels, out ILabelCollection keyLabels) {
      values = chartData.Y;

      if (counts.XValueCount > 0) {
        valuesX = chartData.X;
        valuesX.Shared = counts.XValueCount == 1;
      } else {
        valuesX = null;
      }
      if (counts.FromValueCount > 0) {
        valuesFrom = chartData.YFrom;
      }
      else {
        valuesFrom = null;
      }

      labels = null;
      keyLabels = null;

      if ((_style & DataSourceStyles.KeepLabels) == 0) {
        labels = swapped ? chartData.GetSeriesAttributes() : chartData.GetValuesLegend(false);
        labels.Clear();
        keyLabels = swapped ? chartData.GetSeriesAttributes() : chartData.GetValuesLegend(true);
        keyLabels.Clear();
      }
    }

    /// <summary>
    /// Writes series headers unless KeepSeriesLegend is set or the provider lacks ColumnNames. An
    /// IDataProviderEx that returns post-column items supplies the headers from their display
    /// names; otherwise each Value field's display name is used in field-map order. Swapped, the
    /// headers go to the value legend instead.
    /// </summary>
    void ReadHeaders(IDataEx chartData, FieldMapCollection fields, PropertyDescriptorCollection propDescs, bool swapped) {
      DataProviderFlags flags = _dataProvider.Flags;
      ILabelCollection headers;

      if ((_style & DataSourceStyles.KeepSeriesLegend) != 0) {
        return;
      }

      if ((flags & DataProviderFlags.ColumnNames) == 0) {
        return;
      }

      IDataProviderEx ex = _dataProvider as IDataProviderEx;

      PreAddColumns(chartData);

      if (swapped) {
        headers = chartData.GetValuesLegend(false);
      }
      else {
        headers = chartData.GetSeriesAttributes();
      }
      headers.Clear();

      if (ex != null) {
        propDescs = ex.PostColumnItems();

        if (propDescs != null) {
          int fieldsOffset = 0;

          foreach (PropertyDescriptor descriptor in propDescs) {
            headers[fieldsOffset++] = descriptor.DisplayName;
          }

          // Clearing fields makes the return below skip the field-based naming.
          fields = null;
        }
      }
      else {
        propDescs = null;
      }

      if (fields == null) {
        return;
      }

      int i = 0;

      foreach (FieldMap field in fields) {
        if (field.Usage != FieldUsage.Value) {
          continue;
        }

        string name = field.DisplayName;

        if (propDescs != null) {
          PropertyDescriptor prop = propDescs.Find(field.Name, true);

          if (prop != null) {
            name = prop.DisplayName;
          }
        }
        headers[i++] = name;
      }
    }

    static void PreAddColumns(IData chartData) {
      chartData.GetSeriesAttributes().SyncWithData(chartData);
    }

    /// <summary>
    /// Resolves the underlying DataTable from a DataTable or a BindingSource: its list's DataView
    /// table, else the DataSet table named by DataMember, else the set's first table. Other objects
    /// give null.
    /// </summary>
    static DataTable GetDataTable(object obj) {
      DataTable table = obj as DataTable;

      if (table != null) {
        return table;
      }

      BindingSource source = obj as BindingSource;

      if (source == null) {
        return null;
      }

      DataView view = source.List as DataView;

      if (view != null) {
        return view.Table;
      }
      DataSet set = source.DataSource as DataSet;

      if (set == null) {
        return null;
      }

      if (!String.IsNullOrEmpty(source.DataMember)) {
        return set.Tables[source.DataMember];
      }
      return set.Tables[0];
    }

    // read data from data source and pass it to the chart
    public void ReloadData() {
      // Reads synchronously through Refresh, with the same update bracketing.
      this.Refresh();
    }

    // accessors

    /// <summary>
    /// Contains the definition of the data fields used to generate the current chart style.
    /// </summary>
    /// <remarks>
    /// This property contains a collection of mappings between the fields of the <see cref="DataSource"/>
    /// and the series at chart level. The mapping identifies the data-series the fields concur to build.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    public FieldMapCollection Fields {
      get {
        // Created on first access, so callers can add mappings before any data source is set.
        if (_fields == null) {
          _fields = new FieldMapCollection(this);
        }
        return _fields;
      }
    }
    /// <summary>
    /// Indicates to DravoTec how to read data from <see cref="DataSource"/>.
    /// </summary>
    /// <remarks> 
    /// Read or supply data. This class is used in conjunction with the <see cref="DataSourceSettings"/> class.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public DataSourceStyles Style {
      get {
        return _style;
      }
      set {
        _style = value;
      }
    }

    /// <summary>
    /// Unlike the DataSource setter, this neither rewires the change event nor reloads.
    /// </summary>
    internal void SetDataSource(object dataSource) {
      _dataSource = dataSource;
      _dataProvider = DetectDataProvider(_dataSource, _chart);
    }

    /// <summary>
    /// Indicates the source of the data.
    /// </summary>
    /// <remarks> 
    /// Supported data sources:
    /// <list type="bullet">
    /// <item>
    /// <term><see cref="IDataProvider">IDataProvider</see></term>
    /// <description>Implements a simple enumerator-like  to data sources.</description>
    /// </item>
    /// <item>
    /// <term><see cref="DataSet"/></term>
    /// <description>ADO.NET data source. uses the first table. </description>
    /// </item>
    /// <item>
    /// <term><see cref="DataTable"/></term>
    /// <description>ADO.NET data source.</description>
    /// </item>
    /// <item>
    /// <term><see cref="DataView"/></term>
    /// <description>
    /// ADO.NET data source. This object is not visualized.
    /// However it is used when <see cref="Chart"/> inside
    /// a Forms application (WBCF) for proper synchronization with forms controls.</description>
    /// </item>
    /// </list>
    /// </remarks>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object DataSource {
      get {
        return _dataSource;
      }
      set {
        _flags &= ~DataSourceStates.Rebinding;

        // A reload happens when the resolved table has rows, when the provider is not a binding
        // manager wrapper, or when the provider does not ask to delay reading until binding.
        // Example: a binding-manager provider with DelayReadToBind over an empty table does not
        // reload; it shows random data in design mode and otherwise only requests a repaint.
        bool reload = false;
        DataTable table = null;
        table = GetDataTable(value);

        if (table == null) {
          DataView dataView = value as DataView;

          if (dataView != null) {
            table = dataView.Table;
          }
          else {
            table = value as DataTable;
          }
        }

        if (table != null && table.Rows.Count != 0) {
          reload = true;
        }

        _dataSource = value;
        // Re-detects the provider and moves the change handler from the old provider to the new
        // one.
        this.ReplaceDataProvider();

        if (_dataProvider != null) {
          if (!(_dataProvider is BindingManagerProvider)) {
            reload = true;
          }

          if ((_dataProvider.Flags & DataProviderFlags.DelayReadToBind) == 0) {
            reload = true;
          }
        }

        string name;

        if (table != null) {
          name = table.TableName;
        }
        else {
          name = "";
        }

        // A table with this name only triggers random data and is not read.
        if (name == "DravoTec.Wizard.DataTable") {
          _chart.RandomData.Update();
          return;
        }

        if (name == "DravoTec.Wizard.DesignData") {
          // A table with this name carries the real source in its Data extended property, which is
          // then bound and read.
          _dataSource = table.ExtendedProperties["Data"];
          this.ReplaceDataProvider();
          this.Refresh();
          return;
        }

        if (reload) {
          this.Refresh();
          return;
        }

        if (_chart.IsDesignMode) {
          _chart.RandomData.Update();
          return;
        }

        _chart.RequestRepaint(RepaintFlags.SeriesChanged | RepaintFlags.Force);
      }
    }

    /// <summary>
    /// Specifies the separator between label pieces.
    /// </summary>
    /// <remarks>
    /// A data label for such a series is created taking the labels and joining them together in a single string using this property.
    /// </remarks>
    [DefaultValue(" - ")]
    public string LabelSeparator {
      get {
        // An empty string is kept, so labels are joined with no separator; only null falls back to
        // the default.
        if (_labelSep != null) {
          return _labelSep;          
        }
        return DefaultLabelSeparator;
      }
      set {
        _labelSep = value;
      }
    }

    /// <summary>
    /// Counts the field map's usages once per refresh, and notes whether any XValue or Label
    /// field's property is DateTime. Every field is counted even if it has no matching property;
    /// only the type check needs the descriptor. The type check stops once a DateTime column has
    /// been found.
    /// </summary>
    class FieldCounts {
      public readonly int ValueCount;
      public readonly int XValueCount;
      public readonly bool HasDateTimeColumn;
      public readonly int FromValueCount;
      public readonly int LabelCount;
      public readonly int KeyLabelCount;

      public FieldCounts(FieldMapCollection fields, PropertyDescriptorCollection descriptors) {
        foreach (FieldMap fieldMap in fields) {

          bool checkType = false;

          switch(fieldMap.Usage) {
          case FieldUsage.Value:
            ValueCount++;
            break;
          case FieldUsage.KeyLabel:
            KeyLabelCount++;
            break;
          case FieldUsage.XValue:
            XValueCount++;
            checkType = true;
            break;
          case FieldUsage.FromValue:
            FromValueCount++;
            break;
          case FieldUsage.Label:
            LabelCount++;
            checkType = true;
            break;
          } // switch

          if (!checkType || HasDateTimeColumn) {
            continue;
          }
          PropertyDescriptor descriptor = descriptors.Find(fieldMap.Name, true);

          if (descriptor == null) {
            continue;
          }

          TypeCode cod = Type.GetTypeCode(descriptor.PropertyType);

          if (cod == TypeCode.DateTime) {
            HasDateTimeColumn = true;
          }
        }
      }
    }
  }
}
