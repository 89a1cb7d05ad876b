using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using DravoTec.NetIEClient;
using System.Windows.Forms;

using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Galleries;

namespace DravoTec.NetIEClient
{
	/// <summary>
	/// Global series attributes.
	/// </summary>
	public sealed class GlobalAttributes : SeriesAttributes, IDisposable, DravoTec.NetIEClient.Internal.IPersistable
	{
		AttributesBase attributes;
		SeriesAttributes seriesView;
		Chart chart;
		IGalleryType[] galleryTypes = null;
		int galleryApplyDepth = 0;
		bool warnOfGalleryChange;
		PointLabelOrganizer pointLabelOrganizer;

		internal GlobalAttributes(Chart owner) : base(owner, -1)
		{
			InitializeAttributes(owner);
			BindChart(owner);
		}
		/// <summary>
		/// A global attributes object uses series -1; seriesView is the reusable series view handed out by
		/// SelectSeries.
		/// </summary>
		internal void InitializeAttributes(IAmbient ambient)
		{
			attributes = new AttributesBase();
			attributes.source = this;

			seriesView = new SeriesAttributes(ambient, -1);
			attributes.markerFont = new Font("Wingdings", 8);
			attributes.pointLabels.borderWidth = 1;
			attributes.link = new Link(this, (ILinkHost)Ambient, Ambient.HasEvent);
			attributes.gallery = Gallery.None;

			warnOfGalleryChange = true;
		}
		internal void BindChart(Chart owner)
		{
			chart = owner;
			attributes.axisX = chart.AxisX;
			attributes.axisY = chart.AxisY;
			// pointLabelOrganizer is still null at construction, so the organizer gets its ambient when the property
			// creates it or when deserialization runs.
			AmbientUtils.SetAmbient(pointLabelOrganizer, owner);
		}

		internal AttributesBase Attributes
		{
			get
			{
				return attributes;
			}
		}

        /// <summary>
        /// The point label font is released with false and the marker font with true; the flag is
        /// passed through to AdornmentPainter.DisposeFont.
        /// </summary>
        void IDisposable.Dispose()
        {
            base.Dispose();
            if (seriesView != null)
                ((IDisposable)seriesView).Dispose();
			AdornmentPainter.DisposeFont(ref attributes.pointLabels.font, false);
			AdornmentPainter.DisposeFont(ref attributes.markerFont, true);
			galleryTypes = null;
        }

