namespace DravoTec.NetIEClient
{
	using System;
	using System.Collections;
	using System.IO;
	using System.ComponentModel;
	using System.Resources;
	using System.Security;
	using System.Security.Permissions;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using System.Runtime.Serialization;
	using System.Drawing.Design;
	using Microsoft.Win32;

	using DravoTec.NetIEClient.Internal;

	/// <include file='.\doc\IEClient.xml' path='FLIModel/Chart/*' />
	[
	ComSourceInterfaces(typeof(ChartEvents)),
	ClassInterface(ClassInterfaceType.AutoDispatch),
	ToolboxItem(false),
	LicenseProvider(typeof(LicenseKeyProvider))
	]
	public partial class Chart :
		Control,
		IContainerX,
		IDeserializationCallback,

		// Scale implementation
		IFrameClient,
		IAdornmentHost,
		IDualData,
		IDataAmbient,
		IPaintDCHost,
		IPersistable,
		IHitTestHandler
	{
		#region Constantes

		private const ImageFlags DefaultStyle = ImageFlags.Option4;

		internal const int PaddingSize = 8;
		private const int HitMargin = 15;

		internal const int DefaultWidth = 375;
		internal const int DefaultHeight = 250;

		internal const Gallery DefaultDesignGallery = Gallery.Gantt;

		internal const string DefaultMaskName = "Mask.Default";

		public const double Hidden = 1.0E+108;

		[
		EditorBrowsable(EditorBrowsableState.Never),
		System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)
		]
		public const Gallery
			DefaultGallery = Gallery.Lines;

		internal const string
			DesignerAssemblyName = "DravoTec.Designer, Version=7.0.3306.26549";

		#endregion Constantes

		#region Fields

		// Local
		private DownloadError downloadError;

		// Streams
		private ScriptNavigator htmlBridge;
		private Bitmap loadingImage;
		private EventHandler animationFrameHandler;

		private string pendingDataPath,pendingLicenseUrl;
		private string cookieString;
		private PaintFlags licenseFlags;
		private string postBackUrlFormat;
		private string javaScriptPostBackFormat;
		private string crossPostUrlFormat;
		private string proxyUri;
		private string chartId;
		private bool eventsEnabled;
		private bool downloadPending;

		// DataSource
		private DataValues dataValues;
		private DataValues ActiveData;
		private DataSourceSettings dataSourceSettings;

		// Container Margins
		private Margins margins;
		private ChartStyles styleFlags;
		private AllowChanges allowChanges;

		// Object state
		private SmoothFlags smoothFlags;
		private bool isInitialized;

		// Ambients
		private AmbientColor ambientColor;
		private AmbientColor plotAreaColorAmbient;
		private AmbientColor foreColorAmbient;
		private Color pageColor;
		private DravoTec.NetIEClient.Internal.Palette colorPalette;
		private AxesStyle axesStyle;
		private ImageFlags internalFlags;
		private string lastFileName;
		private FileContents defaultFileContents;
		private FileContents templateFileContents;
		private AmbientCulture cultureAmbient;
		private Attributes3D attributes3D;

		private RuntimeLicense License2;

		private static ResourceManager resourceManagerInstance;
		private static ResourceSet sharedResourceSet;
		private ResourceSet resourceSet;
		#endregion Fields

		#region Scale objects

		private IAdornment adornment;
		private AxisXCollection xAxes;
		private GlobalAttributes globalAttributes;
		private SeriesAttributesCollection seriesAttributes;
		private PointAttributesCollection pointAttributes;
		private TitleCollection titles;
		private PaneCollection panes;
		private HighlightAttributes highlightSettings;
		private ConditionalAttributesCollection conditionalAttributes;
		private RandomData randomSource;
		private PersonalizeAttributes personalization;
		private ExtensionCollection extensions;
		private Printer printer;
		private Font customFont;
		private LegendBox legendBox;
		private DataGrid dataGrid;
		private IFrame frame;
		private CommandCollection commands;
		private ToolBar primaryToolBar, secondaryToolBar;
		private ChartCommandHandler commandHandler;
		private string[] customNames;
		private Hashtable messageTexts;
		private int codePage;
		private CachedSeriesState SavedState;
		private static DravoTec.NetIEClient.Internal.Palette defaultPalette;
		private static string[] paletteNames;
		private ILegendItemCollection[] LegendItems;
		private ChartScaleInfo scaleInfo;
		private SeriesPaintMark activePaintInfo;
		private PointAttributes attributesCallback;

