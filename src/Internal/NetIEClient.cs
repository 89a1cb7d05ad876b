using System;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Security.Policy;
using System.Globalization;
using System.Security.Cryptography;
using DravoTec.NetIEClient;
using DravoTec.NetIEClient.Adornments;
using DravoTec.NetIEClient.DataProviders;
using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Internal.Highlight;
using System.IO;

namespace DravoTec.NetIEClient.Internal
{
    /// <summary>
    /// This interface gathers what internal parts reach on the hosting chart: design and culture
    /// state, colors, localized strings, commands, highlighting, scale and series data, and repaint
    /// and focus requests, and the chart's event hooks. It also inherits IFrameAmbient plus
    /// ILinkHost, so an implementer must supply all three sets.
    /// </summary>
    public interface IAmbient : IFrameAmbient, ILinkHost
    {
        // Peculiar Chart Events

        void OnPrePaint( CustomPaintEventArgs eventPrePaint );
        void OnPostPaint( CustomPaintEventArgs eventPostPaint );
        void OnGetPointLabel( PointLabelEventArgs eventGetPointLabel );
        void OnGetAxisLabel( AxisLabelEventArgs eventGetAxisLabel );
        void OnGetTip( GetTipEventArgs e );
        void OnPrePaintMarker( PaintMarkerEventArgs eventPrePaintMarker );
        void OnPostPaintMarker( PaintMarkerEventArgs eventPostPaintMarker );
        void OnMouseDown( HitTestEventArgs e );
		void OnMouseMove( HitTestEventArgs e);
        void OnMouseUp( HitTestEventArgs e);
        void OnMouseClick( HitTestEventArgs e);
        void OnMouseDoubleClick( HitTestEventArgs e);
        void OnUserScroll( AxisEventArgs eventScroll );
        void OnDoubleClick( EventArgs  eventDblClick );
        void OnProcessUrl( ProcessUrlEventArgs eventProcessUrl );
        void OnUserZooming(UserZoomingEventArgs eventUserZooming);
        void OnUserZoom(EventArgs userZoom);
        /// <summary>
        /// There are two OnCommand overloads, one taking CommandUIEventArgs and one taking
        /// ICommand. A bare null argument is ambiguous and does not compile without a cast.
        /// </summary>
        void OnCommand( CommandUIEventArgs eventCommand );
        void OnChangedByUser( ChangedByUserEventArgs eventChangeByUser );
        void OnDataChangedByUser ( PointLabelEventArgs eventDataChangedByUser );
        void OnConditionalAttributesCallback( ConditionalAttributesEventArgs eventProcessUrl );
        void OnCommand( ICommand command );
        /// <summary>
        /// The from and to coordinates arrive in x, y, z order for each end.
        /// </summary>
        void OnPaintMarkers( object context, IGraphicsEx gx, int xFrom, int yFrom, int zFrom, int xTo, int yTo, int zTo );
        void CheckCrossHairs( HitTestEventArgs e );

        bool DesignMode { get; }
        Color GetDefaultSeriesColor( int index );
        Color GetPaletteColor( int index );
        CultureInfo Culture { get; }
        bool RightToLeft { get; }
        string GetStringFromTable( string key );
        bool HasEvent { get; }
        bool HasExtensions { get; }
        /// <summary>
        /// The CommandId passed here may be any value; ids from CommandId.FirstPredefined to
        /// LastPredefined are the predefined commands.
        /// </summary>
        ICommand GetCommand( CommandId command );
        IHighlightManager HighlightManager { get; }

