using System;
using DravoTec.NetIEClient;
namespace DravoTec.NetIEClient
{
    #region enum AxisStyles
    /// <summary>
    /// Flags representing the axis flat/three-dimensional styles.
    /// </summary>
    [Flags]
    public enum AxisStyles
    {
        /// <summary>
        /// Hides the text of this axis.
        /// </summary>
        HideText = 1,
        /// <summary>
        /// Pressing the axis displays the AxisSections dialog for this axis.
        /// </summary>
        Notify = 0x2,
        /// <summary>
        /// Adds a line for major labels and a line for minor labels.
        /// </summary>
        Show2Levels = 0x4,
        /// <summary>
        /// Suggests the draw provider to display axis labels on one line.  
        /// </summary>
        SingleLine = 0x8,
        /// <summary>
        /// Draws another axis line to cross it at the 0 location on the axis.
        /// </summary>
        BreakZero = 0x20,
        /// <summary>
        /// Hides the axis, but not the labels and grid lines.
        /// </summary>
        Hide = 0x40,
        /// <summary>
        /// Activates this axis's Z value clipping.
        /// </summary>
        NotClipped = 0x80,
        /// <summary>
        /// When the PlotAreaOnly flag is used, the labels are centered within 
        /// the Plot Area. Additionally, if the PlotAreaOnly flag is not used, 
        /// the first and last labels can span over a non-graph area (for example, 
        /// "Centered" axis composed by the labels: January, February, March 
        /// would have "January" on the Y axis area).
        /// </summary>
        Centered = 0x200,
        /// <summary>
        /// Automatically rotates the axis text 90 degree when there is not 
        /// enough space to draw it horizontally.
        /// </summary>
        RotateText = 0x400,
        /// <summary>
        /// Makes the major tick marks to span both inside and outside of this axis.
        /// </summary>
        LongTick = 0x800,
        /// <summary>
        /// The axis scale is automatically adjusted to the data series extreme points.
        /// </summary>
        AutoScale = 0x1000,
        /// <summary>
        /// Forces the zero to be included in this axis scale.
        /// </summary>
        ForceZero = 0x2000,
        /// <summary>
        /// Makes the axis labels partially cut to fit the axis.
        /// </summary>
        ShowEnds = 0x4000,
        /// <summary>
        /// When AxisStyles.RoundStep is used, the chart will calculate "nice" step divisions for axes that have 
        /// the AxisStyles.AutoScale active. That flag is turned on by default.
        /// You can evaluate the variable AxisY.Step to obtain the step used in this axis. It is a non-quite 
        /// readable number though, but AxisY.SafeStep will return an easier to understand number.
        /// </summary>
        RoundStep = 0x8000,
        /// <summary>
        /// Prevents the chart from ignoring labels that do not fit in the axis size
        /// </summary>
        IgnoreLabels = 0x10000,
        /// <summary>
        /// GridFront is not part of Default, so an axis using the default styles has it cleared.
        /// </summary>
        GridFront = 0x20000,
        /// <summary>
		/// Inverts an axis by swapping its start and end values.
		/// </summary>
        Inverted = 0x40000,
        /// <summary>
        /// Not available.
        /// </summary>
        DetectArea = 0x80000,
        /// <summary>
        /// For logarithmic axes, shows each intermediate step in the labels. 
        /// Specially useful when the logarithmic axes AxisType is Log10.
        /// </summary>
        ShowIntermediateLogLabels = 0x100000,
        /// <summary>
        /// Indicates if the AxisY will automatically detect its "simple" division step.
        /// </summary>
        AutoMinorStep= 0x200000,
        /// <summary>
        /// Indicates if the axis labels will automatically try to align their first "simple" step, 
        /// using the smallest extreme at the axis as a starting point.
        /// </summary>
        AutoFirstLabel= 0x400000,
        /// <summary>
        /// Indicates if the axis labels will automatically align and round to the closest "simple" step, 
        /// depending too on the step size.
        /// </summary>
        AutoCenter= 0x800000,
        /// <summary>
        /// Causes labels to be fixed when axis is right aligned.
        /// </summary>
        FixRightAligned= 0x1000000,
        /// <summary>
        /// AutoLabelLayout has no summary but is part of Default. Any style value derived from
        /// Default carries it unless it is cleared explicitly.
        /// </summary>
        AutoLabelLayout = 0x2000000,
        /// <summary>
        /// Allows minor step values to be a fraction of the useful unit. 
        /// E.g. if the step is 1 day, half a day is allowed.
        /// </summary>
        AllowHalf= 0x4000000,
        /// <summary>
        /// Highlights the axis labels of the values under the mouse cursor.
        /// </summary>
        HighlightValues = 0x8000000,
        /// <summary>
        /// Aligns the axis labels to the left instead of center
        /// </summary>
        LeftAligned = 0x10000000,
        /// <summary>
        /// Prevents changes to be done to this axis automatically.
        /// </summary>
        DoNotReset  = 0x20000000,
        /// <summary>
        /// Default combines thirteen flags into 0x0EE8B828. HideText, Hide, Inverted, Centered,
        /// RotateText and DoNotReset are all off in it. Because this is a [Flags] enum, test one
        /// style with a mask or HasFlag rather than comparing against Default.
        /// </summary>
        Default     = SingleLine| BreakZero| LongTick| AutoScale| ForceZero| RoundStep| DetectArea| AutoMinorStep| AutoFirstLabel| AutoCenter| AutoLabelLayout| AllowHalf| HighlightValues
    }
    #endregion enum AxisStyles