		#endregion Scale objects

		#region Scale events

		private CustomPaintEventHandler customPaintBefore;
		private CustomPaintEventHandler customPaintAfter;
		private AxisLabelEventHandler axisLabelHandler;
		private PointLabelEventHandler pointLabelHandler;
		private PaintMarkerEventHandler paintMarkerHandler;
		private PaintMarkerEventHandler paintMarkerAltHandler;
		private ConditionalAttributesEventHandler conditionalAttributesHandler;
		private CommandUIEventHandler commandUiHandler;
		private CommandUIEventHandler commandUiAltHandler;
		private ChangedByUserEventHandler changedByUserHandler;
		private AxisEventHandler axisHandler;
		private EventHandler layoutHandler;
		private UserZoomingEventHandler userZoomingHandler;
		private EventHandler attributesChangedHandlers;

		#endregion Scale events

		#region Temp data

		private ChartSurface dataSource;
		private Size cachedSize;
		private bool highlightLocked;
		private Control hostControl;
		private EventHandler parentBackColorHandler;
		internal static PointAttributes defaultPointAttributes;
		internal static PointAttributes barPointStyle;
		internal static PointAttributes areaPointStyle;
		internal static PointAttributes emptyPointAttributes;

		#endregion Temp data

		#region Accelerators

		private ProcessUrlEventHandler processUrlHandler;
		private HitTestEventHandler hitTestHandler;
		private HitTestEventHandler hitTestTipHandler;
		private HitTestEventHandler hitTestLegendHandler;
		private HitTestEventHandler hitTestAxisHandler;
		private HitTestEventHandler hitTestPaneHandler;
		private GetTipEventHandler getTipHandler;
		private PointLabelEventHandler dataChangedByUserHandlers;

		#endregion Accelerators

		/// <include file='.\doc\IEClient.xml' path='FLIModel/Chart/ctor/*'/>
		public Chart()
		{
			EnsureResourcesLoaded();
			SuspendLayout();

			// The license object is created before initializeComponent, which builds the axes,
			// frames and data that may consult it. A licence found by the provider (such as a key
			// given to SetLicenseString) is shared, so it is copied; without one it stays blank.
			System.ComponentModel.License license;
			LicenseManager.IsValid(typeof(Chart), this, out license);
			License2 = license != null ? ((RuntimeLicense)license).CloneLicense() : new RuntimeLicense(typeof(Chart));
			initializeComponent();
			ResumeLayout();

			chartId = "Chart1";

			// We demand Unmanaged code permission
			// Since we need it in Dispose and we don't wanna to
			// hit exception during GC
			try
			{
				// Events are enabled only if unmanaged code permission is granted now; without it
				// the catch leaves them off for the control's whole lifetime, so a later demand in
				// Dispose cannot throw during garbage collection.
				SecurityPermission unmanaged = new SecurityPermission(
					SecurityPermissionFlag.UnmanagedCode);
				unmanaged.Demand();
				eventsEnabled = true;
			}
			catch
			{
				eventsEnabled = false;
			}
		}

		#region Misc

		/// <summary>
		/// Retrieves the cross post url for this container
		/// </summary>
		/// <param name="url">The original url</param>
		/// <param name="postBack">The post back parameter</param>
		/// <returns></returns>
		public string GetCrossPostUrl(string url, string postBack)
		{
			// Like GetPostBackUrl, null when the host supplied no format.
			if (crossPostUrlFormat == null)
				return null;
			return string.Format(crossPostUrlFormat, url);
		}

		/// <include file='.\doc\IEHost.xml' path='FLIModel/IContainer_Members/GetPostBackUrl_string_boolean/*'/>
		/// <notinterface/>
		string ILinkHost.GetPostBackUrl(string args, bool javaScript)
		{
			return GetPostBackUrl(args,true);
		}