        ScaleInfoBase ScaleInfo { get; }
		AttributesBase GlobalAttributes { get; }
		/// <summary>
		/// IsSeriesVisible, IsSeriesStacked and GetSeriesAxes all key on seriesIndex. GetSeriesAxes
		/// must assign both out parameters before it returns, as C# requires.
		/// </summary>
		bool IsSeriesVisible( int seriesIndex );
        bool IsSeriesStacked( int seriesIndex );
		void GetSeriesAxes( int seriesIndex, out AxisX axisX, out AxisY axisY );
        ILegendItemCollection[] LegendBoxItems { get; }
        void RemoveSeriesAttributes( int series );
        void ReplaceAxis( Axis axisOld, Axis axisNew );
        bool ShowPropertiesDialog(object context, int pageNumber );
        void PrepareGraphics( IGraphicsEx gx );
        void Repaint( RepaintFlags flags );
        void SetFocus();
        void ReloadLegendBox();
		/// <summary>
		/// The printing flag and the full rectangle are passed on every call, so the same
		/// implementation serves both screen and print passes.
		/// </summary>
		void UpdateScaleInfo( IGraphicsEx gx, bool printing, Rectangle rectFull );
		void AfterUserChange(); // Called internally after user changed something (i.e. called functions)
	}
}


namespace DravoTec.NetIEClient
{
    #region Delegates

    /// <summary>
    /// Allows for generation of custom formulae for the Compact operation.
    /// </summary>
    public delegate double CompactFormulaHandler( IDataArray dataArray, int seriesIndex, int pointFrom, int pointTo );

    /// <summary>
    /// All of these handlers share the (object sender, args e) shape, so any method with that
    /// signature can be attached.
    /// </summary>
    public delegate void PointLabelEventHandler( object sender, PointLabelEventArgs e );
    public delegate void CustomPaintEventHandler( object sender, CustomPaintEventArgs e );
    public delegate void PaintMarkerEventHandler( object sender, PaintMarkerEventArgs e );
    public delegate void ProcessUrlEventHandler( object sender, ProcessUrlEventArgs e );
    public delegate void HitTestEventHandler( object sender, HitTestEventArgs e );
    public delegate void ChangedByUserEventHandler( object sender, ChangedByUserEventArgs e );
    public delegate void ConditionalAttributesEventHandler( object sender, ConditionalAttributesEventArgs e );
    public delegate void GetTipEventHandler( object sender, GetTipEventArgs e );
    public delegate void CommandUIEventHandler( object sender, CommandUIEventArgs e );
    public delegate void HighlightingEventHandler( object sender, HighlightingEventArgs e );
    public delegate void UserZoomingEventHandler( object sender, UserZoomingEventArgs e );


    #endregion Delegates



    #region interface ChartEvents
    /// <summary>
    /// [ComVisible(false)] keeps IDataArray out of the COM type library, so COM clients cannot see
    /// it directly.
    /// </summary>
    [ComVisible( false )]
    public interface IDataArray
    {
        /// <summary>
        /// The two-argument indexer addresses one point of one series; the one-argument form takes
        /// a single point index.
        /// </summary>
        double this[ int series, int point ] { get; set; }
        double this[ int point ] { get; set; }
        void Clear();
        bool HasData { get; }
        bool Shared { set; get; }
        /// <summary>
        /// The handler receives the data array, a series index and the point range pointFrom to
        /// pointTo, and returns the compacted value as a double.
        /// </summary>
        CompactFormulaHandler CompactFormula { set; get; }
    }