		void IPersistable.Serialize( bool storeData , IPersistBase persist )
		{
			FileContents fileContents = (FileContents)persist.FileContents;
			if ( (fileContents & FileContents.ColorsAndStyles) != 0 )
			{
				if ( (persist.Flags & PersFlags.XML) != 0 )
				{
					// In XML, each flag bit is stored as a separate named boolean, and the merged
					// bits are written back into attributes.flags only after Border and Line have been
					// processed.
					uint attrFlags = (uint)attributes.flags;
					attrFlags = AdornmentPainter.SerializeFlag(persist, "Horizontal", attrFlags, (uint)AttributesFlags.Horizontal, false, true);
					attrFlags = AdornmentPainter.SerializeFlag(persist, "MultipleColors", attrFlags, (uint)AttributesFlags.EachBar, false, true);
					if ( persist.OpenElement( "Border" ) )
					{
						persist.Serialize("Width", ref attributes.border.width, (short) 1);
						persist.Serialize("Color", ref attributes.border.color);
						attributes.border.dashStyle = (DashStyle) persist.Serialize("Style", attributes.border.dashStyle, DashStyle.Solid);
						attributes.borderEffect = (BorderEffect) persist.Serialize("Effect", attributes.borderEffect, BorderEffect.Dark);
						attrFlags = AdornmentPainter.SerializeFlag(persist, "Visible", attrFlags, (uint)AttributesFlags.NoBorders, true, false);
						attrFlags = AdornmentPainter.SerializeFlag(persist, "UseForLines", attrFlags, (uint)AttributesFlags.UseBorderForLines, false, true);
						attrFlags = AdornmentPainter.SerializeFlag(persist, "BetweenSegments", attrFlags, (uint)AttributesFlags.InternalBorder, false, true);
						persist.CloseElement();
					}
					if ( persist.OpenElement( "Line" ) )
					{
						persist.Serialize("Width", ref attributes.line.width, (short) 2);
						attributes.line.dashStyle = (DashStyle) persist.Serialize("Style", attributes.line.dashStyle, DashStyle.Solid);
						attributes.line.startCap = (LineCap) persist.Serialize("StartCap", attributes.line.startCap, LineCap.Flat);
						attributes.line.endCap = (LineCap) persist.Serialize("EndCap", attributes.line.endCap, LineCap.Flat);
						persist.CloseElement();
					}
					attributes.flags = (AttributesFlags)(int)attrFlags;
				}
				else
				{
					// The binary format stores the whole flag word, with the multi mask written
					// only when series or per-point attributes are included.
					attributes.flags = (AttributesFlags) persist.Serialize(null, attributes.flags, AttributesFlags.None);
					if ( (fileContents & (FileContents.SeriesAttributes | FileContents.PerPointAttributes)) != 0 )
					{
						attributes.multiMask = (MultiFlag) persist.Serialize(null, attributes.multiMask, (MultiFlag)0);
					}
					attributes.border.Serialize(storeData, persist);
					attributes.borderEffect = (BorderEffect) persist.Serialize(null, attributes.borderEffect, BorderEffect.Dark);
					attributes.line.Serialize(persist, (short) 2);
				}
				persist.Serialize("Color", ref attributes.color);
				attributes.fillMode = (FillMode) persist.Serialize("FillMode", attributes.fillMode, FillMode.Solid);
			}
			if ( persist.OpenElement( "PointLabels" ) )
			{
				attributes.pointLabels.Serialize(storeData, persist);
				persist.CloseElement();
			}
			if ( (fileContents & FileContents.General) != 0 )
			{
				galleryTypes = (IGalleryType[]) persist.Serialize("GalleryArray", galleryTypes, null, ObjFlags.XML|ObjFlags.Copy);
				// XML stores no length: its array ends at the last stored gallery, and the cache needs a slot for each.
				if ( galleryTypes != null && galleryTypes.Length < (int)Gallery.Gantt )
					Array.Resize( ref galleryTypes, (int)Gallery.Gantt );
				persist.Serialize("Volume", ref attributes.volume, (short)75);
				persist.Serialize("MarkerSize", ref attributes.markerSize, (short)3);
				attributes.markerShape = (MarkerShape) persist.Serialize("MarkerShape", attributes.markerShape, MarkerShape.Marble);
				attributes.barShape = (BarShape) persist.Serialize("BarShape", attributes.barShape, BarShape.Rectangle);
				persist.Serialize("Picture", ref attributes.image);
				attributes.link = Link.DeserializeLink(persist, attributes.link);
				attributes.stacked = (Stacked) persist.Serialize("Stacked", attributes.stacked, Stacked.No);
				persist.Serialize("MarkerStep", ref attributes.markerStep, (short)1);
				Gallery gallery = (Gallery) persist.Serialize("Gallery", attributes.gallery, Gallery.Lines);
				pointLabelOrganizer = (PointLabelOrganizer) persist.Serialize("PointLabelOrganizer", pointLabelOrganizer, "PointLabelOrganizer", ObjFlags.Empty);

				IGalleryType galleryType = null;
				// Only galleries above Gantt carry a stored index and attribute object; these are
				// written only in the binary format, and for XML the current gallery type is
				// reused.
				if ( gallery > Gallery.Gantt )
				{
					if ( (persist.Flags & PersFlags.XML) == 0 )
					{
						persist.Serialize("GalleryIndex", ref attributes.galleryIndex, 0);
						attributes.galleryType = (IGalleryType) persist.Serialize("GalleryAttributes", attributes.galleryType, null, ObjFlags.Dynamic);
					}
					galleryType = attributes.galleryType;
				}
				// On load, galleryApplyDepth is raised so that ApplyGalleryType's attribute writes skip the
				// designer prompt and the reset; then every cached gallery type is bound to the
				// ambient.
				if ( !storeData )
				{
					galleryApplyDepth++;
					ApplyGalleryType(gallery, (int) gallery, galleryType, galleryType as IGalleryTypeEx, true);
					AmbientUtils.SetAmbient(attributes.galleryType, Ambient);
					galleryApplyDepth--;
					// This loop runs only when GalleryArray has been restored or filled
					// beforehand.
					if ( galleryTypes != null )
					foreach ( IGalleryType storedType in galleryTypes )
					{
						if ( storedType != attributes.galleryType )
							AmbientUtils.SetAmbient(storedType, Ambient);
					}
				}
			}
		}