		/// <summary>
		///	Gets the javaScript postback url to fire off the
		/// postback event. If the hosting environment doesn't support the
		/// postback mechanism it will return a null
		/// </summary>
		/// <param name="args">The postback parameter value</param>
		/// <param name="javaScript">True to return a complete javaScript url,
		/// false for plain url</param>
		/// <returns>the url, or null if the control doesn't support the
		/// postback mechanism</returns>
		public string GetPostBackUrl(string args,bool javaScript)
		{
			if(postBackUrlFormat == null)
				return null;
			else
				return string.Format(Culture,javaScript ?
					javaScriptPostBackFormat :
					postBackUrlFormat,
					args);
		}

		/// <summary>
		/// Retrives the real url for the given relative url by
		/// the hosting environment
		/// </summary>
		/// <param name="url">The relative url</param>
		/// <returns>The real url</returns>
		string ILinkHost.ResolveUrl(string url)
		{
			return	url;
		}

		internal void
RestoreState(	bool	skip,
					IPersistBase persist,
					string	key,
					LocaleOptions options)
		{
			if (skip)
				return;
			bool bFlag = (((int)persist.Flags & 16) != 0);
			LicenseHelper.UseJavaLicense = bFlag;
			ApplyLicense(License2,key,options);
		}

		#endregion Misc
			
		#region Cross Thread Downloading


		internal void RequestRepaint(object sender,EventArgs e)
		{
			if (InvokeRequired)
			{
				// Trick : if the app is shutting down
				// we just ignore the message
				// this is fine since there is no way to reflect
				// a repaint anyway...
				try
				{
					// Marshals the repaint onto the UI thread because the animator and download
					// callbacks arrive on other threads; a SecurityException during shutdown is
					// swallowed since nothing can be repainted then.
					Invoke(new EventHandler(RequestRepaint),
						new object[2]{sender,e});
				}
				catch (System.Security.SecurityException)
				{
				}
				return;
			}
			// Runs only on the UI thread, after the marshalling branch above has returned.
			RequestRepaint(RepaintFlags.RepaintControl | RepaintFlags.Invalidate);
		}

		internal bool DrawLoadingImage(IGraphicsEx graphics)
		{
			// While a download is pending (Value4 set) the loading image replaces the chart, and
			// false tells the caller not to paint the chart itself; once none is pending, the
			// animation stops.
			if (0 != (licenseFlags & PaintFlags.Value4))
			{
				if (null == loadingImage)
				{
					// The animation is started once and kept running through RequestRepaint;
					// StopLoadingAnimation must detach the same handler instance, so it is stored
					// in a field.
					loadingImage = (Bitmap)GetResourceObject("Downloading.gif",true);
					animationFrameHandler =
						new System.EventHandler(RequestRepaint);
					ImageAnimator.Animate(loadingImage,
						animationFrameHandler);
				}

				// Animate the downloading image
				ImageAnimator.UpdateFrames(loadingImage);
				// Centres the image in the control rectangle, e.g. left 0, right 375 and a 32
				// pixel wide image give x = (375 + 0 - 32) / 2 = 171.
				graphics.Graphics.DrawImage(
					loadingImage,
					(scaleInfo.m_rcControl.right+scaleInfo.m_rcControl.left-
					loadingImage.Width)/2,
					(scaleInfo.m_rcControl.bottom+scaleInfo.m_rcControl.top-
					loadingImage.Height)/2);
				return false;
			}
			StopLoadingAnimation();
			return true;
		}

		internal void StopLoadingAnimation()
		{
			if ((null != loadingImage))
			{
				ImageAnimator.StopAnimate(loadingImage,
					animationFrameHandler);
				loadingImage = null;
				animationFrameHandler = null;
			}
		}
		#endregion


		#region Serialization / Deserialization

