using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Runtime.Serialization;
using System.Windows.Forms;
using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Adornments;

namespace DravoTec.NetIEClient
{
    /// <summary>
    /// The primary DravoTec control. Plots charts based on user data.
    /// </summary>
    public partial class Chart : Control, IContainerX, IDeserializationCallback, IFrameClient, IAdornmentHost, IDualData, IDataAmbient, IPaintDCHost, IPersistable, IHitTestHandler
    {
        #region Ambient Mechanism

        #region Allowing stuff

        /// <summary>
        /// Changeable aspects of the chart.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AllowChanges AllowChanges
        {
            get
            {
                return allowChanges;
            }

            set
            {
                // Any value that includes the All bit widens the mask to every flag, int.MaxValue,
                // so the getter never returns All itself and flags added later are enabled too.
                // Otherwise the value is stored exactly as given.
                if ((value & AllowChanges.All) != 0)
                    allowChanges = unchecked((AllowChanges)int.MaxValue);
                else
                    allowChanges = value;

                // Every part of the chart is asked to repaint, because the new mask can change how
                // any element reacts to user input.
                RequestRepaint(RepaintFlags.RepaintControl | RepaintFlags.RepaintTitles | RepaintFlags.RepaintLayout | RepaintFlags.RepaintAxes | RepaintFlags.RepaintScales | RepaintFlags.RepaintPlotArea | RepaintFlags.RepaintData);
            }
        }

        [EldevexDescription("Chart.AllowDrag")]
        [Category("User Interaction")]
        [DefaultValue(false)]
        public bool AllowDrag
        {
            get
            {
                return ((allowChanges & AllowChanges.AllowDrag) != 0);
            }

            set
            {
                if (value)
                    allowChanges |= AllowChanges.AllowDrag;
                else
                    allowChanges &= ~AllowChanges.AllowDrag;

                // The scale info keeps its own copy of the mask, so it is refreshed here. The
                // AllowChanges setter does not do this, and its changes reach scaleInfo only by
                // some other path.
                scaleInfo.m_chartAllowChanges = allowChanges;
            }
        }

        #endregion Allowing stuff

        #region View3d