    #region enum BarShape
    /// <summary>
    /// Shape of the 3D points.
    /// </summary>
    public enum BarShape
    {
        /// <summary>
        /// Rectangle is 0, so a zero-initialized field or default(BarShape) reads as Rectangle.
        /// </summary>
        Rectangle = 0,
        Cylinder = 1,
        Cone = 2,
        Pyramid = 3
    }
    #endregion enum BarShape


    #region enum BorderEffect
    /// <summary>
    /// Specifies possible decoration effects for the chart control.
    /// </summary>
    public enum BorderEffect
    {
        /// <summary>
        /// No border.
        /// </summary>
        None = 0,
        /// <summary>
        /// Raised.
        /// </summary>
        Raised = 1,
        /// <summary>
        /// Light.
        /// </summary>
        Light = 2,
        /// <summary>
        /// Dark.
        /// </summary>
        Dark = 3,
        /// <summary>
        /// Opposite.
        /// </summary>
        Opposite = 4,
        /// <summary>
        /// Shadow.
        /// </summary>
        Shadow = 5
    }
    #endregion enum BorderEffect


    #region enum ChartStyles
    /// <summary>
    /// Flags representing the chart styles.
    /// </summary>
    [Flags]
    public enum ChartStyles
    {
        /// <summary>
        /// TrackMouse and GetTipDrag below have no summary, and neither is in Default, so both
        /// start cleared.
        /// </summary>
        TrackMouse = 0x1,
        /// <summary>
        /// Makes the chart control paint itself buffered (needs DoubleBuffer style to work).
        /// </summary>
        DoubleBuffer = 0x2,
        GetTipDrag = 0x4,
        /// <summary>
        /// Used in the Legend behavior to make it turn off data reading.
        /// </summary>
        NoLegInvalidate = 0x8,
        /// <summary>
        /// Enables the automatic painting of the series point markers. 
        /// For bar, point, line, area and FastLine galleries, that means that the PointMarkers are 
        /// painted automatically at the top of the marker at component (x, y) or (x, y, z).
        /// This flag should not be enabled when using the PrePaintMarker and PostPaintMarker events. 
        /// </summary>
        PaintMarker = 0x20,
        /// <summary>
        /// Uses this chart as a control-master in a master-detail scenario.
        /// </summary>
        OnlyChart = 0x40,
        SideBySide = 0x100,
        /// <summary>
        /// Makes the Chart control paint using a monochromatic palette. One can use when 
        /// the control binds events, so a special palette is needed to paint the Chart control
        /// dependent but not seeing events.
        /// </summary>
        Monochrome = 0x200,
        /// <summary>
        /// Saves the background outside the plot area between two successive paints when scrolling or zooming.
        /// </summary>
        CacheImage = 0x400,
        /// <summary>
        /// Exports the x values after and along with the y values of the series 
        /// (used with the SaveToFile/LoadFromFile methods).
        /// </summary>
        ExportXValues = 0x4000,
        /// <summary>
        /// Fast snapshot of each legend entry for performance reasons oriented to the Chart 
        /// with large ammount of data points. 
        /// Hence, one can not edit such legend entries.
        /// </summary>
        FastLegends = 0x8000,
        /// <summary>
        /// Draws a track of the cursor to give a representation of the plot position (raises MouseOverPlotArea event).
        /// </summary>
        Crosshairs = 0x10000,
        /// <summary>
        /// Default is ON.
        /// Turn on or off the GetTip events for the control. 
        /// You must use this style for GetTips to appear while using the Chart control
        /// windowless (runtime transparent-mode).
        /// </summary>
        ToolTips = 0x20000,
        /// <summary>
        /// Causes menus to be populated only when displayed.
        /// </summary>
        MenusOnDemand = 0x40000,
        /// <summary>
        /// Displays integrated scrollbars when scrolling or the chart control is the master in an OnlyChart relationship.
        /// </summary>
        ScrollBars = 0x80000,
        /// <summary>
        /// Allows the chart control to be scrolled using any available mouse pointing device, 
        /// normally the mouse. When the user clicks anywhere in the ActiveObject, one can 
        /// move the plot area using the mouse drag, or similar, action.
        /// When scrolling is at its minimum or maximum, the mouse action has no effect.
        /// </summary>
        AllowScroll = 0x100000,      
        /// <summary>
        /// Enables the user to edit the scales of the chart control.
        /// </summary>
        /// <remarks>
        /// Flags the control to ignore the DataElement axis scaling functionality 
        /// that would be omitted when binding to an IDataArray.
        /// </remarks>
        ForceDataDriven = 0x200000,
        /// <summary>
        /// Provides chart control compatibility with previous versions.
        /// </summary>
        UseCallbacksForEvents = 0x400000,
        /// <summary>
        /// Assembly identification will only use the Assembly Name instead of the whole FullName
        /// </summary>
        AssemblyNameOnly = 0x8000000,
        /// <summary>
        /// HideZLabels uses 0x40000000, the highest positive bit of the int underlying type. A new
        /// flag has to take a free lower bit such as 0x800000, 0x1000000, 0x2000000 or 0x4000000.
        /// NoTextSmoothing, PaintNoChart and HideZLabels are not in Default.
        /// </summary>
        NoTextSmoothing = 0x10000000,
        /// <summary>
        /// Makes sure the control will paint the border but not the series or axes
        /// </summary>
        PaintNoChart = 0x20000000,