		internal MultiFlag MultiMask
		{
			get { return attributes.multiMask; }
			set { attributes.multiMask = value; }
		}
		internal protected override object GetAttribute(AttributeCode attributeCode, bool fallback)
		{
			return fallback ? ResolveAttributeValue(attributeCode, -1, -1, this) : attributes.GetAttribute( attributeCode );
		}
		internal protected override bool SetAttribute(AttributeCode attributeCode, object attributeValue)
		{
			// Designer prompts and attribute resets apply only outside gallery application (galleryApplyDepth is
			// zero) and outside designer-output loading; internal calls write the value straight
			// through.
			if ( galleryApplyDepth == 0 && !chart.IsInitializingFromDesignerOutput )
			{
				// The prompt appears only when the warning is enabled and some series already
				// overrides this attribute; declining leaves every value unchanged and returns
				// false.
				if ( Ambient.DesignMode && warnOfGalleryChange && HasMultiFlag(AttributesBase.AttributeCodeToMultiFlag(attributeCode)) )
				{
					string text = Ambient.GetStringFromTable("ChangeGlobalProp");
					string message = string.Format(Ambient.Culture, text, attributeCode);
					string caption = Ambient.GetStringFromTable("Warning");
					if (MessageBox.Show(message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, chart.GetMessageBoxOptions()) != DialogResult.Yes)
					{
						return false;
					}
				}
				// When the chart reports that it reset the attribute, per-series overrides are
				// gone, so the multi mask is cleared and later changes stop warning.
				if ( chart.ResetAttribute( attributeCode ) )
				{
					MultiMask = 0;
				}
			}
			attributes.SetAttribute(attributeCode, attributeValue);
			return true;
		}

		/// <summary>
		/// When activating, the extension is deactivated before the state changes and activated
		/// again afterwards, so it never sees a half-applied state.
		/// </summary>
		internal void ApplyGalleryType(Gallery gallery, int galleryIndex,IGalleryType aGT, IGalleryTypeEx aGTEx, bool fNoActivate)
		{
			if ( !fNoActivate && GalleryTypeEx != null )
				GalleryTypeEx.Activate( galleryIndex, false, -1, chart );

			SetGalleryState(gallery, galleryIndex, aGT, aGTEx);
			SetAttributes();

			if ( !fNoActivate && GalleryTypeEx != null )
				GalleryTypeEx.Activate( galleryIndex, true, -1, chart );
		}
		/// <summary>
		/// The cache holds one slot per gallery up to Gantt, and gallery values start at 1, so Bar
		/// (1) goes into slot 0; values above Gantt would fall outside the array.
		/// </summary>
		internal void StoreGalleryType( Gallery gallery, IGalleryType aGT, bool fActivate )
		{
			if ( galleryTypes == null )
			{
				galleryTypes = new IGalleryType[(int)Gallery.Gantt];
			}
			AmbientUtils.SetAmbient(aGT, Ambient);
			// Storing a type replaces any earlier instance for that gallery; it becomes the
			// current gallery only when fActivate is true.
			galleryTypes[(int)gallery-1] = aGT;
			if ( fActivate )
			{
				SetGalleryState(gallery, (int) gallery, aGT, aGT as IGalleryTypeEx );
				SetAttributes();
			}
		}
		/// <summary>
		/// This mirrors the resolved gallery state into the attribute block that serialization and
		/// attribute lookups read.
		/// </summary>
		private void SetAttributes()
		{
			attributes.galleryType = GalleryType;
			attributes.galleryTypeEx =  GalleryTypeEx;
			attributes.galleryIndex = (int) Gallery;
			attributes.typeProp = TypeProp;
		}