    /// <summary>
    /// InterfaceIsIDispatch means COM sinks are called late-bound through each DispId. The ids run
    /// consecutively from 0x60020000 to 0x60020015. Changing one breaks existing sinks, and a new
    /// event takes the next free id, 0x60020016.
    /// </summary>
    [InterfaceType( ComInterfaceType.InterfaceIsIDispatch )]
    public interface ChartEvents
    {
        [DispId( 0x60020000 )]
        void PrePaint( object sender, CustomPaintEventArgs args );
        [DispId( 0x60020001 )]
        void PostPaint( object sender, CustomPaintEventArgs args );
        [DispId( 0x60020002 )]
        void GetAxisLabel( object sender, AxisLabelEventArgs args );
        [DispId( 0x60020003 )]
        void GetPointLabel( object sender, PointLabelEventArgs args );
        [DispId( 0x60020004 )]
        void PrePaintMarker( object sender, PaintMarkerEventArgs args );
        [DispId( 0x60020005 )]
        void PostPaintMarker( object sender, PaintMarkerEventArgs args );
        [DispId( 0x60020006 )]
        void ProcessUrl( object sender, ProcessUrlEventArgs args );
        [DispId( 0x60020007 )]
        void MouseDown( object sender, HitTestEventArgs args );
        [DispId( 0x60020008 )]
        void MouseMove( object sender, HitTestEventArgs args );
        [DispId( 0x60020009 )]
        void MouseUp( object sender, HitTestEventArgs args );
        /// <summary>
        /// DoubleClick (0x6002000a) carries plain EventArgs, while MouseDoubleClick (0x60020014)
        /// carries HitTestEventArgs. Both are interface members, so every sink implements both.
        /// </summary>
        [DispId( 0x6002000a )]
        void DoubleClick( object sender, EventArgs args );
        [DispId( 0x6002000b )]
        void UserScroll( object sender, AxisEventArgs args );
        /// <summary>
        /// InternalCommand and UserCommand share CommandUIEventArgs and differ only in their
        /// DispId.
        /// </summary>
        [DispId( 0x6002000c )]
        void InternalCommand( object sender, CommandUIEventArgs args );
        [DispId( 0x6002000d )]
        void UserCommand( object sender, CommandUIEventArgs args );
        [DispId( 0x6002000e )]
        void ChangedByUser( object sender, ChangedByUserEventArgs args );
        [DispId( 0x6002000f )]
        void DataChangedByUser( object sender, PointLabelEventArgs args );
        [DispId( 0x60020010 )]
        void GetTip( object sender, GetTipEventArgs args );
        [DispId( 0x60020011 )]
        void ConditionalAttributesCallback( object sender, ConditionalAttributesEventArgs args );
        /// <summary>
        /// UserZoom receives plain EventArgs; UserZooming (0x60020015) receives
        /// UserZoomingEventArgs.
        /// </summary>
        [DispId( 0x60020012 )]
        void UserZoom( object sender, EventArgs args );
        [DispId( 0x60020013 )]
        void MouseClick( object sender, HitTestEventArgs args );
        [DispId( 0x60020014 )]
        void MouseDoubleClick( object sender, HitTestEventArgs args );
        [DispId( 0x60020015)]
        void UserZooming( object sender, UserZoomingEventArgs args );
    }
    #endregion interface ChartEvents
}


namespace DravoTec.NetIEClient.Internal
{
    #region interface IDrawItemCommand
    /// <summary>
    /// Through this interface, Position and GeneratePostBack are read-only, while State, Style,
    /// Text, Checked, Enabled, ImageIndex, ParentIndex and Script can be set. Checked and Enabled
    /// are separate bool properties alongside State.
    /// </summary>
    public interface ICommand
    {
        CommandStates State { get; set; }
        CommandStyles Style { get; set; }
        ISubCommandList SubCommands { get; }
        int ImageIndex { get; set; }
        string Text { get; set; }
        int ID { get; }
        int Position { get; }
        bool Checked { get; set; }
        bool Enabled { get; set; }
        ICommandCollection Commands { get; }
        int ParentIndex { get; set; }
        string Script { get; set; }
        bool GeneratePostBack { get; }
    }
    #endregion interface IDrawItemCommand
}


namespace DravoTec.NetIEClient
{

    #region enum CommandId
	/// <summary>
	/// Specifies ChartCommand identifiers for predefined commands.
	/// </summary>
	/// <remarks>
	/// You can use various pedefined Chart UI command for creating your own Custom UI in the
	/// Form Designer. Use the Chart Property right-clicking the Chart control and from the root context menu choose Commands
	/// then Assign Predefined.
	/// When you have attached a predefined command you can write code redefining the behavior of your Custom command in the click event.
	/// You usually use the predefined command ids to create a subset of commands with the Chart.CreateCommand method.
	/// </remarks>
	public enum CommandId
	{
        None = 0,
        /// <summary>
        /// FirstPredefined and ImportFile share 29440, so Enum.ToString on that value returns one
        /// of the two names, and a switch cannot list both. LastPredefined is 30207, giving a range
        /// of 768 ids. Apply (29696) falls inside that range even though it is far from the other
        /// ids.
        /// </summary>
        FirstPredefined = 29440,
        LastPredefined = 30207,