        /// <summary>
        /// Hides the visual representation of ZValues
        /// </summary>
        HideZLabels = 0x40000000,

        /// <summary>
        /// Default is 0x1E4402: DoubleBuffer, CacheImage, ExportXValues, ToolTips, MenusOnDemand,
        /// ScrollBars and AllowScroll. PaintMarker, Crosshairs, Monochrome and TrackMouse stay off.
        /// </summary>
        Default= DoubleBuffer | CacheImage | ExportXValues | ToolTips | MenusOnDemand | ScrollBars | AllowScroll
    }
    #endregion enum ChartStyles


    #region enum ContentLayout
    /// <summary>
    /// Spread is 0, so an unset ContentLayout reads as Spread.
    /// </summary>
    public enum ContentLayout
    {
        Spread = 0,
        Near = 1,
        Center = 2,
        Far = 3
    }
    #endregion enum ContentLayout


    #region enum CustomGridLineStyles
    /// <summary>
    /// Bit 0x4 has no member. Combine styles with |; for example, HideText | ShowValue is 0x81.
    /// </summary>
    [Flags]
    public enum CustomGridLineStyles
    {
        None = 0,
        HideText = 0x1,
        Hide = 0x2,
        BackOnly = 0x8,
        ColorText = 0x10,
        HideLine = 0x20,
        OutsideText = 0x40,
        ShowValue = 0x80
    }
    #endregion enum CustomGridLineStyles


