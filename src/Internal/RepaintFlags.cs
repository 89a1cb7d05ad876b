using System;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// Repaint requests. Chart.RequestRepaint acts on them and adds them to
	/// ScaleInfoBase.m_pendingUpdates, where the layout and paint passes test and clear them.
	/// The first block is the real set of bits; the names after it are the other spellings that
	/// callers use for the same bits, or for the bits a change of that kind needs.
	/// MergeRepaintFlags cascades: Scale or DataOrder add Layout, Layout adds the margins and
	/// Invalidate, and the margins, Data or DataSource add Calculate.
	/// </summary>
	[Flags]
	public enum RepaintFlags
	{
		None = 0,
		/// <summary>Margin sides to measure again; bit n is DockArea n.</summary>
		Left = 0x1,
		Top = 0x2,
		Right = 0x4,
		Bottom = 0x8,
		/// <summary>Recompute the series, scale and plot geometry (CalculateData) and tell the bars the size changed.</summary>
		Calculate = 0x10,
		/// <summary>Repaint the plot surface; the cached image is stale.</summary>
		Invalidate = 0x20,
		Data = 0x40,
		/// <summary>Reload the data from the data source.</summary>
		DataSource = 0x80,
		DataGrid = 0x100,
		Legend = 0x200,
		ToolBar = 0x400,
		MenuBar = 0x800,
		/// <summary>Lay the frame out again and invalidate the control and its children.</summary>
		Layout = 0x1000,
		RepaintControl = 0x2000,
		/// <summary>Series were added, removed or moved: renumber the data series.</summary>
		DataOrder = 0x4000,
		/// <summary>Check that the series fit the gallery's series groups.</summary>
		Gallery = 0x8000,
		/// <summary>Command states: general options, gallery, 3D view (also syncs the 3D
		/// attributes), axes. Any of them routes the request to Chart.UpdateCommandStates.</summary>
		OptionCommands = 0x10000,
		GalleryCommands = 0x20000,
		View3D = 0x40000,
		AxesCommands = 0x80000,
		/// <summary>Repaint every bar of the frame.</summary>
		Bars = 0x100000,
		/// <summary>Recalculate the data scale (UpdateScale).</summary>
		Scale = 0x200000,
		GalleryProps = 0x1000000,
		/// <summary>Raise the chart's AttributesChanged event.</summary>
		AttributesChanged = 0x2000000,
		/// <summary>Together with Layout, a full layout.</summary>
		FullLayout = 0x4000000,

		Margins = Left | Top | Right | Bottom,
		TypeMask = Margins,
		ChildrenMask = DataGrid | Legend | ToolBar | MenuBar,
		RepaintAll = Margins | Calculate | Invalidate | OptionCommands | GalleryCommands | View3D | AxesCommands | Bars,
		UpdateEverything = RepaintAll | Layout | FullLayout | Scale | Gallery | DataOrder | ChildrenMask,

		// Margin sides
		MarginLeft = Left,
		MarginTop = Top,
		MarginRight = Right,
		MarginBottom = Bottom,
		TICKS_SIZE = Margins,
		UpdateAxes = Margins,
		UpdateGeometry = Margins | Invalidate,
		RegenerateLayoutTitles = Margins,
		RepaintAxs = Margins | Invalidate,

		// Recomputation of the plot
		Field = Calculate,
		Calc = Calculate,
		Recalc = Calculate,
		Resize = Calculate,
		SizeChanged = Calculate,
		Final = Calculate,
		ScaleLogical = Calculate,
		Scaling = Calculate,
		ExtScaling = Calculate,
		UpdateScaling = Calculate,
		AxesScale = Calculate,
		UpdateModel = Calculate,
		UpdateLocations = Calculate,
		UpdateTickStep = Calculate,
		UpdateScaleInfo = Calculate,
		RecalculateAxis = Calculate,
		RecalculateBounds = Calculate,
		RecalculateBoundaries = Calculate,
		RecalculateLabelSize = Calculate,
		RecalculateNumericScale = Calculate,
		RecalculateTextScale = Calculate,
		RecalculateTimeScale = Calculate,
		ExCalculateLayout = Calculate,
		UpdateSeriesAreasStrips = Calculate,
		AxisRange = Calculate,
		Prepare = Calculate,
		PrepareAxes = Calculate,
		PrintingAct = Calculate,
		Log = Calculate,
		Scroll = Calculate,
		ScrollBar = Calculate,
		Zoom = Calculate,
		Marker1D = Calculate,
		Marker2D = Calculate,
		AxisRenderingValidity = Calculate,
		UpdateIfNecessary = Calculate,
		CUSTOMLINES_CUSTOMLABELS = Calculate | Invalidate,
		AxesRange = Calculate | Invalidate,
		AxesLabels = Calculate | Invalidate,
		AxesLabelsOnly = Calculate | Invalidate,
		Labels = Calculate | Invalidate,
		Axis = Calculate | Invalidate,
		Scales = Calculate | Invalidate,
		RepaintScales = Calculate | Invalidate,
		RepaintData = Calculate | Invalidate,
		UpdateAxesAreaLayout = Calculate | Invalidate,
		UpdateMarks = Calculate | Invalidate,
		CALC_BIG = Calculate | Invalidate,
		CALC_MEDIUM = Calculate | Invalidate,
		Aureole = Calculate | Invalidate,
		Axes = AxesCommands | Calculate | Invalidate,

		// Repaint of the plot surface
		ScaleChanged = Invalidate,
		LayoutLogical = Invalidate,
		Redraw = Invalidate,
		Refresh = Invalidate,
		Changed = Invalidate,
		Display = Invalidate,
		Update = Invalidate,
		UpdateView = Invalidate,
		Chart = Invalidate,
		PlotArea = Invalidate,
		RepaintPlotArea = Invalidate,
		UpdatePlotArea = Invalidate,
		RptInsidePlottingRectangle = Invalidate,
		RepaintSecondPass = Invalidate,
		RepaintAxes = Invalidate,
		RepaintTitle = Invalidate,
		RepaintTitles = Invalidate,
		RepaintCMax = Invalidate,
		RegenerateAppearanceAll = Invalidate,
		AxisAppearance = Invalidate,
		AxisMarkers = Invalidate,
		Marker = Invalidate,
		BackColor = Invalidate,
		Properties = Invalidate,
		PointsCollection = Invalidate,
		PrepareImage = Invalidate,
		CanvasInternalFlags = Invalidate,
		SeriesLabelFlags = Invalidate,
		WaitUntilCanvasModified = Invalidate,
		MustAvoidComputingShapes = Invalidate,
		Update3DStyle = Invalidate,

		// Data
		AutomationChanged = Data,
		ValuesChanged = Data | Invalidate,
		UpdateData = Data | Invalidate,
		SeriesChanged = DataSource,
		CallGetData = Data,
		BuildDataMemberSelector = DataSource | Invalidate,
		RepaintImage = DataOrder,
		RangeChanged = Scale,
		RecalcScale = Scale,
		Recalculate = Scale,
		RescaleY = Scale,
		UpdateRange = Scale,
		UpdateStacked = Scale,
		UpdateVisible = Scale,

		// Bars
		InvalidateSeries = DataGrid,
		RepaintLegend = Legend,
		UpdateLegend = Legend,
		UpdateLegendBox = Legend,
		InvalidateLegend = Legend,
		ForceInvalidateLegendBox = Legend,
		SynchronizeLegends = Legend,
		LegendItems = Legend,
		CustomLegendItems = Legend,
		UpdateColorScheme = Legend | Invalidate,
		RepaintAxesAndLegend = Legend | Invalidate,
		RepaintToolBar = ToolBar | MenuBar,
		RepaintZorder = Bars,

		// Layout
		ResetPositions = Layout,
		ArrangeVertically = Layout,
		ArrangeHorizontally = FullLayout,
		AllChildren = Layout,
		AxesLayout = Layout,
		InvalidateLayout = Layout,
		RepaintLayout = Layout,
		RegenerateLayoutScene = Layout,
		RepaintVisual = Layout,
		Bounds = Layout,
		Force = Layout,
		RecalcLayout = Layout,
		UpdateLayout = Layout,
		Reload = UpdateEverything,
		SINCE_v7x = UpdateEverything,

		// Command states, gallery and attributes
		ChangedState = OptionCommands,
		UpdateGallery = GalleryCommands | Calculate | Invalidate,
		ResetAxes = GalleryCommands | AxesCommands,
		Content = View3D,
		Visual3D = View3D | Margins | Invalidate,
		Visual3D2D = Visual3D,
		RepaintAttributes = AttributesChanged,
		UpdateAttributes = AttributesChanged
	}
}