		private void SynchronizeState()
		{
			// Gallery values above 20 get an extra repaint flag after loading.
			if ((int)globalAttributes.Attributes.gallery > 20)
				UpdateCommandStates(RepaintFlags.GalleryCommands);

			SyncBackgroundAdornment();
			PerformLayout();
			dataSource.ResetTracking();

			// Without a host page the flag that depends on the page is cleared; with one, Option7
			// turns Option1 on.
			if (htmlBridge == null)
				internalFlags &= ~ImageFlags.Option1;
			else if ((internalFlags & ImageFlags.Option7) != 0)
				internalFlags |= ImageFlags.Option1;

			styleFlags &= ~(ChartStyles)0x8000;

			// Data embedded by EmbeddedData or a download (Value7) is kept; random data is
			// generated only when no persisted data is loading.
			if ((scaleInfo.m_flags & ScaleFlags.PersLoading) == 0 &&
				(licenseFlags & PaintFlags.Value7) != 0)
			{
				licenseFlags &= ~(PaintFlags)0x800;
				((IDataEx)ActiveData).RandomIfNeeded(RandomFlags.None);
			}

			// The JavaScript postback format is derived here, after loading, so it always tracks
			// the restored PostBackURL; GetPostBackUrl relies on both being set together.
			if (postBackUrlFormat != null)
			{
				javaScriptPostBackFormat =
					"javascript:"+postBackUrlFormat;
			}
		}

		private void PersistProperties(IPersistBase persist,bool saving)
		{
			persist.Serialize("ID",ref chartId);
			persist.Serialize("PostBackURL",ref postBackUrlFormat);
			// ProxyUri exists only in file version 6 and later; older files leave the current
			// value untouched.
			if (persist.FileVersion >= 6)
				persist.Serialize("ProxyUri",ref proxyUri);
		}

		internal void NotifyUserChanged()
		{
			SaveStateToHost();
			OnChangedByUser(new ChangedByUserEventArgs());
		}

		/// <summary>
		/// Writes the chart as a Base64 binary template into the page element named after the chart
		/// ID, so a postback carries the current state to the server; it does nothing outside a
		/// browser page.
		/// </summary>
		private void SaveStateToHost()
		{
			if (htmlBridge == null)
				return;

			string s;
			MemoryStream memStm = new MemoryStream();
			Export(FileFormat.BinaryTemplate,memStm);
			// GetBuffer may be longer than the data written, so only Length bytes are encoded.
			s = Convert.ToBase64String(memStm.GetBuffer(),
				0,(int)memStm.Length);
			memStm.Close();
			htmlBridge.SetElementValue(GetPersistName(chartId),s);

			if (HasChartStyle(
				ChartStyles.UseCallbacksForEvents))
			{
				htmlBridge.RunScript("SFX_RefreshCallbackData");
			}
		}

		internal void SendLinkToHost(ILink link)
		{
			if (htmlBridge == null)
				return;
			string s = string.Empty;
			if (link != null)
			{
				// Postback links show no status text, and a null link clears it with an empty
				// string.
				if (!link.PostBack)
					s = link.FinalUrl;
			}
			htmlBridge.SetStatusText(s);
		}

		private void ReportEvent(string url,int type)
		{
			// The download runs on a worker; completion goes through dataSource.HandleDownload,
			// and the type number tells OnDownloadCompleted whether it was data or a license.
			DownloadWorker.Start(new DownloadCompletedHandler(dataSource.HandleDownload),
				url, type, proxyUri, cookieString);
		}

		private void SetDataPathWithFlags(string url,PaintFlags flags,ChartSource source)
		{
			if (url != null)
			{
				// Value4 marks a download in progress, which makes DrawLoadingImage show the
				// animation; a null url starts nothing and sets no flag.
				licenseFlags |= flags | PaintFlags.Value4;
				ReportEvent(url,(int)source);
			}
		}

		private void ApplyUiLink(IUIObject uiObject)
		{
			ILink link = uiObject.GetValue(UIValue.Link) as ILink;
			if (link == null)
				return;
			if (htmlBridge == null)
				return;
			// Reload links download new chart data instead of navigating the browser.
			if (link.Reload)
			{
				DataPath = link.FinalUrl;
				return;
			}
			NavigateToLink(link);
		}

		/// <summary>
		/// Loads the given link in the browser
		/// </summary>
		/// <param name="link">The link to navigate</param>
		private void NavigateToLink(ILink link)
		{
			string target = link.FinalUrl;
			if (target == null)
				return;
			OpenUrlInHost(target,link.Target);
		}

		#endregion Serialization / Deserialization

		#region Router support

		/// <summary>
		/// Navigates to the specified url in the hosting browser.
		/// If the control is not hosted in a browser the call is ignored
		/// </summary>
		/// <param name="url">The url to navigate to</param>
		/// <param name="target">The browser target in which to
		/// navigate to
		/// </param>
		internal void OpenUrlInHost(string url,string target)
		{
			if (htmlBridge == null)
				return;
			htmlBridge.Navigate(url,target);
		}
		#endregion Router support