		/// <summary>
		/// Lookup order is the current gallery type, then the cached instance, then a new default
		/// instance that is cached but not activated.
		/// </summary>
		internal void ResolveGalleryType( Gallery gallery, out IGalleryType aGT, out IGalleryTypeEx aGTEx )
		{
			aGTEx = null;
			if ( gallery == attributes.gallery && GalleryType != null )
			{
				aGT = GalleryType;
				aGTEx = GalleryTypeEx;
				return;
			}
			if ( galleryTypes != null )
			{
				aGT = GetGalleryType(gallery);
				if ( aGT != null )
				{
					aGTEx = aGT as IGalleryTypeEx;
					return;
				}
			}
			IGalleryType aGalleryType;
			switch ( gallery )
			{
				case Gallery.Bar:
				{
					aGalleryType = new Bar();
					break;
				}
				case Gallery.Lines:
				case Gallery.Step:
				{
					aGalleryType = new Galleries.Line();
					break;
				}
				case Gallery.Pie:
				case Gallery.Doughnut:
				{
					aGalleryType = new Pie();
					break;
				}
				case Gallery.Scatter:
				{
					aGalleryType = new Scatter();
					break;
				}
				case Gallery.Pareto:
				{
					aGalleryType = new Pareto();
					break;
				}
				case Gallery.Area:
				{
					aGalleryType = new Area();
					break;
				}
				case Gallery.Curve:
				case Gallery.CurveArea:
				{
					aGalleryType = new Curve();
					break;
				}
				case Gallery.Bubble:
				{
					aGalleryType = new Bubble();
					break;
				}
				case Gallery.Pyramid:
				{
					aGalleryType = new Pyramid();
					break;
				}
				case Gallery.HighLowClose:
				case Gallery.OpenHighLowClose:
				case Gallery.Candlestick:
				{
					aGalleryType = new HighLow();
					break;
				}
				case Gallery.Surface:
				case Gallery.Contour:
				{
					aGalleryType = new Surface();
					break;
				}
				case Gallery.Radar:
				{
					aGalleryType = new Radar();
					break;
				}
				// Galleries with no dedicated type fall back to a Bar instance.
				default:
				{
					aGalleryType = new Bar();
					break;
				}
			}
			aGT = aGalleryType;
			StoreGalleryType(gallery, aGT, false);
			aGTEx = aGT as IGalleryTypeEx; 
		}