        /// <summary>
        /// Not used
        /// </summary>
		ImportFile = 29440,
        /// <summary>
		/// Brings up a SaveAs dialog box to export the chart to a file system
        /// </summary>
        ExportFile = 29441,
        /// <summary>
		/// Prints the chart to the printer
        /// </summary>
        Print = 29442,
        /// <summary>
		/// Displays the Chart's print dialog box to allow printer setup
        /// </summary>
        PrintDialog = 29443,
        /// <summary>
		/// Displays the Chart's page setup dialog box
        /// </summary>
        PageSetup = 29444,
        /// <summary>
		/// Displays a 3D checkbox to toggle between 3D/2D states.
        /// </summary>
        Show3D = 29445,
        /// <summary>
		/// Not Used
        /// </summary>
        Rotate = 29446,
        /// <summary>
		/// Displays a 3D checkbox to toggle stacked charts to be clustered and viceversa.
        /// </summary>
        Cluster = 29447,
        /// <summary>
		/// Displays a 2D checkbox to toggle zooming of the chart.
        /// </summary>
        Zoom = 29448,
        /// <summary>
        /// Shows the options dialog
        /// </summary>
        Options = 29449,
        /// <summary>
		/// Sets focus to the titles panel
        /// </summary>
        EditTitle = 29450,
        /// <summary>
        /// Not Used
        /// </summary>
        HelpSearch = 29451,
        /// <summary>
        /// shows the chart about box
        /// </summary>
        About = 29452,
        /// <summary>
		/// Activates or deactives the data editing grid
        /// </summary>
        DataGrid = 29453,
        /// <summary>
        /// Enables or disables the current docked toolbar
        /// </summary>
        ToolBar = 29454,
        /// <summary>
        /// Presents or hides the IDE menubar
        /// </summary>
        MenuBar = 29455,
        /// <summary>
		/// Shows and hides the legend box
        /// </summary>
        LegendBox = 29456,
        /// <summary>
		/// Copies the chart into the system's clipboard
        /// </summary>
        ExportClipboard = 29457,
        /// <summary>
        /// Enables tools docking in the chart client area
        /// </summary>
        Tools = 29458,
        /// <summary>
		/// All purpose color combo
        /// </summary>
        ColorCombo = 29459,
        /// <summary>
        /// Adds a separator at a specific menu location
        /// </summary>
        Separator = 29460,
        /// <summary>
        /// Not Used
        /// </summary>
		ExportBitmap = 29461,
        /// <summary>
        /// Not Used
        /// </summary>
		ExportMetafile = 29462,
        /// <summary>
		/// Shows a dialog to allow exporting the chart data to a file system
        /// </summary>
        ExportData = 29463,
        /// <summary>
        /// Not Used
        /// </summary>
        HelpContents = 29464,
        /// <summary>
		/// Shows the Windows Font common dialog
        /// </summary>
        Font = 29465,
        /// <summary>
		/// Shows the PointLabels dialog for modifying the labels
        /// </summary>
        PointLabels = 29466,
        /// <summary>
		/// Brings up the gallery dialog
        /// </summary>
        Gallery = 29467,
        /// <summary>
		/// Shows the Windows Color common dialog
        /// </summary>
        Color = 29468,
        /// <summary>
		/// Not Used
        /// </summary>
        TextColor = 29469,
        /// <summary>
		/// The default menu where most things are: ExportData, Print
        /// </summary>
        File = 29470,
        /// <summary>
		/// The menu that shows zoom checkbox, reset zoom, 3D, etc.
        /// </summary>
        View = 29471,
        /// <summary>
        /// not used
        /// </summary>
        Help = 29472,
		/// <summary>
		/// Contextsensitive menu for the current series
		/// </summary>
        ContextMenuSeries = 29473,
		/// <summary>
		/// Contextsensitive menu for the back of the chart
		/// </summary>
        ContextMenuBack = 29474,
		/// <summary>
		/// Contextsensitive menu for the current axis
		/// </summary>
		ContextMenuAxis = 29475,
		/// <summary>
		/// Contextsensitive menu for the title
		/// </summary>
		ContextMenuTitle = 29476,
		/// <summary>
		/// Contextsensitive menu for the legend box
		/// </summary>
		ContextMenuBar = 29477,
        /// <summary>
        /// ToolBars has no summary. The ids from ImportFile on run without gaps through CompactYear
        /// (29564).
        /// </summary>
        ToolBars = 29478,
        /// <summary>
		/// Context menu for the custom gridline
        /// </summary>
        ContextMenuCustomGridLine = 29479,
        /// <summary>
		/// Context menu for the axis section
        /// </summary>
        ContextMenuAxisSection = 29480,