		#region IContainerX interface implementation
		/// <summary>
		/// Navigates to the given hyperlink. If the container doesn't support
		/// IContainerX, then the call is ignored
		/// </summary>
		/// <param name="link">The link object to navigate to</param>
		/// <param name="displayOnly">true to only show the link in the
		/// browser's status bar, false to load it in the containing browser</param>
		void IContainerX.NavigateToHyperlink(ILink link,bool displayOnly)
		{
			if (displayOnly)
				SendLinkToHost(link);
			else
				NavigateToLink(link);
		}
		#endregion


		#region Data binding support

		/// <summary>
		/// Returns true if we are initializing from
		/// designer output
		/// </summary>
		internal bool IsInitializingFromDesignerOutput
		{
			get
			{
				return false;
			}
		}

		internal string UniqueID {get{return chartId;}}

		#endregion Data binding support

		/// <summary>
		/// Specifies the HTML document and window
		/// objects for this object
		/// </summary>
		/// <param name="doc">A IHTMLDocument2 object</param>
		/// <param name="window">A IHTMLWindow2 object</param>
		/// <include file='.\doc\IEHost.xml' path='FLIModel/Chart/SetHtmlObjects_Object_Object/*'/>
		public void SetHtmlObjects(object doc, object window)
		{
			return;
		}

		/// <include file='.\doc\IEClient.xml' path='FLIModel/Chart/ExportToClipboard_FileFormat/*'/>
		public void ExportToClipboard(FileFormat fileFormat)
		{
			this.Export(fileFormat);
		}

		/// <include file='.\doc\IEHost.xml' path='FLIModel/Chart/PropertyDataPath'/>
		public string DataPath
		{
			get { return pendingDataPath; }
			set
			{
				// Before the window handle exists the path is only stored; OnHandleCreated starts
				// the download later.
				if (IsHandleCreated)
					SetDataPathWithFlags(value,PaintFlags.Value1,ChartSource.Horizontal);
				else
					pendingDataPath = value;
			}
		}

		/// <include file='.\doc\IEHost.xml' path='FLIModel/Chart/PropertyEmbeddedData'/>
		public string EmbeddedData
		{
			get
			{
				return "";
			}
			set
			{
				// Invalid Base64 or unreadable data is ignored and leaves the chart unchanged; the
				// getter always returns an empty string.
				try
				{
					byte[] binData = Convert.FromBase64String(value);
					MemoryStream memStm = new MemoryStream(binData,false);
					licenseFlags |= PaintFlags.Value7;
					Import(FileFormat.Binary,memStm);
					memStm.Close();
				}
				catch
				{
				}
			}
		}

		/// <include file='.\doc\IEHost.xml' path='FLIModel/Chart/PropertyCookies'/>
		public string Cookies
		{
			get	{ return cookieString;}
			set { cookieString = value;}
		}

		/// <include file='.\doc\IEHost.xml' path='FLIModel/Chart/PropertyLicenseUrl'/>
		public string LicenseUrl
		{
			get { return pendingLicenseUrl;}
			set
			{
				// Same deferral as DataPath, but the download is routed as a license.
				if (Handle != System.IntPtr.Zero)
					SetDataPathWithFlags(value,
						PaintFlags.Value2,
						ChartSource.Vertical);
				else
					pendingLicenseUrl = value;
			}
		}

		#region Downloading		