		internal bool ApplyGallery(SeriesAttributes c, Gallery gallery, bool fActivate)
		{
			IGalleryType aGTNew = null;
			IGalleryTypeEx aGTEx = null;
			int galleryIndex;

			// While loading designer output, a gallery change never activates per series and
			// always goes through the global path.
			if ( chart.IsInitializingFromDesignerOutput )
			{
				fActivate = false;
			}
			if ( gallery > Gallery.Gantt )
			{
				aGTNew = chart.Extensions.FindGalleryType((int)gallery, out galleryIndex);
			}
			else
			{
				galleryIndex = (int) gallery;
			}
			int count = 1;
			if ( aGTNew != null )
				aGTEx = aGTNew as IGalleryTypeEx;
			else
				ResolveGalleryType(gallery, out aGTNew, out aGTEx);

			// n is the number of series the new gallery consumes per group; count is the number of
			// series available.
			int n = aGTNew.GetNumSeries((int)gallery);
			GalleryProp gp = aGTNew.GetProperties((int)gallery);
			int series = c.Series;

			if ( fActivate )
			{
				if ( aGTEx != null && !aGTEx.CanActivate((int)c.Gallery, series) )
					return false;
				if ( series != -1 )
					count = ((IDualData)chart).Data.Series;
				else
					count = ((IDualData)chart).RawData.Series;
				// A gallery needing more series than exist is rejected, and for a global change
				// the series count must be an exact multiple of n; for example, 6 series with n =
				// 4 is refused.
				if ( n > count )
					return false;
				if ( series == -1 && count % n != 0 )
					return false;
				// Galleries marked NoMulti, galleries that use exactly all series without an
				// extension, and galleries whose Exclusive property differs from the current one
				// all force a global change.
				if ( (gp & GalleryProp.NoMulti) != 0
					|| (n == count && GalleryTypeEx == null)
					|| (gp & GalleryProp.Exclusive) != (TypeProp & GalleryProp.Exclusive) )
				{
					series = -1;
				}
			}

			Gallery oldGallery = c.Gallery;
			IGalleryType aGT = c.GalleryType;
			GalleryProp oldGp = aGT.GetProperties((int)oldGallery);
			RepaintFlags extraRepaint = (RepaintFlags)(2031664);

			if ( series == -1 )
			{
				fActivate = false;
				if ( (oldGp & (GalleryProp.Exclusive|GalleryProp.ARGB)) != (gp & (GalleryProp.Exclusive|GalleryProp.ARGB)) )
				{
					extraRepaint |= (RepaintFlags)(4111);
				}
				ApplyGalleryType(gallery, galleryIndex, aGTNew, aGTEx, false);
			}
			if ( fActivate )
			{
				int oldCount = aGT.GetNumSeries((int)oldGallery);
				int first = series;
				// This walks back to the first series of the run that shares the old gallery,
				// looking at most oldCount - 1 series back.
				for ( int a = 1; a < oldCount && a <= series && chart.GetSeriesAttributes(series - a).Gallery == oldGallery; ++a )
				{
					--first;
				}
				if ( first + n > count )
				{
					return false;
				}
				// When the old group is at least as large, n is rounded down to a multiple of the
				// new group size; for example, oldCount 5 with n 2 gives 4. The leftover series
				// are reset to Lines with index 1.
				if ( n <= oldCount )
				{
					n = oldCount - oldCount % n;
				}
				else
				{
					// A larger new group may only take over series that all still use the old
					// gallery.
					for ( int a = 0, b = first; a < n; ++a, ++b )
					{
						if ( chart.GetSeriesAttributes(b).Gallery != oldGallery )
							return false;
					}
				}
				int i = 0;
				for ( ; i < n; ++i, ++first )
				{
					chart.GetSeriesAttributes(first).SetGalleryState(gallery, galleryIndex, aGTNew, aGTEx);
				}
				for ( ; i < oldCount; ++i, ++first )
				{
					chart.GetSeriesAttributes(first).SetGalleryState( Gallery.Lines, 1, null, null );
				}
			}
			else if ( series != -1 )
			{
				c.SetGalleryState(gallery, galleryIndex, aGTNew, aGTEx);
			}

			// Moving from an XY gallery to a non-XY one while X data exists also reapplies the
			// gallery globally, with the prompt suppressed.
			if ( fActivate && chart.Data.X.HasData && (gp & GalleryProp.XY) == 0 && (TypeProp & GalleryProp.XY) != 0 )
			{
				galleryApplyDepth++;
				ApplyGalleryType(gallery, galleryIndex, aGTNew, aGTEx, false);
				galleryApplyDepth--;
			}

			// Horizontal layout is recomputed because the new gallery's AlwaysHorz property or the
			// per-series gallery mask may have changed it.
			bool fHorz = Ambient.ScaleInfo.m_bHorizontal;
			Ambient.ScaleInfo.m_bHorizontal = ComputeHorizontal();
			if (fHorz != Ambient.ScaleInfo.m_bHorizontal)
			{
				extraRepaint |= RepaintFlags.AxesCommands;
			}
			if ( !fActivate )
			{
				extraRepaint |= RepaintFlags.Gallery;
			}
			// With stacking on, any change in Stackable between the old and new gallery needs an
			// extra repaint.
			if ( series == -1 && attributes.stacked != Stacked.No
				&& (oldGp & GalleryProp.Stacked) != (GalleryType.GetProperties((int)gallery) & GalleryProp.Stacked) )
			{
				extraRepaint |= RepaintFlags.Scale;
			}
			Ambient.Repaint(extraRepaint);
			Ambient.ReloadLegendBox();
			return true;
		}

