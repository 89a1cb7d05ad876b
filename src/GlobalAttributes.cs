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
		AttributesBase ss;
		SeriesAttributes st;
		Chart su;
		IGalleryType[] sv = null;
		int sw = 0;
		bool sx;
		PointLabelOrganizer g;

		internal GlobalAttributes(Chart aCha) : base(aCha, -1)
		{
			InitializeAttributes(aCha);
			BindChart(aCha);
		}
		/// <summary>
		/// A global attributes object uses series -1; st is the reusable series view handed out by
		/// SelectSeries.
		/// </summary>
		internal void InitializeAttributes(IAmbient ambient)
		{
			ss = new AttributesBase();
			ss.source = this;

			st = new SeriesAttributes(ambient, -1);
			ss.markerFont = new Font("Wingdings", 8);
			ss.pointLabels.borderWidth = 1;
			ss.link = new Link(this, (ILinkHost)Ambient, Ambient.HasEvent);
			ss.gallery = Gallery.None;

			sx = true;
		}
		internal void BindChart(Chart aCha)
		{
			su = aCha;
			ss.axisX = su.AxisX;
			ss.axisY = su.AxisY;
			// g is still null at construction, so the organizer gets its ambient when the property
			// creates it or when deserialization runs.
			AmbientUtils.SetAmbient(g, aCha);
		}

		internal AttributesBase Attributes
		{
			get
			{
				return ss;
			}
		}

        /// <summary>
        /// The point label font is released with false and the marker font with true; the flag is
        /// passed through to AdornmentPainter.DisposeFont.
        /// </summary>
        void IDisposable.Dispose()
        {
            base.Dispose();
            if (st != null)
                ((IDisposable)st).Dispose();
			AdornmentPainter.DisposeFont(ref ss.pointLabels.font, false);
			AdornmentPainter.DisposeFont(ref ss.markerFont, true);
			sv = null;
        }

		void IPersistable.Serialize( bool storeData , IPersistBase aPB )
		{
			FileContents fileContents = (FileContents)aPB.FileContents;
			if ( (fileContents & FileContents.ColorsAndStyles) != 0 )
			{
				if ( (((int)aPB.Flags) & (int) PersFlags.XML ) != 0 )
				{
					// In XML, each flag bit is stored as a separate named boolean, and the merged
					// bits are written back into ss.flags only after Border and Line have been
					// processed.
					uint attrFlags = (uint)(int)ss.flags;
					attrFlags = AdornmentPainter.SerializeFlag(aPB, "Horizontal", attrFlags, 0x200u, false, true);
					attrFlags = AdornmentPainter.SerializeFlag(aPB, "MultipleColors", attrFlags, 0x10000u, false, true);
					if ( aPB.OpenElement( "Border" ) )
					{
						aPB.Serialize("Width", ref ss.border.width, (short) 1);
						aPB.Serialize("Color", ref ss.border.color);
						ss.border.dashStyle = (DashStyle) aPB.Serialize("Style", ss.border.dashStyle, DashStyle.Solid);
						ss.borderEffect = (BorderEffect) aPB.Serialize("Effect", ss.borderEffect, BorderEffect.Dark);
						attrFlags = AdornmentPainter.SerializeFlag(aPB, "Visible", attrFlags, 0x4000000u, true, false);
						attrFlags = AdornmentPainter.SerializeFlag(aPB, "UseForLines", attrFlags, 0x1u, false, true);
						attrFlags = AdornmentPainter.SerializeFlag(aPB, "BetweenSegments", attrFlags, 0x2000000u, false, true);
						aPB.CloseElement();
					}
					if ( aPB.OpenElement( "Line" ) )
					{
						aPB.Serialize("Width", ref ss.line.width, (short) 2);
						ss.line.dashStyle = (DashStyle) aPB.Serialize("Style", ss.line.dashStyle, DashStyle.Solid);
						ss.line.startCap = (LineCap) aPB.Serialize("StartCap", ss.line.startCap, LineCap.Flat);
						ss.line.endCap = (LineCap) aPB.Serialize("EndCap", ss.line.endCap, LineCap.Flat);
						aPB.CloseElement();
					}
					ss.flags = (AttributesFlags)(int)attrFlags;
				}
				else
				{
					// The binary format stores the whole flag word, with the multi mask written
					// only when series or per-point attributes are included.
					ss.flags = (AttributesFlags) aPB.Serialize(null, ss.flags, AttributesFlags.None);
					if ( (fileContents & (FileContents.SeriesAttributes | FileContents.PerPointAttributes)) != 0 )
					{
						ss.multiMask = (MultiFlag) aPB.Serialize(null, ss.multiMask, (MultiFlag)0);
					}
					ss.border.Serialize(storeData, aPB);
					ss.borderEffect = (BorderEffect) aPB.Serialize(null, ss.borderEffect, BorderEffect.Dark);
					ss.line.Serialize(storeData, aPB);
				}
				aPB.Serialize("Color", ref ss.color);
				ss.fillMode = (FillMode) aPB.Serialize("FillMode", ss.fillMode, FillMode.Solid);
			}
			if ( aPB.OpenElement( "PointLabels" ) )
			{
				ss.pointLabels.Serialize(storeData, aPB);
				aPB.CloseElement();
			}
			if ( (fileContents & FileContents.General) != 0 )
			{
				sv = (IGalleryType[]) aPB.Serialize("GalleryArray", sv, null, ObjFlags.XML|ObjFlags.Copy);
				// XML stores no length: its array ends at the last stored gallery, and the cache needs a slot for each.
				if ( sv != null && sv.Length < (int)Gallery.Gantt )
					Array.Resize( ref sv, (int)Gallery.Gantt );
				aPB.Serialize("Volume", ref ss.volume, (short)75);
				aPB.Serialize("MarkerSize", ref ss.markerSize, (short)3);
				ss.markerShape = (MarkerShape) aPB.Serialize("MarkerShape", ss.markerShape, MarkerShape.Marble);
				ss.barShape = (BarShape) aPB.Serialize("BarShape", ss.barShape, BarShape.Rectangle);
				aPB.Serialize("Picture", ref ss.image);
				ss.link = Link.DeserializeLink(aPB, ss.link);
				ss.stacked = (Stacked) aPB.Serialize("Stacked", ss.stacked, Stacked.No);
				aPB.Serialize("MarkerStep", ref ss.markerStep, (short)1);
				Gallery gallery = (Gallery) aPB.Serialize("Gallery", ss.gallery, Gallery.Lines);
				g = (PointLabelOrganizer) aPB.Serialize("PointLabelOrganizer", g, "PointLabelOrganizer", ObjFlags.Empty);

				IGalleryType galleryType = null;
				// Only galleries above Gantt carry a stored index and attribute object; these are
				// written only in the binary format, and for XML the current gallery type is
				// reused.
				if ( gallery > Gallery.Gantt )
				{
					if ( (((int)aPB.Flags) & (int) PersFlags.XML ) == 0 )
					{
						aPB.Serialize("GalleryIndex", ref ss.galleryIndex, 0);
						ss.galleryType = (IGalleryType) aPB.Serialize("GalleryAttributes", ss.galleryType, null, ObjFlags.Dynamic);
					}
					galleryType = ss.galleryType;
				}
				// On load, sw is raised so that ApplyGalleryType's attribute writes skip the
				// designer prompt and the reset; then every cached gallery type is bound to the
				// ambient.
				if ( !storeData )
				{
					sw++;
					ApplyGalleryType(gallery, (int) gallery, galleryType, galleryType as IGalleryTypeEx, true);
					AmbientUtils.SetAmbient(ss.galleryType, Ambient);
					sw--;
					// This loop runs only when GalleryArray has been restored or filled
					// beforehand.
					if ( sv != null )
					foreach ( IGalleryType storedType in sv )
					{
						if ( storedType != ss.galleryType )
							AmbientUtils.SetAmbient(storedType, Ambient);
					}
				}
			}
		}

		internal MultiFlag MultiMask
		{
			get { return ss.multiMask; }
			set { ss.multiMask = value; }
		}
		internal protected override object GetAttribute(AttributeCode attributeCode, bool fallback)
		{
			return fallback ? ResolveAttributeValue(attributeCode, -1, -1, this) : ss.GetAttribute( attributeCode );
		}
		internal protected override bool SetAttribute(AttributeCode attributeCode, object attributeValue)
		{
			// Designer prompts and attribute resets apply only outside gallery application (sw is
			// zero) and outside designer-output loading; internal calls write the value straight
			// through.
			if ( sw == 0 && !su.IsInitializingFromDesignerOutput )
			{
				// The prompt appears only when the warning is enabled and some series already
				// overrides this attribute; declining leaves every value unchanged and returns
				// false.
				if ( Ambient.DesignMode && sx && HasMultiFlag(AttributesBase.AttributeCodeToMultiFlag(attributeCode)) )
				{
					string text = Ambient.GetStringFromTable("ChangeGlobalProp");
					string text3 = string.Format(Ambient.Culture, text, attributeCode);
					string text4 = Ambient.GetStringFromTable("Warning");
					if (MessageBox.Show(text3, text4, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, su.GetMessageBoxOptions()) != DialogResult.Yes)
					{
						return false;
					}
				}
				// When the chart reports that it reset the attribute, per-series overrides are
				// gone, so the multi mask is cleared and later changes stop warning.
				if ( su.ResetAttribute( attributeCode ) )
				{
					MultiMask = 0;
				}
			}
			ss.SetAttribute(attributeCode, attributeValue);
			return true;
		}

		/// <summary>
		/// When activating, the extension is deactivated before the state changes and activated
		/// again afterwards, so it never sees a half-applied state.
		/// </summary>
		internal void ApplyGalleryType(Gallery gallery, int galleryIndex,IGalleryType aGT, IGalleryTypeEx aGTEx, bool fNoActivate)
		{
			if ( !fNoActivate && GalleryTypeEx != null )
				GalleryTypeEx.Activate( galleryIndex, false, -1, su );

			SetGalleryState(gallery, galleryIndex, aGT, aGTEx);
			SetAttributes();

			if ( !fNoActivate && GalleryTypeEx != null )
				GalleryTypeEx.Activate( galleryIndex, true, -1, su );
		}
		/// <summary>
		/// The cache holds one slot per gallery up to Gantt, and gallery values start at 1, so Bar
		/// (1) goes into slot 0; values above Gantt would fall outside the array.
		/// </summary>
		internal void StoreGalleryType( Gallery gallery, IGalleryType aGT, bool fActivate )
		{
			if ( sv == null )
			{
				sv = new IGalleryType[(int)Gallery.Gantt];
			}
			AmbientUtils.SetAmbient(aGT, Ambient);
			// Storing a type replaces any earlier instance for that gallery; it becomes the
			// current gallery only when fActivate is true.
			sv[(int)gallery-1] = aGT;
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
			ss.galleryType = GalleryType;
			ss.galleryTypeEx =  GalleryTypeEx;
			ss.galleryIndex = (int) Gallery;
			ss.typeProp = TypeProp;
		}

		/// <summary>
		/// Lookup order is the current gallery type, then the cached instance, then a new default
		/// instance that is cached but not activated.
		/// </summary>
		internal void ResolveGalleryType( Gallery gallery, out IGalleryType aGT, out IGalleryTypeEx aGTEx )
		{
			aGTEx = null;
			if ( gallery == ss.gallery && GalleryType != null )
			{
				aGT = GalleryType;
				aGTEx = GalleryTypeEx;
				return;
			}
			if ( sv != null )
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
			if ( su.IsInitializingFromDesignerOutput )
			{
				fActivate = false;
			}
			if ( gallery > Gallery.Gantt )
			{
				aGTNew = su.Extensions.FindGalleryType((int)gallery, out galleryIndex);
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
					count = ((IDualData)su).Data.Series;
				else
					count = ((IDualData)su).RawData.Series;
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
				for ( int a = 1; a < oldCount && a <= series && su.GetSeriesAttributes2(series - a).Gallery == oldGallery; ++a )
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
						if ( su.GetSeriesAttributes2(b).Gallery != oldGallery )
							return false;
					}
				}
				int i = 0;
				for ( ; i < n; ++i, ++first )
				{
					su.GetSeriesAttributes2(first).SetGalleryState(gallery, galleryIndex, aGTNew, aGTEx);
				}
				for ( ; i < oldCount; ++i, ++first )
				{
					su.GetSeriesAttributes2(first).SetGalleryState( Gallery.Lines, 1, null, null );
				}
			}
			else if ( series != -1 )
			{
				c.SetGalleryState(gallery, galleryIndex, aGTNew, aGTEx);
			}

			// Moving from an XY gallery to a non-XY one while X data exists also reapplies the
			// gallery globally, with the prompt suppressed.
			if ( fActivate && su.Data.X.HasData && (gp & GalleryProp.XY) == 0 && (TypeProp & GalleryProp.XY) != 0 )
			{
				sw++;
				ApplyGalleryType(gallery, galleryIndex, aGTNew, aGTEx, false);
				sw--;
			}

			// Horizontal layout is recomputed because the new gallery's AlwaysHorz property or the
			// per-series gallery mask may have changed it.
			bool fHorz = Ambient.ScaleInfo.m_bHorizontal;
			Ambient.ScaleInfo.m_bHorizontal = ComputeHorizontal();
			if (fHorz != Ambient.ScaleInfo.m_bHorizontal)
			{
				extraRepaint |= (RepaintFlags)(524288);
			}
			if ( !fActivate )
			{
				extraRepaint |= (RepaintFlags)(32768);
			}
			// With stacking on, any change in Stackable between the old and new gallery needs an
			// extra repaint.
			if ( series == -1 && ss.stacked != Stacked.No
				&& (oldGp & GalleryProp.Stacked) != (GalleryType.GetProperties((int)gallery) & GalleryProp.Stacked) )
			{
				extraRepaint |= (RepaintFlags)(2097152);
			}
			Ambient.Repaint(extraRepaint);
			Ambient.ReloadLegendBox();
			return true;
		}

		/// <summary>
		/// This requires sv to be non-null and gallery to be between 1 and Gantt.
		/// </summary>
		internal IGalleryType GetGalleryType( Gallery gallery )
		{
			return sv[(int)gallery-1];
		}
		/// <summary>
		/// An explicit Horizontal flag always wins. Otherwise the chart is horizontal only when the
		/// gallery is AlwaysHorz and no series overrides the gallery.
		/// </summary>
		internal bool ComputeHorizontal()
		{
			if ( ss.IsFlag( AttributesFlags.Horizontal ) )
				return true;
			if ( (ss.typeProp & GalleryProp.AlwaysHorz) == 0 )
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
			st.Series = aSeries;
			return st;
		}

		internal void ActivateGalleryType(bool fSet)
		{
			if ( GalleryTypeEx != null )
				GalleryTypeEx.Activate(GalleryIndex, fSet, -1, su);
		}
		internal bool WarnOfGalleryChange
		{
			get
			{
				return sx;
			}
			set
			{
				sx = value;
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
				return ss.IsFlag(AttributesFlags.Horizontal);
			}
			set
			{
				// This recomputes scale orientation only on a real change, since ComputeHorizontal
				// also depends on the gallery.
				if (Horizontal != value)
				{
					ss.SetFlag(AttributesFlags.Horizontal, value);
					Ambient.ScaleInfo.m_bHorizontal = ComputeHorizontal();
					base.Repaint((RepaintFlags)(2031679));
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
			get { return ss.stacked; }
			set 
			{ 
				if (ss.stacked != value)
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
			get { return ss.gallery; }
			set 
			{ 
				// SetAttribute stores the new gallery, but ApplyGallery compares against the old
				// one, so the previous value is put back before ApplyGallery runs.
				Gallery aGallery = ss.gallery;
				if ( SetAttribute(AttributeCode.Gallery, value) )
				{
					// ApplyGallery runs with fActivate false, so the change always applies to all
					// series at once.
					ss.gallery = aGallery;
					ApplyGallery(this, value, false);
					if ( Ambient.DesignMode )
					{
						su.RandomData.Update();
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
			get { return ss.IsFlag(AttributesFlags.EachBar); }
			set 
			{
				ss.SetFlag(AttributesFlags.EachBar, value);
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
				if (null == g)
				{
					g = new PointLabelOrganizer();
					AmbientUtils.SetAmbient(g, su);
				}
				return g;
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
			Gallery g = ss.gallery;
			return g != Gallery.Lines && g <= Gallery.Gantt;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		override public bool ShouldSerializeMarkerStep()
		{
			return ss.markerStep != 1;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		override public bool ShouldSerializeBarShape()
		{
			return ss.barShape != BarShape.Rectangle;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		override public bool ShouldSerializeMarkerShape()
		{
			return ss.markerShape != MarkerShape.Marble;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		override public bool ShouldSerializeMarkerSize()
		{
			return ss.markerSize != 3;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		override public bool ShouldSerializePattern()
		{
			// A pattern value of -1 means no pattern is set.
			return ss.pattern != (HatchStyle)(-1);
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		override public bool ShouldSerializeFillMode()
		{
			return ss.fillMode != FillMode.Solid;
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		override public bool ShouldSerializeVolume()
		{
			return ss.volume != 75;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		override public bool ShouldSerializeAlternateColor()
		{
			return !ss.alternateColor.IsEmpty;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		override public bool ShouldSerializeColor()
		{
			return !ss.color.IsEmpty;
		}
		#endregion
	}
}
