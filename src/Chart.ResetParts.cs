/*
 * Resets chosen parts of the chart, turns a dragged rectangle into axis zoom ranges, widens
 * repaint requests into their dependent steps, and exposes style, smoothing and gallery
 * properties. ApplyChartFlags reads the Option13 bit of the internal flags to choose between
 * freeing each selected part and putting defaults back in its place. Repaint requests collect in
 * the scale info's pending updates until they are processed. The palette names are built once,
 * stored in a static array, and shared by every Chart instance.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Adornments;
using System.Reflection;
using System.Resources;
using System.Security.Permissions;

namespace DravoTec.NetIEClient
{
	public partial class Chart : Control, IContainerX, System.Runtime.Serialization.IDeserializationCallback, IFrameClient, IAdornmentHost, IDualData, IDataAmbient, IPaintDCHost, IPersistable, IHitTestHandler
	{
		private void ApplyChartFlags(LayoutFlags flags)
		{
			// When the Option13 bit is set, parts are freed and left empty; otherwise some groups,
			// such as adornments and commands, get new default objects.
			bool disposing = (this.internalFlags & ImageFlags.Option13) != 0;
			if (this.frame != null)
			{
				// Raises the frame's IgnoreLayout counter while parts change; the matching
				// decrement at the end keeps the counter balanced across nested calls.
				this.frame.IgnoreLayout += 1;
			}
			if ((flags & LayoutFlags.Data) != 0)
			{
				// The same new DataValues becomes both the stored data and the active data, so the
				// two never point at different objects after a reset.
				this.dataValues = this.ActiveData = new DataValues(this);
			}
			if ((flags & LayoutFlags.SeriesAttributes) != 0)
			{
				if (this.seriesAttributes != null)
				{
					((IDisposable)this.seriesAttributes).Dispose();
					this.seriesAttributes.Clear();
					this.seriesAttributes = null;
				}
				// Point attributes depend on series attributes, so clearing series always clears
				// points too; the widened flags stay local because flags is passed by value.
				flags |= LayoutFlags.PointAttributes;
				if (this.globalAttributes != null)
				{
					// HasMultiFlag reads MultiMask, so it is reset here to match the cleared
					// series attributes.
					this.globalAttributes.MultiMask = 0;
				}
			}
			if ((flags & LayoutFlags.PointAttributes) != 0 && this.pointAttributes != null)
			{
				((IDisposable)this.pointAttributes).Dispose();
				this.pointAttributes.Clear();
				this.pointAttributes = null;
			}
			if ((flags & LayoutFlags.ConditionalAttributes) != 0 && this.conditionalAttributes != null)
			{
				((IDisposable)this.conditionalAttributes).Dispose();
				this.conditionalAttributes.Clear();
				this.conditionalAttributes = null;
			}
			if ((flags & LayoutFlags.Panes) != 0)
			{
				this.panes.Clear();
				this.xAxes.Clear();
			}
			if ((flags & (LayoutFlags.AxisSections | LayoutFlags.GridLines)) != 0)
			{
				// One pass over the axes handles both sections and grid lines, whichever of the
				// two flags are set.
				Axis[] axes = this.GetAxes(true);
				for (int i = 0; i < axes.Length; i++)
				{
					Axis axis = axes[i];
					if ((flags & LayoutFlags.AxisSections) != 0)
					{
						axis.DisposeSections();
					}
					if ((flags & LayoutFlags.GridLines) != 0)
					{
						axis.DisposeGridLines();
					}
				}
			}
			if ((flags & LayoutFlags.Titles) != 0 && this.titles != null)
			{
				((IDisposable)this.titles).Dispose();
				this.titles.Clear();
				this.titles = null;
			}
			if ((flags & LayoutFlags.Texts) != 0)
			{
				// If SeriesAttributes was also requested, the field is already null here and only
				// the axis labels get cleared.
				if (this.seriesAttributes != null)
				{
					this.seriesAttributes.ClearText();
				}
				Axis[] axes = this.GetAxes(true);
				for (int i = 0; i < axes.Length; i++)
				{
					axes[i].ClearLabels();
				}
			}
			if ((flags & LayoutFlags.Bars) != 0)
			{
				this.primaryToolBar = null;
				this.secondaryToolBar = null;
				this.dataGrid = null;
				this.legendBox = null;
				// Personalization is disposed only when disposing; in a plain reset only the
				// references to the bars are dropped.
				if (this.personalization != null && disposing)
				{
					this.personalization.Dispose();
				}
				this.commandHandler = null;
				this.UpdateControls(disposing);
			}
			if ((flags & LayoutFlags.Adornments) != 0)
			{
				if (disposing)
				{
					AdornmentPainter.DisposeObject(this.Background);
					this.Background = null;
					AdornmentPainter.DisposeObject(this.Border);
					this.Border = null;
					AdornmentPainter.DisposeObject(this.adornment);
					this.adornment = null;
				}
				else
				{
					// Outside disposal, the adornments are replaced with the default image frame
					// border and horizontal gradient background.
					this.ApplyDefaultBorder();
					this.ApplyDefaultBackground();
				}
			}
			if ((flags & LayoutFlags.Commands) != 0)
			{
				if (this.commands != null)
				{
					this.commands.Dispose();
					this.commands = null;
				}
				if (!disposing)
				{
					// The new command set is handed to any toolbar that is still attached; if Bars
					// was reset in the same call, both toolbars are already null and are skipped.
					this.EnsureCommands(false, false, false);
					if (this.primaryToolBar != null)
					{
						((IToolBar)this.primaryToolBar).Commands = this.commands;
					}
					if (this.secondaryToolBar != null)
					{
						((IToolBar)this.secondaryToolBar).Commands = this.commands;
					}
				}
			}
			if (this.extensions != null && (flags & LayoutFlags.Extensions) != 0)
			{
				if (disposing)
				{
					// Takes a snapshot of the extensions before clearing, so each one can be
					// disposed after it has left the collection.
					object[] items = new object[this.extensions.Count];
					this.extensions.CopyTo(items, 0);
					this.extensions.ClearEntries(false);
					for (int i = 0; i < items.Length; i++)
					{
						IDisposable disposable = items[i] as IDisposable;
						if (disposable != null)
						{
							disposable.Dispose();
						}
					}
				}
				else
				{
					this.extensions.ClearEntries(true);
				}
				this.extensions = null;
			}
			if ((flags & LayoutFlags.DataSourceSettings) != 0)
			{
				// Data source settings are disposed only during disposal, but the reference is
				// dropped in both cases.
				if (disposing)
				{
					AdornmentPainter.DisposeObject(this.dataSourceSettings);
				}
				this.dataSourceSettings = null;
			}
			if (this.frame != null)
			{
				this.frame.IgnoreLayout -= 1;
			}
		}

		internal void ApplyZoom(int x1, int y1, int x2, int y2)
		{
			UserZoomingEventArgs args = new UserZoomingEventArgs(x1, y1, x2, y2);
			// A handler can set Handled to cancel the zoom before any axis changes.
			OnUserZooming(args);
			if (args.Handled)
			{
				return;
			}
			bool horizontal = this.scaleInfo.m_bHorizontal;
			// In a horizontal chart the roles of x and y swap, so each corner's coordinates are
			// exchanged first.
			if (horizontal)
			{
				AdornmentPainter.Swap(ref x1, ref y1);
				AdornmentPainter.Swap(ref x2, ref y2);
			}
			// Puts the corners in order: not horizontal gives x1 <= x2 and y1 <= y2, while
			// horizontal gives x1 >= x2 and y1 >= y2. For example, x1=300, x2=100 becomes x1=100,
			// x2=300.
			if (horizontal ? x1 < x2 : x1 > x2)
			{
				AdornmentPainter.Swap(ref x1, ref x2);
			}
			if (horizontal ? y1 < y2 : y1 > y2)
			{
				AdornmentPainter.Swap(ref y1, ref y2);
			}
			// BeginUpdate and EndUpdate group every axis zoom into one update, and OnUserZoom
			// fires only after all of them are applied.
			BeginUpdate();
			Axis[] axes = this.GetAxes(true);
			for (int i = 0; i < axes.Length; i++)
			{
				Axis axis = axes[i];
				if (axis == null)
				{
					continue;
				}
				double min;
				double max;
				if (axis.YAxis)
				{
					// Y reads its minimum at y2 and its maximum at y1. With y1=50 and y2=200, min
					// comes from pixel 200 and max from pixel 50.
					min = axis.PixelToValue(y2);
					max = axis.PixelToValue(y1);
				}
				else
				{
					min = axis.PixelToValue(x1);
					max = axis.PixelToValue(x2);
					// Rounding is applied only when X is not driven by X data and the labels are
					// not date/time; min is rounded up and max rounded down.
					if (!this.scaleInfo.m_bUseXData && !axis.LabelsFormat.IsDateTime)
					{
						min = GeometryMath.RoundUp(min);
						max = GeometryMath.RoundDown(max);
					}
				}
				axis.Zoom(min, max);
			}
			EndUpdate();
			OnUserZoom(EventArgs.Empty);
		}

		internal ImageFlags InternalFlag
		{
			get
			{
				return this.internalFlags;
			}
			set
			{
				this.internalFlags = value;
			}
		}

		internal bool IgnoreBackground
		{
			get
			{
				return (this.internalFlags & ImageFlags.Option11) != 0;
			}
			set
			{
				if (value)
				{
					this.internalFlags |= ImageFlags.Option11;
					return;
				}
				this.internalFlags &= ~ImageFlags.Option11;
			}
		}

		internal void SetBackground(IAdornment background)
		{
			// Setting the adornment's Host after attaching it to the frame links the adornment
			// back to this chart.
			this.frame.Background = background;
			if (background != null)
			{
				background.Host = this;
			}
			this.RequestRepaint(RepaintFlags.Bars | RepaintFlags.RepaintControl | RepaintFlags.Invalidate);
		}

		internal void SetBorder(IAdornment border)
		{
			this.frame.Border = border;
			if (border != null)
			{
				border.Host = this;
			}
			// A border change updates the double-buffer style rather than asking for a repaint.
			this.ApplyDoubleBufferStyle();
		}

		private void ApplyDefaultBackground()
		{
			this.SetBackground(new GradientBackground(GradientType.Horizontal));
		}

		private void ApplyDefaultBorder()
		{
			this.SetBorder(new ImageBorder(ImageBorderType.Frame));
		}

		private void MergeRepaintFlags(ref RepaintFlags flags)
		{
			// Repaint flags cascade: Scale or DataOrder imply Layout, Layout implies the margins and
			// Invalidate, and the margins, Data or DataSource imply Calculate. The order of these
			// checks matters because each step feeds the next.
			if ((flags & RepaintFlags.AttributesChanged) != 0)
			{
				// The event is raised before the flags are widened, so handlers see the change
				// before any recalculation.
				OnAttributesChanged(EventArgs.Empty);
			}
			if ((flags & (RepaintFlags.Scale | RepaintFlags.DataOrder)) != 0)
			{
				flags |= RepaintFlags.Layout;
			}
			if ((flags & RepaintFlags.Layout) != 0)
			{
				flags |= RepaintFlags.Margins | RepaintFlags.Invalidate;
			}
			if ((flags & (RepaintFlags.Margins | RepaintFlags.Data | RepaintFlags.DataSource)) != 0)
			{
				flags |= RepaintFlags.Calculate;
			}
			// Pending updates are combined with OR, so requests add up until they are processed.
			// The caller also receives the widened flags through ref.
			this.scaleInfo.m_pendingUpdates |= flags;
		}

		private void LoadPalettes()
		{
			// Once customNames is set, later calls return without taking the lock.
			if (this.customNames != null)
			{
				return;
			}
			// The lock on typeof(Chart) makes sure only one instance builds the shared static
			// paletteNames.
			lock (typeof(Chart))
			{
				if (paletteNames == null)
				{
					// Across the six calls below, the non-negative numbers are 0 through 9, each
					// used once, which matches the ten-entry array.
					paletteNames = new string[10];
					defaultPalette.GetSubPalettes("Default", paletteNames, new int[] { 0 });
					defaultPalette.GetSubPalettes("Schemes", paletteNames, new int[] { -1, 1, 6, 8 });
					defaultPalette.GetSubPalettes("Schemes2", paletteNames, new int[] { -1, 2, 5 });
					defaultPalette.GetSubPalettes("DravoTec6", paletteNames, new int[] { -1, -1, 4, 3 });
					defaultPalette.GetSubPalettes("Schemes3", paletteNames, new int[] { 7 });
					defaultPalette.GetSubPalettes("HighContrast", paletteNames, new int[] { 9 });
				}
				this.customNames = paletteNames;
			}
		}

		internal bool HasMultiFlag()
		{
			// Without series attributes the result is false, whatever MultiMask holds.
			if (this.seriesAttributes != null)
			{
				return this.globalAttributes.MultiMask != 0;
			}
			return false;
		}

		private void InitializeData()
		{
			// Skipped while the chart loads from designer output or is serializing, so random data
			// cannot overwrite values that are being restored.
			if (IsInitializingFromDesignerOutput || IsSerializing)
			{
				return;
			}
			((IDataEx)this.dataValues).RandomIfNeeded(RandomFlags.None);
			// Expects seriesAttributes to exist; it is synced with ActiveData after any random
			// data has been generated.
			this.seriesAttributes.SyncWithData(this.ActiveData);
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ChartStyles ExtraStyle
		{
			get
			{
				return this.styleFlags;
			}
			set
			{
				// The old style is kept so bits 2 and 1024 can be compared; double buffering is
				// updated only when one of them changes.
				ChartStyles extraStyle = this.styleFlags;
				RepaintFlags repaintFlags = RepaintFlags.Calculate | RepaintFlags.Invalidate;
				this.SetChartStyles(value);
				if (((int)this.styleFlags & 2) != ((int)extraStyle & 2) || ((int)this.styleFlags & 1024) != ((int)extraStyle & 1024))
				{
					this.UpdateDoubleBuffer();
				}
				if (repaintFlags != 0)
				{
					this.RequestRepaint(repaintFlags);
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Antialiasing
		{
			get
			{
				// Text smoothing alone does not count; the property is true only when some other
				// smoothing flag is set.
				return (this.smoothFlags & ~SmoothFlags.Text) != SmoothFlags.None;
			}
			set
			{
				if (!value)
				{
					// Turning antialiasing off keeps text smoothing unless the NoTextSmoothing
					// style is set.
					if (!this.HasChartStyle(ChartStyles.NoTextSmoothing))
					{
						this.smoothFlags = SmoothFlags.Text;
					}
					else
					{
						this.smoothFlags = SmoothFlags.None;
					}
					this.RequestRepaint((RepaintFlags)1114144);
					return;
				}
				this.smoothFlags = (SmoothFlags)11;
				this.RequestRepaint((RepaintFlags)1114144);
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Attributes")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[Editor("DravoTec.Designer.ExternalEditor,DravoTec.Designer, Version=7.0.3306.26549", typeof(UITypeEditor))]
		[DravoTec.NetIEClient.Internal.SfxDescriptionAttribute("Chart.GalleryAttributes")]
		public object GalleryAttributes
		{
			get
			{
				return this.globalAttributes.GalleryType;
			}
			set
			{
				IGalleryType galleryAttributesType = null;
				int galleryId;
				int style;
				// A Gallery value goes through the Gallery property; a value that is neither a
				// Gallery nor an IGalleryType is ignored.
				if (typeof(Gallery).IsInstanceOfType(value))
				{
					this.Gallery = (Gallery)value;
					return;
				}
				galleryAttributesType = (value as IGalleryType);
				if (galleryAttributesType != null)
				{
					galleryId = this.Extensions.InsertExtension(galleryAttributesType);
					// A nonzero id from InsertExtension is used with style 0; a zero id makes
					// FindKeyOf look up the key and style instead.
					if (galleryId != 0)
					{
						style = 0;
					}
					else
					{
						galleryId = this.extensions.FindKeyOf(galleryAttributesType, out style);
					}
					// Change warnings are turned off while the gallery type is applied and turned
					// back on afterwards.
					this.globalAttributes.WarnOfGalleryChange = false;
					this.globalAttributes.ApplyGalleryType((Gallery)galleryId, style, galleryAttributesType, value as IGalleryTypeEx, false);
					this.globalAttributes.WarnOfGalleryChange = true;
					this.UpdateCommandStates(RepaintFlags.OptionCommands | RepaintFlags.GalleryCommands | RepaintFlags.View3D | RepaintFlags.AxesCommands);
					this.RequestRepaint(RepaintFlags.RepaintAll);
					if (this.IsDesignMode)
					{
						// In design mode the random sample data is refreshed so the new gallery is
						// shown with suitable values.
						this.RandomData.Update();
					}
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[RefreshProperties(RefreshProperties.All)]
		public Gallery Gallery
		{
			get
			{
				return this.globalAttributes.Gallery;
			}
			set
			{
				this.globalAttributes.Gallery = value;
			}
		}
	}
}