		internal void OnDownloadCompleted(DownloadEventArgs args)
		{
			// Only the data case (Horizontal) and license case (Vertical) count; any other type
			// skips flag clearing and the invalidate, but the stream is still closed.
			bool bInit = true;
			PaintFlags bunset = 0;
			ChartSource eCase = (ChartSource)args.nType;
			switch (eCase)
			{
			case ChartSource.Horizontal:
			{
				if (args.stream != null)
				{
					IPersistBase persist = new BinaryPersister(args.stream);
					licenseFlags |= PaintFlags.Value7;
					Import(persist);
					scaleInfo.TryAutoLoad();
					RequestRepaint((RepaintFlags)0x101030);
					// The first completed data download does not write state to the page; later
					// ones do, so the page keeps the newest data for postbacks.
					if (downloadPending)
						SaveStateToHost();
					downloadPending = true;
				}
				else
				{
					// A failed download keeps its error and sets an error flag instead of
					// importing.
					licenseFlags |= PaintFlags.Value5;
					downloadError = args.downloadError;
				}
				bunset = PaintFlags.Value1;
				break;
			}
			case ChartSource.Vertical:
			{
				if (args.stream != null)
				{
					License2.LoadFromStream(args.stream);
				}
				else
				{
					licenseFlags |= PaintFlags.Value6;
					downloadError = args.downloadError;
				}
				UpdateLayout(true,false,true);
				bunset = PaintFlags.Value2;
				break;
			}
			default:
				bInit = false;
				break;
			}

			// Clears the pending flag of the finished kind; 0x100 is cleared as well only when
			// Value3 is not set.
			if (bunset != 0)
			{
				licenseFlags &= ~bunset;
				if ((licenseFlags & PaintFlags.Value3) == 0)
					licenseFlags &= ~(PaintFlags)0x100;
			}

			// The stream is closed in every case, including unknown types, after import or license
			// loading has read it.
			args.Close();

			if (bInit)
				Invalidate(true);
		}		

		private bool AllowEvents { get{return eventsEnabled;}}

		private void SetEventsEnabled(bool enabled)
		{
		}

		#endregion

		/// <include file='.\doc\IEHost.xml' path='FLIModel/Chart/OnHandleCreated_EventArgs/*'/>
		protected override void OnHandleCreated(System.EventArgs args)
		{
			// for downloading specified using properties
			// delay them to this point since the user may
			// want to change them in design mode so we're
			// waiting until we're sure the page is completley
			// loaded

			if (pendingDataPath != null)
				SetDataPathWithFlags(pendingDataPath,PaintFlags.Value1,
					ChartSource.Horizontal);

			// Pending data is requested before the license; both were held back because the
			// properties may be changed before the page finishes loading.
			if (pendingLicenseUrl != null)
				SetDataPathWithFlags(pendingLicenseUrl,PaintFlags.Value2,
					ChartSource.Vertical);

			base.OnHandleCreated (args);
		}

		/// <summary>
		/// OnVisibleChanged
		/// </summary>
		/// <param name="args"></param> 
		protected override void OnVisibleChanged(System.EventArgs args)
		{
			base.OnVisibleChanged (args);
			frame.SendBarEvent(BarEvent.ParentVisible,Visible);
			if (!Visible)
			{
				// Personalized settings are saved automatically when the control is hidden, and
				// only if Option10 is set.
				if (Personalize.AutoSave)
				{
					if ((internalFlags & ImageFlags.Option10) != 0)
					{
						Personalize.Save();
					}
				}
			}
		}

		#region Scale Framework

		/// <include file='.\doc\IEHost.xml' path='FLIModel/Chart/PropertySite/*'/>
		public override System.ComponentModel.ISite Site
		{
			get { return base.Site;}
			set
			{
				base.Site = value;
				if (value != null)
				{
					// Container interfaces extraction
					try
					{
						// When the host gives no page access a SecurityException turns off URL
						// features rather than failing siting; a site without a page gives no bridge.
						HtmlDocument document = value.GetService(typeof(HtmlDocument)) as HtmlDocument;
						htmlBridge = document != null ? new ScriptNavigator(document) : null;
					}
					catch(System.Security.SecurityException)
					{
						htmlBridge = null;
						// We don't have enough rights to
						// access unmanaged interfaces of IE
						// so ignore most IE related features
						((ILinkHost)this).HasUrls = false;
					}
				}
				else
				{
					// Removing the site detaches the page bridge so no later state or navigation
					// is sent to a page that is gone.
					if (htmlBridge != null)
						htmlBridge.Reset();
					htmlBridge = null;
				}
			}

		}
		#endregion Scale Framework

		#region Static members

		/// <include file='.\doc\IEHost.xml' path='FLIModel/Chart/PropertyFont/*'/>
		public override Font Font
		{
			get
			{
				if (customFont == null)
					customFont = AdornmentPainter.CreateDefaultFont();
				return customFont;
			}
			set
			{
				UpdateFont(value);
				base.Font = value;
			}
		}