        /// <summary>
        /// Returns or sets an object used to style the chart in 3-D.
        /// </summary>
        [Category("Attributes")]
        [EldevexDescription("Chart.Attributes3D")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Attributes3D View3D
        {
            get
            {
                return attributes3D;
            }
        }

        #endregion View3d

        #region Margins

        /// <summary>
        /// Specifies the margin, in pixels, of the chart's plot area. The Chart provides a default
        /// plot area that adjusts its bounds based on the size of the axes.
        /// </summary>
        [Category("Layout")]
        [EldevexDescription("Chart.PlotAreaMargin")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Margins PlotAreaMargin
        {
            get
            {
                return margins;
            }
        }

        #endregion Margins

        #region Colors

        [Browsable(false)]
        public override System.Drawing.Color BackColor {
            get {
                // Colours are read through ambient holders that are given this control, so an
                // unset value can resolve from the chart rather than coming from the base Control.
                return ambientColor.Get(this);
            }

            set {
                // The base property is still set, so that Windows Forms colour handling and change
                // events stay consistent with the ambient value.
                base.BackColor = value;
                ambientColor.Set(value);
                RequestRepaint(RepaintFlags.RepaintControl | RepaintFlags.RepaintZorder | RepaintFlags.RepaintToolBar | RepaintFlags.RepaintLegend | RepaintFlags.RepaintPlotArea);
            }
        }

        [Category("Appearance")]
        [EldevexDescription("Chart.ForeColor")]
        public override Color ForeColor {
            get {
                return foreColorAmbient.Get(this);
            }

            set {
                base.ForeColor = value;
                foreColorAmbient.Set(value);
                RequestRepaint(RepaintFlags.RepaintControl | RepaintFlags.RepaintZorder | RepaintFlags.RepaintToolBar | RepaintFlags.RepaintLegend | RepaintFlags.RepaintPlotArea);
            }
        }

        [Category("Appearance"), EldevexDescription("Chart.PlotAreaColor")]
        public Color PlotAreaColor {
            get {
                return plotAreaColorAmbient.Get(this);
            }

            set {
                plotAreaColorAmbient.Set(value);
                RequestRepaint(RepaintFlags.RepaintPlotArea);
            }
        }

        #endregion Colors

        #region Palettes

        /// <summary>
        /// Returns or sets the name of a DravoTec palette. See Palette topic for the list of available palettes or when in Design 
        /// mode double click on this property.
        /// Palettes are used when the chart has been asked to switch the color settings, based on SwitchColors.
        /// </summary>
        [EldevexDescription("Chart.Palette")]
        [Category("Appearance")]
        [Editor("DravoTec.Designer.ExternalEditor,DravoTec.Designer, Version=7.0.3306.26549", typeof(System.Drawing.Design.UITypeEditor))]
        public string Palette
        {
            get
            {
                return colorPalette.Name;
            }

            set
            {
                // A new palette object is built from the name on every assignment, even when the
                // name is unchanged.
                colorPalette = new DravoTec.NetIEClient.Internal.Palette(value);
                RequestRepaint(RepaintFlags.RepaintControl | RepaintFlags.RepaintZorder | RepaintFlags.RepaintToolBar | RepaintFlags.RepaintLegend | RepaintFlags.RepaintPlotArea);

                // The frame may not exist yet, for example during initialization, so the bar
                // notification is sent only once it does.
                if (frame != null)
                    frame.SendBarEvent(BarEvent.ChangeColors, null);
            }
        }

        #endregion Palettes

        #region None

        #region Properties

        /// <summary>
        /// Dirty is a flag value for tracking any changes made to a chart control.
        /// Set Dirty to true or false if you need to set the flag manually.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Dirty
        {
            get
            {
                return (internalFlags & ImageFlags.Option10) != 0;
            }

            set
            {
                if (value)
                    internalFlags |= ImageFlags.Option10;
                else
                    internalFlags &= ~ImageFlags.Option10;
            }
        }

        /// <summary>
        /// Gets or sets the serialized contents of the chart.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public FileContents FileContents
        {
            get
            {
                return defaultFileContents;
            }

            set
            {
                defaultFileContents = value;
            }
        }

        /// <summary>
        /// Gets or sets the serialized contents of the chart template.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public FileContents TemplateContents
        {
            get
            {
                return templateFileContents;
            }

            set
            {
                templateFileContents = value;
            }
        }

        #endregion Properties

        #region Data

        /// <summary>
        /// Specifies the class that provides the attributes for the
        /// IDataBinding implementation.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataSourceSettings DataSourceSettings
        {
            get
            {
                if (dataSourceSettings == null)
                    dataSourceSettings = new DataSourceSettings(this);

                return dataSourceSettings;
            }
        }

        /// <summary>
        /// Retrieves or sets the data source for the DravoTec control.
        /// </summary>
        [EldevexDescription("Chart.DataSource")]
        [TypeConverter("System.Web.UI.Design.DataSourceConverter")]
        [Bindable(true)]
        [DefaultValue(null)]
        [Category("Data")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object DataSource
        {
            get
            {
                // Reading does not create the settings object. Only setting a value does, through
                // DataSourceSettings.
                if (dataSourceSettings == null)
                    return null;
                return dataSourceSettings.DataSource;
            }

            set
            {
                DataSourceSettings.DataSource = value;
            }
        }

        /// <summary>
        /// Collection of properties for the RandomData method, which allows the
        /// user to automatically populate the chart without having to write any code. 
        /// Provides users with immediate sample data to examine how their chart will dispaly information.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Category("Data")]
        [EldevexDescription("Chart.RandomData")]
        public RandomData RandomData
        {
            get
            {
                // RandomData is created on first access over the chart's existing data values.
                if (randomSource == null)
                    randomSource = new RandomData(dataValues);
                return randomSource;
            }
        }

        /// <summary>
        /// Retrieves the values charted by the Series object.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataValues Data
        {
            get
            {
                return dataValues;
            }
        }

        #endregion Data

        #region Attributes

        #region All Series

        /// <summary>
        /// Access to attributes that Series share. 
        /// </summary>
        [Category("Attributes")]
        [EldevexDescription("Chart.AllSeries")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GlobalAttributes AllSeries
        {
            get
            {
                return globalAttributes;
            }
        }

        #endregion All Series

        #region Series

        /// <summary>
        /// Access to the attributes like chart type, colors, legend key, etc., that
        /// are individual to a Series.
        /// </summary>
        [Category("Attributes")]
        [EldevexDescription("Chart.Series")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor("DravoTec.Designer.CfxCollectionEditor,DravoTec.Designer, Version=7.0.3306.26549", typeof(System.Drawing.Design.UITypeEditor))]
        public SeriesAttributesCollection Series
        {
            get
            {
                // The collection is created once and synchronised with the active data at
                // creation. InitializeData runs on every access after that.
                if (seriesAttributes == null)
                {
                    seriesAttributes = new SeriesAttributesCollection(this);
                    seriesAttributes.SyncWithData(ActiveData);
                }
                InitializeData();
                return seriesAttributes;
            }
        }

        #endregion Series

        #region Points

        /// <summary>
        /// Access to attributes that apply to individual values.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PointAttributesCollection Points
        {
            get
            {
                if (pointAttributes == null)
                    pointAttributes = new PointAttributesCollection(this);
                return pointAttributes;
            }
        }

        #endregion Points

        #region Titles

        /// <summary>
        /// Access to user-definable Titles collection.
        /// </summary>
        [EldevexDescription("Chart.Titles")]
        [Category("Axes And Titles")]
        [Editor("DravoTec.Designer.CfxCollectionEditor,DravoTec.Designer, Version=7.0.3306.26549", typeof(System.Drawing.Design.UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TitleCollection Titles
        {
            get
            {
                if (titles == null)
                {
                    // The new collection is linked to this chart so that it takes its ambient
                    // values, such as colours, from it.
                    titles = new TitleCollection();
                    AmbientUtils.SetAmbient(titles, this);
                }
                return titles;
            }
        }

        #endregion Titles

        #region Conditional Attributes

        /// <summary>
        /// Access to styles for values conditinally selected by DravoTec.
        /// See Conditional Attributes topic in the reference manual for more details.
        /// </summary>
        [Category("Attributes")]
        [EldevexDescription("Chart.ConditionalAttributes")]
        [Editor("DravoTec.Designer.CfxCollectionEditor,DravoTec.Designer, Version=7.0.3306.26549", typeof(System.Drawing.Design.UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ConditionalAttributesCollection ConditionalAttributes
        {
            get
            {
                if (conditionalAttributes == null)
                    conditionalAttributes = new ConditionalAttributesCollection(this, Points);
                return conditionalAttributes;
            }
        }

        #endregion Conditional Attributes

        #region Panes

        /// <summary>
        /// Access to user-definable panes. Pane provides more adavanced user interface customization. 
        /// It is explained in the Panes topic. 
        /// </summary>
        [EldevexDescription("Chart.Panes")]
        [Category("Axes And Titles")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor("DravoTec.Designer.CfxCollectionEditor,DravoTec.Designer, Version=7.0.3306.26549", typeof(System.Drawing.Design.UITypeEditor))]
        public PaneCollection Panes
        {
            get
            {
                return panes;
            }
        }

        /// <summary>
        /// Provides access to the parent pane of the control. Most of the charting in the control occurs here and any 
        /// changes you make to the parent pane will affect the entire control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Pane MainPane
        {
            get
            {
                // The main pane is always index 0, and AxesY and AxisY depend on it existing.
                return panes[0];
            }
        }

        #endregion Panes

        #region Axes

        /// <summary>
        /// Returns the vertical axes collection (AxesY) of the main pane. See Axes And Titles topic for details.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AxisYCollection AxesY
        {
            get
            {
                return panes[0].Axes;
            }
        }

        /// <summary>
        /// Returns the horizontal axes collection (AxesX) of the main pane. See Axes And Titles topic for details.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AxisXCollection AxesX
        {
            get
            {
                return xAxes;
            }
        }

        /// <summary>
        /// Returns the horizontal (x) axis of the chart. See Axes And Titles topic for details.
        /// </summary>
        [EldevexDescription("Chart.AxisX")]
        [Category("Axes And Titles")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AxisX AxisX
        {
            get
            {
                return xAxes[0];
            }
        }

        /// <summary>
        /// Returns the vertical (y) axis of the chart. See Axes And Titles topic for details.
        /// </summary>
        [EldevexDescription("Chart.AxisY")]
        [Category("Axes And Titles")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AxisY AxisY
        {
            get
            {
                return AxesY[0];
            }
        }

        /// <summary>
        /// Returns the second vertical axis of the chart, adding it to the axes collection
        /// when it does not exist yet.
        /// </summary>
        [EldevexDescription("Chart.AxisY2")]
        [Category("Axes And Titles")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AxisY AxisY2
        {
            get
            {
                // Axes are added until there are at least two. Reading this property therefore
                // adds a second Y axis as a side effect.
                for (; AxesY.Count < 2; )
                    AxesY.Add(new AxisY());

                return AxesY[1];
            }
        }

        /// <summary>
        /// Allows users to switch their axes style. This specifies the method in which the axes lines will be drawn,
        /// with different styles lending a 3D or HDR-look to the axes.
        /// </summary>
        [DefaultValue(AxesStyle.FlatFrame), EldevexDescription("Chart.AxesStyle")]
        [Category("Axes And Titles")]
        public AxesStyle AxesStyle
        {
            get {
                return axesStyle;
            }
            set {
                axesStyle = value;
                RequestRepaint(RepaintFlags.RepaintPlotArea);
            }
        }

        #endregion Axes

        #endregion Attributes

        #region Behavior

        #region Commands

        /// <summary>
        /// Provides access to the Chart Commands collection.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [NoDocCollection]
        public CommandCollection Commands
        {
            get
            {
                EnsureCommands(false, false, false);
                return commands;
            }
        }

        #endregion Commands

        #region Crosshair

        /// <summary>
        /// Set to true to enable the default crosshairs.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Crosshairs
        {
            get
            {
                return ((styleFlags & ChartStyles.Crosshairs) != 0);
            }

            set
            {
                SetChartStyle(ChartStyles.Crosshairs, value);
            }
        }

        #endregion Crosshair

        #region ToolTips

        /// <summary>
        /// Set to true to enable tool tips which help the user in interpreting the chart.
        /// </summary>
        [EldevexDescription("Chart.ToolTips")]
        [Category("User Interaction")]
        [DefaultValue(true)]
        public bool ToolTips
        {
            get
            {
                return ((styleFlags & ChartStyles.ToolTips) != 0);
            }

            set
            {
                SetChartStyle(ChartStyles.ToolTips, value);
            }
        }

        /// <summary>
        /// Sets the format of the tool tips that appear when the data points are clicked.
        /// Special tags (enclosed in <>) can be specified to append
        /// data on the fly to a user defined format string. For
        /// example the tag <x> will append the XY position of the point
        /// to the format string, while DravoTec fills-in any other blanks accordingly.
        /// See ToolTips topic in the reference manual for more details and the tags supported.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ToolTipFormat
        {
            get
            {
                return lastFileName;
            }

            set
            {
                lastFileName = value;
            }
        }

        #endregion ToolTips

        #region Context Menus

        /// <summary>
        /// Set to true to obtain default context menu behvaior for the Chart.
        /// </summary>
        [DefaultValue(true)]
        [Category("User Interaction")]
        [EldevexDescription("Chart.ContextMenus")]
        public bool ContextMenus
        {
            get
            {
                return ((styleFlags & ChartStyles.MenusOnDemand) != 0);
            }

            set
            {
                SetChartStyle(ChartStyles.MenusOnDemand, value);
            }
        }

        #endregion Context Menus

        #region Highlight

        /// <summary>
        /// Provides access to points highlight styles.
        /// </summary>
        [EldevexDescription("Chart.Highlight")]
        [Category("User Interaction")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public HighlightAttributes Highlight
        {
            get
            {
                return highlightSettings;
            }
        }

        #endregion Highlight

        #region Personalize

        /// <summary>
        /// Enables the run time user personalization feature. This allows users to drag text and specific 
        /// areas of the chart to personalize the placement and orientation of their charts. 
        /// </summary>
        [EldevexDescription("Chart.Personalize")]
        [Category("User Interaction")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PersonalizeAttributes Personalize
        {
            get
            {
                return personalization;
            }
        }

        #endregion Personalize

        #region Toolbars

        #region Regular toolbar

        /// <summary>
        /// Provides a toolbar for the chart with commonly used charting functions as buttons, thereby offering
        /// quick and easy access to your charts.
        /// </summary>
        [Category("User Interaction")]
        [EldevexDescription("Chart.ToolBar")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ToolBar ToolBar
        {
            get
            {
                if (primaryToolBar == null)
                {
                    // The bar is registered as dockable before its items are built from Commands.
                    // Reading Commands creates the commands if needed.
                    primaryToolBar = new ToolBar(this);
                    AddDockableBar(primaryToolBar);
                    GalleryCommandHelper.BuildToolBarItems(Commands, primaryToolBar, false, InteractiveImage);
                }
                return primaryToolBar;
            }
        }

        #endregion Regular toolbar

        #region Menubar

        /// <summary>
        /// Provides a menu bar for the chart with commonly used charting functions as items, thereby offering
        /// quick and easy access to your charts's functionality.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ToolBar MenuBar
        {
            get
            {
                if (secondaryToolBar == null)
                {
                    secondaryToolBar = new ToolBar(this);
                    // The menu bar shows text only, and the true passed below builds its items in
                    // menu form.
                    secondaryToolBar.ShowImages = false;
                    AddDockableBar(secondaryToolBar);
                    GalleryCommandHelper.BuildToolBarItems(Commands, secondaryToolBar, true, InteractiveImage);
                }
                return secondaryToolBar;
            }
        }

        #endregion Menubar

        #endregion Toolbars

        #region Attached Bars

        /// <summary>
        /// Provides access to the attributes and properties of the Chart's legends.
        /// </summary>
        [Category("Attributes")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [EldevexDescription("Chart.LegendBox")]
        public LegendBox LegendBox
        {
            get
            {
                if (legendBox == null)
                {
                    // The legend, data grid and toolbars are created on first access and docked
                    // once. Later reads return the same instance.
                    legendBox = new LegendBox(this);
                    AddDockableBar(legendBox);
                }
                return legendBox;
            }
        }

        /// <summary>
        /// Provides access to the DravoTec datagrid control.
        /// </summary>
        [EldevexDescription("Chart.DataEditor")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Attributes")]
        public DataGrid DataGrid
        {
            get
            {
                if (dataGrid == null)
                {
                    dataGrid = new DataGrid(this);
                    AddDockableBar(dataGrid);
                }
                return dataGrid;
            }
        }

        #endregion Attached Bars

        #region Extensions

        /// <summary>
        /// Provides access to the extenstion mechansim provided by DravoTec. 
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ExtensionCollection Extensions
        {
            get
            {
                if (extensions == null)
                    extensions = new ExtensionCollection(this);
                return extensions;
            }
        }

        #endregion Extensions

        #endregion Behavior

        #region Adornments

        #region General

        /// <summary>
        /// Specifies a border for the overall control.
        /// </summary>
        [Category("Appearance")]
        [EldevexDescription("Chart.Border")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Editor("DravoTec.Designer.ExternalEditor,DravoTec.Designer, Version=7.0.3306.26549", typeof(System.Drawing.Design.UITypeEditor))]
        public IBorderAdornment Border {
            get {
                return frame.Border as IBorderAdornment;
            }

            set {
                SetBorder(value as IAdornment);
            }
        }

        /// <summary>
        /// Specifies the background for the overall control.
        /// </summary>
        [Category("Appearance")]
        [EldevexDescription("Chart.Background")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Editor("DravoTec.Designer.ExternalEditor,DravoTec.Designer, Version=7.0.3306.26549", typeof(System.Drawing.Design.UITypeEditor))]
        public IBackgroundAdornment Background {
            get {
                return frame.Background as IBackgroundAdornment;
            }

            set {
                SetBackground(value as IAdornment);
            }
        }

        /// <summary>
        /// Specifies the background for the chart area.
        /// </summary>
        [EldevexDescription("Chart.PlotAreaBackground")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IAdornment PlotAreaBackground {
            get {
                return adornment;
            }

            set {
                adornment = value;
                // The adornment is attached before the repaint so that it has its host when it is
                // drawn.
                AttachAdornment(adornment);
                RequestRepaint(RepaintFlags.RepaintPlotArea);
            }
        }

        #endregion General

        #endregion Adornments

        #region Miscellaneous

        #region Zoom

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Zoom
        {
            get {
                return isInitialized;
            }
            set {
                // Turning zoom on only sets the flag and rescales. The axes' own zoom state is
                // left alone.
                if (value)
                {
                    isInitialized = true;
                    RequestRepaint(RepaintFlags.RepaintScales);
                    return;
                }

                // Turning zoom off resets every axis that GetAxes(true) returns, then clears the
                // flag and resets data-source tracking, so the full data range is scaled and drawn
                // again.
                Axis[] axes = GetAxes(true);
                for (int index = 0; index < axes.Length; index++)
                    axes[index].ZoomOff();

                isInitialized = false;
                dataSource.ResetTracking();
                RequestRepaint(RepaintFlags.RepaintScales | RepaintFlags.RepaintPlotArea | RepaintFlags.RepaintData);
            }
        }

        #endregion Zoom

        #region Printer

        /// <summary>
        /// Provides a printer for the DravoTec control, which allows users to proof and print their charts in a 
        /// well-formatted and user-friendly manner.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public Printer Printer {
            get {
                if (printer == null)
                    printer = new Printer(this);

                return printer;
            }
        }

        #endregion Printer

        #region Culture

        /// <summary>
        /// Get or set the culture used by the DravoTec control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public CultureInfo Culture
        {
            get {
                // The culture holder is read without an owner, unlike the colour holders, which
                // are given this control.
                return cultureAmbient.Get(null);
            }

            set {
                // The culture is stored first, so resources loaded below use the new culture.
                cultureAmbient.Set(value);

                // The cached resource set belongs to the old culture. It is disposed and cleared
                // so that the next lookup reloads it.
                if (resourceSet != null)
                {
                    resourceSet.Dispose();
                    resourceSet = null;
                }

                // Command text is reloaded only if the commands have already been created. If they
                // have not, they are built later with the current culture.
                if (commands != null)
                {
                    ResourceSet commandResources = LoadResourceSet("Tools.Commands", null);
                    ((ICommandCollection)commands).Init(commandResources, -1, -1, -1, -1, this);
                }

                RequestRepaint(RepaintFlags.RepaintControl | RepaintFlags.RepaintPlotArea);
            }
        }

        #endregion Culture

        #region RealTime

        /// <summary>
        /// Provides access to the chart's real-time data feeding mechanism. Real-time data feeding allows you to visualize
        /// an ongoing stream of information in the curves of your chart. 
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public RealTimeSettings RealTime
        {
            get {
                return dataValues.RealTime;
            }
        }

        #endregion RealTime

        #region ChartAreaRectangle

        /// <summary>
        /// Returns the rectangle bounding the region of the chart drawn.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public Rectangle ChartAreaRectangle
        {
            get {
                // Pending size changes are applied first, so that the rectangle returned matches
                // the current layout.
                UpdateSizeNow();
                return scaleInfo.m_rcControl;
            }
        }

        #endregion ChartAreaRectangle

        #region PageColor

        /// <summary>
        /// Returns or sets the color used when printing the chart.
        /// </summary>
        [EldevexDescription("Chart.PageColor")]
        [Browsable(false)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public Color PageColor {
            get {
                // An empty colour means it has not been set, and the default page colour is
                // returned instead.
                if (!pageColor.IsEmpty)
                    return pageColor;

                return DefaultPageColor;
            }

            set {
                pageColor = value;
                RequestRepaint(RepaintFlags.RepaintPlotArea);
            }
        }

        #endregion PageColor

        #endregion Miscellaneous

        #region Linking Support

        /// <summary>
        /// Recalculates the scale of the chart.
        /// </summary>
        public void RecalculateScale()
        {
            // The Recalculate flag is cleared before the scale is computed, so a pending update
            // does not run the same recalculation again when EndUpdate or the next repaint handles
            // it.
            scaleInfo.m_pendingUpdates = scaleInfo.m_pendingUpdates & ~RepaintFlags.Recalculate;
            ActiveData.RecalculateScale();
            RequestRepaint(RepaintFlags.RepaintPlotArea | RepaintFlags.RepaintData);
        }

        #endregion Linking Support

        #region Updating

        /// <summary>
        /// Suspends the updating of the chart control. EndUpdate must be called to resume
        /// updating.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void BeginUpdate()
        {
            // The flag and the IgnoreLayout counter go up together. Nested BeginUpdate calls stack
            // on the counter, but the flag is a single bit, so the first EndUpdate clears it even
            // while an outer suspension still holds the counter.
            internalFlags |= ImageFlags.Option12;
            frame.IgnoreLayout += 1;
        }

        /// <summary>
        /// Resumes updating of the chart control. BeginUpdate must be called before using this
        /// method.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void EndUpdate()
        {
            // Each EndUpdate must match one BeginUpdate. Extra calls push IgnoreLayout below its
            // starting value.
            frame.IgnoreLayout -= 1;
            internalFlags &= ~ImageFlags.Option12;
            // Repaints requested while updates were suspended build up in m_pendingUpdates and are
            // applied all at once here.
            RequestRepaint(scaleInfo.m_pendingUpdates);
        }

        /// <summary>
        /// Resets the update mechanism so that EndUpdate is no longer required.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void CancelUpdate()
        {
            // This releases one suspension the way EndUpdate does, but it throws away the pending
            // repaint flags instead of applying them, so changes made during the suspension are
            // not drawn until something else asks for a repaint.
            frame.IgnoreLayout -= 1;
            internalFlags &= ~ImageFlags.Option12;
            // Clearing the flags here means a later EndUpdate or repaint does not pick up the
            // cancelled work.
            scaleInfo.m_pendingUpdates = RepaintFlags.None;
        }

        #endregion Updating

        #region Messages

        /// <summary>
        /// Sets message text to display on the chart
        /// </summary>
        /// <param name="key">Key identifying the message.</param>
        /// <param name="message">Text to display, or null to remove the message.</param>
        public void SetMessageText(string key, string message)
        {
            // The table is created on first use, so a chart that never shows a message never
            // allocates one.
            if (messageTexts == null)
                messageTexts = new Hashtable();

            // A null message removes the key. Removing a key that is not present does nothing.
            // Setting an existing key again replaces its text, so each key shows at most one
            // message.
            if (message != null)
                messageTexts[key] = message;
            else
                messageTexts.Remove(key);

            RequestRepaint(RepaintFlags.RepaintPlotArea);
        }

        #endregion Messages

        #endregion None

        #endregion Ambient Mechanism
    }
}