		/// <summary>
		/// Wizard style gallery line selection.
		/// </summary>
        Line = 29481,
        /// <summary>
		/// Wizard style gallery bar selection.
        /// </summary>
        Bar = 29482,
        /// <summary>
		/// Wizard style gallery area selection.
        /// </summary>
        Area = 29483,
        /// <summary>
		/// Wizard style gallery scatter selection.
        /// </summary>
        Scatter = 29484,
        /// <summary>
		/// Wizard style gallery pie type.
        /// </summary>
        Pie = 29485,
        /// <summary>
		/// Wizard style gallery curve selection.
        /// </summary>
        Curve = 29486,
        /// <summary>
		/// Wizard style gallery pareto selection.
        /// </summary>
        Pareto = 29487,
        /// <summary>
		/// Wizard style gallery step selection.
        /// </summary>
        Step = 29488,
        /// <summary>
		/// Wizard style gallery HighLoseClose selection.
        /// </summary>
        HighLowClose = 29489,
        /// <summary>
		/// Wizard style gallery surface selection.
        /// </summary>
        Surface = 29490,
        /// <summary>
		/// Wizard style gallery radar selection.
        /// </summary>
        Radar = 29491,
        /// <summary>
		/// Wizard style gallery cube selection.
        /// </summary>
        Cube = 29492,
        /// <summary>
		/// Wizard style gallery donut selection.
        /// </summary>
        Doughnut = 29493,
        /// <summary>
		/// Wizard style gallery pyramid selection.
        /// </summary>
        Pyramid = 29494,
        /// <summary>
		/// Wizard style gallery bubble selection.
        /// </summary>
        Bubble = 29495,
        /// <summary>
		/// Wizard style gallery open/high/low/close selection.
        /// </summary>
        OpenHighLowClose = 29496,
        /// <summary>
		/// Wizard style gallery candle stick selection.
        /// </summary>
        Candlestick = 29497,
        /// <summary>
		/// Wizard style gallery contour selection.
        /// </summary>
        Contour = 29498,
        /// <summary>
		/// Wizard style gallery curve area selection.
        /// </summary>
        CurveArea = 29499,
        /// <summary>
		/// Wizard style gallery gantt selection.
        /// </summary>
        Gantt = 29500,
        /// <summary>
		/// Wizard style gallery not stacked option.
        /// </summary>
        StackedNo = 29501,
        /// <summary>
		/// Wizard style gallery stacked option.
        /// </summary>
        Stacked = 29502,
        /// <summary>
		/// Wizard style gallery 100 percent stacked option.
        /// </summary>
        Stacked100 = 29503,

        /// <summary>
		/// Wizard style gallery no axes option.
        /// </summary>
        AxesNone = 29504,
        /// <summary>
		/// Wizard style gallery 3D frame axes option.
        /// </summary>
        Axes3DFrame = 29505,
        /// <summary>
		/// Wizard style gallery math like axes option.
        /// </summary>
        AxesMath = 29506,
        /// <summary>
		/// Wizard style gallery 2D frame axes option.
        /// </summary>
        AxesFlatFrame = 29507,
        /// <summary>
		/// Wizard style gallery solid fill mode.
        /// </summary>
        FillModeSolid = 29508,
        /// <summary>
		/// Wizard style gallery monochrome fill mode.
        /// </summary>
        FillModeMonochrome = 29509,
        /// <summary>
		/// Wizard style gallery pattern fill mode.
        /// </summary>
        FillModePattern = 29510,
        /// <summary>
		/// Wizard style gallery gradient fill mode.
        /// </summary>
        FillModeGradient = 29511,
        /// <summary>
		/// Wizard style gallery multiple color selector.
        /// </summary>
        ColorSelector = 29512,