		/// <summary>
		/// This requires galleryTypes to be non-null and gallery to be between 1 and Gantt.
		/// </summary>
		internal IGalleryType GetGalleryType( Gallery gallery )
		{
			return galleryTypes[(int)gallery-1];
		}
		/// <summary>
		/// An explicit Horizontal flag always wins. Otherwise the chart is horizontal only when the
		/// gallery is AlwaysHorz and no series overrides the gallery.
		/// </summary>
		internal bool ComputeHorizontal()
		{
			if ( attributes.IsFlag( AttributesFlags.Horizontal ) )
				return true;
			if ( (attributes.typeProp & GalleryProp.AlwaysHorz) == 0 )
				return false;
			return !HasMultiFlag(MultiFlag.Gallery);
		}

		internal bool HasMultiFlag(MultiFlag aFlag)
		{
			return (MultiMask & aFlag) != 0;
		}

		/// <summary>
		/// The same shared instance is returned for every call; it is retargeted to aSeries, so a
		/// previously returned reference changes too.
		/// </summary>
		internal SeriesAttributes SelectSeries(int aSeries)
		{
			seriesView.Series = aSeries;
			return seriesView;
		}

		internal void ActivateGalleryType(bool fSet)
		{
			if ( GalleryTypeEx != null )
				GalleryTypeEx.Activate(GalleryIndex, fSet, -1, chart);
		}
		internal bool WarnOfGalleryChange
		{
			get
			{
				return warnOfGalleryChange;
			}
			set
			{
				warnOfGalleryChange = value;
			}
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString()
		{
			return "Global Attributes";
		}
		
		/// <summary>
		/// Gets or sets whether the chart is drawn horizontally.
		/// </summary>
		/// <remarks>Not available from within the designer</remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden)]
		public bool Horizontal
		{
			get
			{
				return attributes.IsFlag(AttributesFlags.Horizontal);
			}
			set
			{
				// This recomputes scale orientation only on a real change, since ComputeHorizontal
				// also depends on the gallery.
				if (Horizontal != value)
				{
					attributes.SetFlag(AttributesFlags.Horizontal, value);
					Ambient.ScaleInfo.m_bHorizontal = ComputeHorizontal();
					base.Repaint(RepaintFlags.RepaintAll);
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating how multiple series are stacked.
		/// </summary>
		[SfxDescription("GlobalAttributes.Stacked"), DefaultValue(Stacked.No)]
		[NotifyParentProperty(true)]
		public Stacked Stacked
		{
			get { return attributes.stacked; }
			set 
			{ 
				if (attributes.stacked != value)
				{
					SetAttribute(AttributeCode.Stacked, value);
					Repaint((RepaintFlags)(2097184));
				}
			}
		}

		/// <summary>
		/// Gets or sets the attributes kind of graph.
		/// </summary>
		/// <remarks>Included are Pie, Doughnut, Line, Radar, Surface, Contour, Bar, Cube, Pyramid, Candlestick, 
		/// HighLowClose, OpenHighLowClose, Area, CurveArea, Step, Pareto, Scatter, Bubble, Curve, Gantt and Lines.</remarks>
		[SfxDescription("GlobalAttributes.Gallery")]
		[NotifyParentProperty(true)]
		[RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		public Gallery Gallery
		{
			get { return attributes.gallery; }
			set 
			{ 
				// SetAttribute stores the new gallery, but ApplyGallery compares against the old
				// one, so the previous value is put back before ApplyGallery runs.
				Gallery aGallery = attributes.gallery;
				if ( SetAttribute(AttributeCode.Gallery, value) )
				{
					// ApplyGallery runs with fActivate false, so the change always applies to all
					// series at once.
					attributes.gallery = aGallery;
					ApplyGallery(this, value, false);
					if ( Ambient.DesignMode )
					{
						chart.RandomData.Update();
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the first series allows multiple colors.
		/// </summary>
		[NotifyParentProperty(true)]
		[SfxDescription("GlobalAttributes.MultipleColors")]
		[DefaultValue(false)]
		public bool MultipleColors
		{
			get { return attributes.IsFlag(AttributesFlags.EachBar); }
			set 
			{
				attributes.SetFlag(AttributesFlags.EachBar, value);
				Ambient.ReloadLegendBox();
				Repaint((RepaintFlags)4912);;
			}
		}

		/// <summary>
		/// Gets the PointLabelOrganizer used to organize the Placement of Point Labels for individual series.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public PointLabelOrganizer PointLabelOrganizer
		{
			// The organizer is created on first access and bound to the chart.
			get
			{
				if (null == pointLabelOrganizer)
				{
					pointLabelOrganizer = new PointLabelOrganizer();
					AmbientUtils.SetAmbient(pointLabelOrganizer, chart);
				}
				return pointLabelOrganizer;
			}
		}

		#region Design-time overrides
		/// <devdoc>
		///      Note that we don't allow Text to be set at design-time, so we don't 
		///      serialize it.
		/// </devdoc>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		new public string Text
		{
			get { return base.Text; }
			set { base.Text = value; }
		}

		/// <devdoc>
		///      Note that we don't allow Color to be set at design-time, so we don't 
		///      serialize it.
		/// </devdoc>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		new public Color Color
		{
			get { return base.Color; }
			set { base.Color = value; }
		}

		/// <devdoc>
		///      Note that we don't allow AlternateColor to be set at design-time, so we don't 
		///      serialize it.
		/// </devdoc>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		new public Color AlternateColor
		{
			get { return base.AlternateColor; }
			set { base.AlternateColor = value; }
		}

		/// <devdoc>
		///      Note that we don't allow Pattern to be set at design-time, so we don't 
		///      serialize it.
		/// </devdoc>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		new public HatchStyle Pattern
		{
			get { return base.Pattern; }
			set { base.Pattern = value; }
		}

		/// <devdoc>
		///      Note that we don't allow AxisX to be set at design-time, so we don't 
		///      serialize it.
		/// </devdoc>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		new public AxisX AxisX
		{
			get { return base.AxisX; }
			set { base.AxisX = value; }
		}

		/// <devdoc>
		///      Note that we don't allow AxisY to be set at design-time, so we don't 
		///      serialize it.
		/// </devdoc>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		new public AxisY AxisY
		{
			get { return base.AxisY; }
			set { base.AxisY = value; }
		}

		/// <devdoc>
		///      Note that we don't allow Pane to be set at design-time, so we don't 
		///      serialize it.
		/// </devdoc>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		new public Pane Pane
		{
			get { return base.Pane; }
			set { base.Pane = value; }
		}

		/// <devdoc>
		///      Note that we don't allow Visible to be set at design-time, so we don't 
		///      serialize it.
		/// </devdoc>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		new public bool Visible
		{
			get { return base.Visible; }
			set { base.Visible = value; }
		}

		/// <summary>
		/// Galleries above Gantt are extensions and are not written by the designer; Lines is the
		/// default.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		override public bool ShouldSerializeGallery()
		{
			Gallery g = attributes.gallery;
			return g != Gallery.Lines && g <= Gallery.Gantt;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		override public bool ShouldSerializeMarkerStep()
		{
			return attributes.markerStep != 1;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		override public bool ShouldSerializeBarShape()
		{
			return attributes.barShape != BarShape.Rectangle;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		override public bool ShouldSerializeMarkerShape()
		{
			return attributes.markerShape != MarkerShape.Marble;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		override public bool ShouldSerializeMarkerSize()
		{
			return attributes.markerSize != 3;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		override public bool ShouldSerializePattern()
		{
			// A pattern value of -1 means no pattern is set.
			return attributes.pattern != (HatchStyle)(-1);
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		override public bool ShouldSerializeFillMode()
		{
			return attributes.fillMode != FillMode.Solid;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		override public bool ShouldSerializeVolume()
		{
			return attributes.volume != 75;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		override public bool ShouldSerializeAlternateColor()
		{
			return !attributes.alternateColor.IsEmpty;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		override public bool ShouldSerializeColor()
		{
			return !attributes.color.IsEmpty;
		}
		#endregion
	}
}