    #region enum DataGridHighlightStyle
    /// <summary>
    /// This is a plain enum, not [Flags], so exactly one mode applies; None (0) is the default.
    /// </summary>
    public enum DataGridHighlightStyle
    {
        None = 0,
        Auto = 1,
        Marker = 2,
        Series = 3
    }
    #endregion enum DataGridHighlightStyle


    #region enum DataSourceStyles
    /// <summary>
    /// Default is RewindBeforeReading alone (0x1000), so it differs from None (0) only in that bit.
    /// Bits 0x1 to 0x4 and 0x100 have no member.
    /// </summary>
    [Flags]
    public enum DataSourceStyles
    {
        KeepScale = 0x8,
        Transpose = 0x10,
        UseBlobText = 0x20,
        KeepSeriesLegend = 0x40,
        KeepLabels = 0x80,
        ReadXValues = 0x200,
        ReadYFromValues = 0x400,
        DatesAsLabels = 0x800,
        RewindBeforeReading = 0x1000,
        None = 0,
        Default = RewindBeforeReading
    }
    #endregion enum DataSourceStyles


    #region enum FieldUsage
    /// <summary>
    /// Values are not in declaration order: KeyLabel is 4 and FromValue is 5, although FromValue is
    /// listed first. Code that stores or compares these must rely on the numbers, not the list
    /// order.
    /// </summary>
    public enum FieldUsage
    {
        Default = 0,
        Label = 1,
        Value = 2,
        XValue = 3,
        FromValue = 5,
        KeyLabel = 4,
        ColumnHeading = 6,
        RowHeading = 7,
        NotUsed = 8
    }
    #endregion enum FieldUsage


    #region Enums FileContents & FileFormat
    /// <summary>
    /// Flags representing one or more sections of a disk file containing chart information for load or save.
    /// </summary>
    [Flags]
    public enum FileContents
    {
        /// <summary>
        /// General section containing chart properties (not series).
        /// </summary>
        General = 0x1,
        /// <summary>
        /// Section containing information about the fonts.
        /// </summary>
        Fonts = 0x2,
        /// <summary>
        /// Section containing information about the chart scale (data values).
        /// </summary>
        Scale = 0x4,
        /// <summary>
        /// Section containing information about the chart titles.
        /// </summary>
        Titles = 0x8,	// not TitlesText
        /// <summary>
        /// Section containing information about the colors and styles.
        /// </summary>
        ColorsAndStyles = 0x10,
        /// <summary>
        /// Section containing information about the series attributes.
        /// </summary>
        SeriesAttributes = 0x20,
        /// <summary>
        /// Section containing information about a per point attributes.
        /// </summary>
        PerPointAttributes = 0x40,
        /// <summary>
        /// Section containing information about the text placeholders.
        /// </summary>
        Text = 0x80,
        /// <summary>
        /// Section containing the chart data (values).
        /// </summary>
        Data = 0x200,
        /// <summary>
        /// Section indicating if dockable bars are to be loaded or saved.
        /// </summary>
        DockableBars = 0x400,
        /// <summary>
        /// Section indicating if extensions are to be loaded or saved.
        /// </summary>
        Extensions = 0x800,
        /// <summary>
        /// Section to save and load S3DPositions: the original 3D column printer offsets.
        /// </summary>
        PrinterInfo = 0x1000,
        /// <summary>
        /// Section containg information regarding loading custom pictures.
        /// </summary>
        Pictures = 0x2000,
        /// <summary>
        /// Section containg information regarding axis sections settings.
        /// </summary>
        AxisSections = 0x4000,
        /// <summary>
        /// Stores information regarding the custom gridlines.
        /// </summary>
        CustomGridlines = 0x8000,
        /// <summary>
        /// License, Internet, ScrollZoomInfo and DataBind lie below 0x100000, so All (0xfffff)
        /// includes them. ReuseExtensions (0x100000) and TitlesText (0x200000) lie above it.
        /// Default adds ReuseExtensions to give 0x1FFFFF, which still leaves TitlesText out.
        /// </summary>
        License = 0x10000,
        Internet = 0x20000,
        ScrollZoomInfo = 0x40000,
        DataBind = 0x80000,
        /// <summary>
        /// Section containing information about the titles: title flags, rotation, font, text, back color.
        /// </summary>
        TitlesText = 0x200000,