        /// <summary>
        /// PersonalizedOptions through RestoreDefaults (29513 to 29516) continue the sequence with
        /// no gaps.
        /// </summary>
        PersonalizedOptions = 29513,
        LoadPersonalized = 29514,
        SavePersonalized = 29515,
        RestoreDefaults = 29516,

        Antialiasing = 29517,
        PaletteSelector= 29518,
        RotateY = 29519,
        RotateX = 29520,
        View3D = 29521,
        AxesSettings = 29522,

        /// <summary>
        /// AxisGrid to Axis2Levels (29523 to 29528) and AxisXGrid to AxisX2Levels (29529 to 29534)
        /// are parallel blocks of six. Each X id is the matching id plus 6; for example, AxisXGrid
        /// 29529 = AxisGrid 29523 + 6.
        /// </summary>
        AxisGrid = 29523,
        AxisInterlaced = 29524,
        AxisVisible = 29525,
        AxisShowLabels = 29526,
        AxisVertical = 29527,
        Axis2Levels = 29528,

        AxisXGrid = 29529,
        AxisXInterlaced = 29530,
        AxisXVisible = 29531,
        AxisXShowLabels = 29532,
        AxisXVertical = 29533,
        AxisX2Levels = 29534,

        AxesOptionsDialog = 29535,
        RestrictedGallery = 29536,

        AxesYAxisTitle = 29537,
        AxesXAxisTitle = 29538,

		/// <summary>
		/// Contextsensitive menu for a tool
		/// </summary>
		ContextMenuTool = 29539,
		/// <summary>
		/// ToolLeft, ToolTop, ToolRight and ToolBottom are consecutive (29540 to 29543) in that
		/// order.
		/// </summary>
		ToolLeft = 29540,
		ToolTop  = 29541,
		ToolRight = 29542,
		ToolBottom = 29543,
        /// <summary>
        /// Brings up a print preview
        /// </summary>
        PrintPreview = 29544,
        ShowText = 29545,
        /// <summary>
        /// Sends the default series to the front, so it's painted over the other series
        /// </summary>
        BringSeriesToFront = 29546,
        /// <summary>
        /// Sends the default series to the back, so it's painted below the other series.
        /// </summary>
        SendSeriesToBack = 29547,
        /// <summary>
        /// Shows a combobox toggle of stacking between series, stacking across series, no stacking
        /// </summary>
        StackedSelector = 29548,
        /// <summary>
        /// Triggers a new scroll forward step when executed and the axis is zoomed.
        /// </summary>
        ScrollForward = 29549,
        /// <summary>
        /// Triggers a new scroll back search when executed and the axis is zoomed.
        /// </summary>
        ScrollBack = 29550,
        /// <summary>
        /// Triggers a new scroll forward page action when executed and the axis is zoomed.
        /// </summary>
        ScrollForwardPage = 29551,
        /// <summary>
        /// Triggers a new scroll back page action when executed and the axis is zoomed.
        /// </summary>
        ScrollBackPage = 29552,
        /// <summary>
		/// Brings up a menu to choose a zoom value from a fixed range.
        /// </summary>
        ZoomMenu = 29553,
        /// <summary>
		/// Triggers a 100 percent zoom action when executed.
        /// </summary>
        Zoom100 = 29554,
        /// <summary>
		/// Triggers a 150 percent zoom action when executed.
        /// </summary>
        Zoom150 = 29555,
        /// <summary>
		/// Triggers a 200 percent zoom action when executed.
        /// </summary>
        Zoom200 = 29556,
        /// <summary>
		/// Triggers a 400 percent zoom action when executed.
        /// </summary>
        Zoom400 = 29557,
        /// <summary>
		/// Sets compacting of operations through a Combo box.
        /// </summary>
		Compact = 29558,
        /// <summary>
		/// Turns off compacting operations.
        /// </summary>
		CompactNone = 29559,
        /// <summary>
		/// Sets compacting by day detecting operations.
        /// </summary>
		CompactDay = 29560,
        /// <summary>
		/// Sets compacting by week detecting operations.
        /// </summary>
		CompactWeek = 29561,
        /// <summary>
		/// Sets compacting by month detecting operations.
        /// </summary>
		CompactMonth = 29562,
        /// <summary>
		/// Sets compacting by quarter detecting operations.
        /// </summary>
		CompactQuarter = 29563,
        /// <summary>
		/// Sets compacting by year detecting operations.
        /// </summary>
		CompactYear = 29564,
        /// <summary>
        /// Applies a predefined chart ID from commands.xml.
        /// </summary>
        Apply = 29696

    }
    #endregion enum ToolCommand