		/// <summary>
		/// Creates a dockable frame for the given client
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static IFrame CreateFrame(IFrameClient client)
		{
			return new DravoTec.NetIEClient.Internal.DockableFrame(client);
		}

		internal static void EnsureResourcesLoaded()
		{
			if (resourceManagerInstance == null)
			{
				// Double-checked locking so that only one thread creates the shared resource
				// manager, resource set and default palette.
				lock (syncLock)
				{
					if (resourceManagerInstance == null)
					{
						resourceManagerInstance = 
							CreateResourceManager("Res."
							+typeof(Chart).Namespace,
							null);
						sharedResourceSet =
							resourceManagerInstance.GetResourceSet(
							System.Globalization.CultureInfo.InvariantCulture,
							true,
							true);
						LicenseHelper.SetResources(sharedResourceSet);
					}
					// The default palette is created inside the same lock, since
					// initializeComponent assigns it to each new chart.
					if (defaultPalette == null)
					{
						defaultPalette = new DravoTec.NetIEClient.Internal.Palette("Default");
					}
				}
			}
		}

		internal static object GetResourceObject(string name, bool throwOnError)
		{
			return AdornmentPainter.LoadResource(sharedResourceSet, name, throwOnError);
		}

		#endregion Static members

		#region Helper

		internal void initializeComponent()
		{
			margins = new Margins(this);
			frame = new DravoTec.NetIEClient.Internal.DockableFrame(this);
			attributes3D = new Attributes3D(this);
			scaleInfo = new ChartScaleInfo(this);
			defaultFileContents = FileContents.Default;
			templateFileContents = FileContents.Template;
			panes = new PaneCollection((IAmbient)this);
			xAxes = new AxisXCollection(this);
			globalAttributes = new GlobalAttributes(this);
			// The gallery is applied right after global attributes exist and before data is
			// created, with Lines as the starting type.
			globalAttributes.ApplyGalleryType(Gallery.Lines,1,null,null,true);
			colorPalette = defaultPalette;
			allowChanges = AllowChanges.Default;
			SetChartStyles(ChartStyles.Default);
			smoothFlags = (SmoothFlags)11;
			// Both fields point to the same DataValues at start; ActiveData is the one used for
			// random data later.
			ActiveData = dataValues = new DataValues(this);
			scaleInfo.LoadData();
			axesStyle = AxesStyle.FlatFrame;
			customFont = null;
			highlightSettings = new HighlightAttributes(this);
			personalization = new PersonalizeAttributes(this);
			Initialize();
			ambientColor = new AmbientColor(ElementColor.Background);
			plotAreaColorAmbient = new AmbientColor(ElementColor.PlotArea);
			foreColorAmbient = new AmbientColor(ElementColor.Foreground);
			cultureAmbient = default(AmbientCulture);
			ApplyDefaultBorder();
			ApplyDefaultBackground();
		}

		private void ReleaseResources()
		{
			// These flags are set first to mark the chart as releasing before its parts are
			// disposed.
			internalFlags |= ImageFlags.Option12 | ImageFlags.Option13;

			if (resourceSet != null)
			{
				resourceSet.Dispose();
				resourceSet = null;
			}

			// The font is disposed only when Option9 is not set.
			AdornmentPainter.DisposeFont(ref customFont,
				(internalFlags & ImageFlags.Option9) == 0);

			if (globalAttributes != null)
				((IDisposable)globalAttributes).Dispose();

			if (frame != null)
				frame.Dispose();

			if (adornment != null)
			{
				((IDisposable)adornment).Dispose();
				adornment = null;
			}

			ApplyChartFlags(LayoutFlags.All);

			// The 3D engine may not exist, so it is disposed only when present.
			if (scaleInfo.m_engine3D != null)
				((IDisposable)(object)scaleInfo.m_engine3D).Dispose();

			((IDisposable)xAxes).Dispose();
			((IDisposable)panes).Dispose();
			AdornmentPainter.DisposeObject(primaryToolBar);
			AdornmentPainter.DisposeObject(secondaryToolBar);
			AdornmentPainter.DisposeObject(legendBox);
			AdornmentPainter.DisposeObject(dataGrid);
			AdornmentPainter.DisposeObject(highlightSettings);
			AdornmentPainter.DisposeObject(printer);
		}

		#endregion Helper
	}
}