        /// <summary>
        /// For loading from/saving to files, all sections.
        /// </summary>
        All = 0xfffff,
        /// <summary>
        /// Section containing information about the reusable extensions.
        /// </summary>
        ReuseExtensions = 0x100000,
        /// <summary>
        /// Template is 0x10EC3B. It leaves out Scale, PerPointAttributes, Text, Data, PrinterInfo,
        /// License, Internet, ScrollZoomInfo, DataBind and TitlesText.
        /// </summary>
        Template = ( General| Fonts| Titles| ColorsAndStyles| SeriesAttributes| DockableBars| Extensions| Pictures| AxisSections| CustomGridlines| ReuseExtensions ),
        /// <summary>
        /// For loading from/saving to streams, all sections including the reusable extensions.
        /// </summary>
        Default = All | ReuseExtensions

    }
    #endregion Enums FileContents & FileFormat


    #region enum FillMode
    /// <summary>
    /// Specifies how to paint the series big fill elements.
    /// </summary>
    /// <remarks>
    /// Big fill elements are: GalleryType.Bars, GalleryType.Pie, 
    /// GalleryType.Areas, GalleryType.HighLowClose, GalleryType.OpenHighLowClose,
    /// GalleryType.Candlesticks and GalleryType.Cube.
    /// </remarks>
    public enum FillMode
    {
        /// <summary>
        /// The series is painted with a solid color, to change its color use SeriesAttributes.Color.
        /// </summary>
        Solid = 0,
        /// <summary>
        /// The series is painted with a black and white color.
        /// </summary>
        Monochrome = 1,

        /// <summary>
        /// The series is painted with a pattern, to select it use SeriesAttributes.Pattern and SeriesAttributes.Color.
        /// </summary>
        Pattern = 2,
        /// <summary>
        /// The series is painted with a gradient, to select it use SeriesAttributes.GradientDirection and SeriesAttributes.Color.
        /// </summary>
        Gradient = 3
    }
    #endregion enum FillMode


    #region enum Gallery
    /// <summary>
    /// Radar and Polar both have the value 11, so Enum.ToString on 11 yields one of the two names,
    /// and a switch cannot have separate cases for them. Values are also out of declaration order
    /// (Curve 6, Pareto 7 and Surface 10 are listed after larger values), so rely on the numbers.
    /// </summary>
    public enum Gallery
    {
        None = 0,
        Lines = 1,
        Bar = 2,
        Area = 3,
        Scatter = 4,
        Pie = 5,
        Step = 8,
        HighLowClose = 9,
        Radar = 11,
        Polar = 11,
        Cube = 12,
        Bubble = 15,
        OpenHighLowClose = 16,
        Candlestick = 17,
        Gantt = 20,
        Curve = 6,
        Pareto = 7,
        Surface = 10,
        Doughnut = 13,
        Pyramid = 14,
        Contour = 18,
        CurveArea = 19
    }
    #endregion enum Gallery


    #region enum LegendBoxStyles
    /// <summary>
    /// Default is ShowMenu only (0x4); bits 0x2 and 0x8 have no member.
    /// </summary>
    [Flags]
    public enum LegendBoxStyles
    {
        Wordbreak = 0x1,
        ShowMenu = 0x4,
        RightAlign = 0x10,
        NoColor = 0x20,
        HidePartial = 0x40,
        Default = ShowMenu
    }
    #endregion enum LegendBoxStyles