    #region enum CommandStyles
    /// <summary>
	/// Specifies Chart UI command styles.
	/// </summary>
	[Flags]
	public enum CommandStyles
	{
        /// <summary>
        /// GroupHead (0x6) is Group | Head, so HasFlag(GroupHead) is true only when both bits are
        /// set.
        /// </summary>
        None = 0x0,
        TwoState = 0x1,
        Group = 0x2,
        Head = 0x4,
        GroupHead = 0x6,
		/// <summary>
		/// The commands are drawn with a full panel width
		/// </summary>
        Selector = 0x8,
        /// <summary>
        /// we use bitmap if present, or not
        /// </summary>
        PreferImage = 0x10,
        /// <summary>
        /// Draw item callback will have to paint
        /// </summary>
        OwnerDraw = 0x20,
        /// <summary>
        /// Images are relative to child commands
        /// </summary>
        ChildImage = 0x40,
        /// <summary>
        /// VirtualList through Transposed continue as single bits from 0x80 to 0x800 without gaps.
        /// </summary>
        VirtualList = 0x80,
        SmartList = 0x100,
        ShowTextOnly = 0x200,
        SelectorChild= 0x400,
        Transposed = 0x800
    }
    #endregion enum CommandStyles
}


namespace DravoTec.NetIEClient.Internal
{

    #region enum DataElement
    /// <summary>
    /// Values are implicit: YValue 0, XValue 1, IniValue 2. YValue is the default.
    /// </summary>
    public enum DataElement
    {
        YValue,
        XValue,
        IniValue
    }
    #endregion enum DataElement


    #region enum DataChangedType
    /// <summary>
    /// Values are implicit: ColumnChange 0, RowChange 1, FullChange 2. Inserting a member shifts
    /// the later values.
    /// </summary>
    public enum DataChangedType
    {
        ColumnChange,
        RowChange,
        FullChange
    }
    #endregion enum DataChangedType


    public delegate void DataChangedEventHandler( object sender, DataChangedEventArgs e );
    public delegate void DrawItemCmdEventHandler( object sender, DrawItemCmdEventArgs e );


    #region class DrawItemCmdInfo
    /// <summary>
    /// Properties that can be drawn for a given DrawItemCommand.
    /// </summary>
    [Flags]
    public enum DrawItemCmdState
    {
        /// <summary>
        /// The member named Default (0x20) is a plain bit, not a combination. ComboBoxEdit and
        /// Toolbar jump to 0x1000 and 0x2000, leaving 0x40 to 0x800 free.
        /// </summary>
        None     = 0,
        Selected = 0x0001,
        Grayed   = 0x0002,
        Disabled = 0x0004,
        Checked  = 0x0008,
        Focus    = 0x0010,
        Default  = 0x0020,
        ComboBoxEdit=0x1000,
        Toolbar  = 0x2000
    }
    #endregion class DrawItemCmdInfo
}


namespace DravoTec.NetIEClient.Internal
{
    #region enum ACCUMFLAG
    /// <summary>
    /// Accumulation flags
    /// </summary>
    [Flags]
    public enum ACCUMFLAG
    {
        /// <summary>
        /// PerSeries and PerValue are separate bits; nothing in the enum prevents both from being
        /// set.
        /// </summary>
        None = 0,
        Accumulate = 0x1,
        PerSeries = 0x2,
        PerValue = 0x4,
        ReplacePercentage = 0x8
    }
	#endregion enum ACCUMFLAG
}