    #region enum PageOrientation
    /// <summary>
    /// Specifies the orientation for a printed chart page.
    /// </summary>
    public enum PageOrientation
    {
        /// <summary>
        /// The printed chart's orientation is the same as the designer default orientation.
        /// </summary>
        Default = 0,
        /// <summary>
        /// The printed chart will have the potrait orientation.
        /// </summary>
        Portrait = 1,
        /// <summary>
        /// The printed chart will have the landscape orientation.
        /// </summary>
        Landscape = 2
    }
    #endregion enum PageOrientation


    #region enum PaintStyles
    /// <summary>
    /// None (0) means no bits set. Combine with |; for example, Background | Border is 0x12.
    /// </summary>
    [Flags]
    public enum PaintStyles
    {
        None = 0,
        Background = 0x2,
        Border = 0x10,
        Metafile = 0x100,
        Print = 0x1000
    }
    #endregion enum PaintStyles


    #region enum PersonalizeAction
    /// <summary>
    /// Specifies available actions for personalizing chart settings over the defaults.
    /// </summary>
    public enum PersonalizeAction
    {
        /// <summary>
        /// Save is 0, so default(PersonalizeAction) is Save.
        /// </summary>
        Save = 0,
        /// <summary>
        /// User settings are loaded from isolated storage.
        /// </summary>
        Load = 1
    }
    #endregion enum PersonalizeAction


    #region enum RandomDataStyles
    /// <summary>
    /// None is 0. Combine bits with |; for example, XValues | Labels is 0x9.
    /// </summary>
    [Flags]
    public enum RandomDataStyles
    {
        None = 0,
        XValues = 0x1,
        FromValues = 0x2,
        NegativeValues = 0x4,
        Labels = 0x8,
        Disabled = 0x10
    }
    #endregion enum RandomDataStyles


    #region enum HighlightCondition
    /// <summary>
    /// Specifies available conditions for highlighting.
    /// </summary>
    public enum HighlightCondition
    {
        /// <summary>
        /// None is 0, so an unset HighlightCondition is None.
        /// </summary>
        None = 0,
        /// <summary>
        /// Series elements are highlighted whenever they have a value greater than the specified reference value.
        /// </summary>
        GreaterThan = 1,
        LessThan = 2,
        /// <summary>
        /// Every element on the axis is highlighted; values are not compared.
        /// </summary>
        All = 3
    }
    #endregion enum HighlightCondition


    #region enum HighlightSpeed
    /// <summary>
    /// Specifies available speeds for highlight animation.
    /// </summary>
    public enum HighlightSpeed
    {
        /// <summary>
        /// Very fast visual animation effect.
        /// </summary>
        Fast = 1,
        /// <summary>
        /// Default speed of visual animation effect.
        /// </summary>
        Normal = 5,
        /// <summary>
        /// Slowest speed of animation.
        /// </summary>
        Slow = 10
    }
    #endregion enum HighlightSpeed



    #region enum HighLowClose
    /// <summary>
    /// HighLowClose series HLC Values.
    /// </summary>
    public enum HighLowClose
    {
        /// <summary>
        /// Indices run Low 0, Close 1, High 2, which is not the order of the name. OpenHighLowClose
        /// uses a different layout in which Close is 2.
        /// </summary>
        Low = ( int ) 0, Close = ( int ) 1, High=( int ) 2
    }
    #endregion

    /// <summary>
    /// HighlightState enumeration that represents the states a highlight can have.
    /// </summary>
    public enum HighlightState
    {
        /// <summary>
        /// Never and Always are negative and sit apart from the 0 to 2 range of Normal, Highlighted
        /// and Dimmed. default(HighlightState) is Normal.
        /// </summary>
        Never      = -3,
        Always     = -2,
        Normal     = 0,
        Highlighted= 1,
        Dimmed     = 2,
    }

    #region enum Interlaced
    /// <summary>
    /// The grid interlace drawing mode of the axis.
    /// </summary>
    public enum Interlaced
    {
        /// <summary>
        /// Horizontal and Vertical take 1 and 2 implicitly. Inserting a member before them would
        /// shift both values.
        /// </summary>
        None = 0,
        Horizontal,
        Vertical
    }
    #endregion enum Interlaced


    #region enum OpenHighLowClose
    /// <summary>
    /// Used to separate Open-High-Low-Close arrays.
    /// </summary>
    public enum OpenHighLowClose
    {
        /// <summary>
        /// The values are Low 0, Open 1, Close 2, High 3. Low is 0 here and in HighLowClose, but
        /// Close and High sit one place higher than there.
        /// </summary>
        Low = 0, Open = 1, Close = 2, High = 3
    }
    #endregion enum OpenHighLowClose


    #region enum MarkerShape
    /// <summary>
    /// The shape of the markers used on point galleries markers.
    /// </summary>
    public enum MarkerShape
    {
        /// <summary>
        /// No point marker is displayed.
        /// </summary>
		None = 0,
        Rect = 1,
        Circle = 2,
        Triangle = 3,
        Diamond = 4,
        /// <summary>
        /// VerticalLine and Cross take 7 and 8 implicitly after HorizontalLine = 6. Marble fills 5
        /// on the next line, so each value from 0 to 12 is used exactly once.
        /// </summary>
        HorizontalLine = 6, VerticalLine, Cross,
        Marble =5,
        InvertedTriangle = 9,
        X = 10,
        Picture = 11,
        Many = 12
    }
    #endregion enum PointAttributes


    #region enum RealTimeAction
    /// <summary>
    /// Determines whether new values are appended at the end of the series, or inserted at the beginning.
    /// </summary>
    public enum RealTimeAction
    {
        /// <summary>
        /// Append is 0, so an unset RealTimeAction appends.
        /// </summary>
        Append = 0,
        Insert = 1
    }
    #endregion enum RealTimeAction


    #region enum RealTimeMode
    /// <summary>
    /// Determines whether values should scroll when the last value is displayed, or restart 
    /// from the beginning.
    /// </summary>
    public enum RealTimeMode
    {
        /// <summary>
        /// The chart will scroll by one value when the last value is reached.
        /// </summary>
        Scroll = 0,
        /// <summary>
        /// The chart will restart from the beginning when the last value is reached.
        /// </summary>
        Loop = 1
    }
    #endregion enum RealTimeMode



    #region enum Shadow
    /// <summary>
    /// Shadow settings that define how the shadow is to be displayed.
    /// </summary>
    public enum Shadow
    {
        /// <summary>
        /// None is 0, so an unset Shadow is None.
        /// </summary>
        None = 0,
        Fixed = 1,
        Realistic = 2
    }
    #endregion enum Shadow


    #region enum Stacked
    /// <summary>
    /// Represents the three available stacked modes for a series.
    /// </summary>
    public enum Stacked
    {
        /// <summary>
        /// The series does not stack, the series that have this setting are drawn over the stacked ones and in between each other.
        /// </summary>
        No = 0,
        /// <summary>
        /// The series visualize stacked.
        /// </summary>
        Normal = 1,
        /// <summary>
        /// The series visualize stacked at 100%.
        /// </summary>
        Stacked100 = 2


    }
    #endregion enum Stacked


    #region enum TickMark
    /// <summary>
    /// Specifies possible Tick Mark Styles.
    /// </summary>
    public enum TickMark
    {
        /// <summary>
        /// No tick marks.
        /// </summary>
        None = 0,
        /// <summary>
        /// Outside tick marks.
        /// </summary>
        Outside = 1,
        /// <summary>
        /// Inside tick marks.
        /// </summary>
        Inside = 2,
        /// <summary>
        /// Tick that cross the axis.
        /// </summary>
        Cross = 3
    }
    #endregion enum TickMark

}
