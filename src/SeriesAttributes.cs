using System;
using System.ComponentModel;
using System.Drawing;
using DravoTec.NetIEClient.Internal;
using System.Globalization;

namespace DravoTec.NetIEClient
{
	/// <summary>
	/// Series attributes collection.
	/// </summary>
	[TypeConverter(typeof(InstanceDescriptorConverter))]	
	public class SeriesAttributes:PointAttributes, IRequiresIndex, IRequiresAmbient, ITextSource, IDisposable, ILegendBoxItem, IPersistable 
	{
		// *ATTENTION* for internal use only !
		private ICaptionSetter coll;
		/// <summary>
		/// Gallery type, its extension and index are cached only while a Gallery attribute is set
		/// on this series; when aGalleryType is null the getters below fall back to
		/// FallBackAttributes.
		/// </summary>
		private IGalleryType aGalleryType;
		private IGalleryTypeEx aGalleryTypeEx;
		private int aGalleryIndex;
		/// <summary>
		/// One-based display number in ToString comes from this, not from Series, so a series keeps
		/// its default name after being moved; -1 means not yet assigned.
		/// </summary>
		private int origInd;
		
		/// <summary>
		/// Creates a new instance of the SeriesAttributes class
		/// </summary>
		public SeriesAttributes() {
			aGalleryIndex = -1;
			origInd = -1;
		}

		/// <summary>
		/// *ATTENTION* For internal use only in server code.
		/// </summary>
		protected internal SeriesAttributes(IAmbient ambient, int index) : base(ambient) {
			aGalleryIndex = -1;
			Series = index;
			this.origInd = index;
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient) {
			SetAmbient(ambient);
			// Only locally set values are read here; inherited values are not re-resolved.
			object aGallery = GetAttribute(AttributeCode.Gallery, false);
			if (aGallery != null)
				SetGalleryState((Gallery) aGallery, (int) (Gallery) aGallery, null, null);
			Chart aChart = ambient as Chart;
			object aAxisY = GetAttribute(AttributeCode.AxisY, false);
			// Before an ambient is attached the Y axis may be stored as a Point holding pane index
			// in X and axis index in Y; it is swapped for the real axis once the chart is known.
			if (aAxisY is Point) {
				Point aPosition = (Point) aAxisY;
				SetAttribute(AttributeCode.AxisY, aChart.Panes[aPosition.X].Axes[aPosition.Y]);
			}
			object aAxisX = GetAttribute(AttributeCode.AxisX, false);
			if (aAxisX is Point) {
				Point aPosition = (Point) aAxisX;
				// For the X axis only the Y member of the stored Point is used, as an index into
				// the chart's X axes.
				SetAttribute(AttributeCode.AxisX, aChart.AxesX[aPosition.Y]);
			}
		}
		
		void IRequiresIndex.SetIndex(int index) {
			// An index already set, by the constructor or an earlier call, is kept; only -1 is
			// replaced.
			if (Series == -1)
				Series = index;
			if (origInd == -1)
				origInd = index;
		}
		
		void ITextSource.SetSource(ICaptionSetter source) {
			coll = source;	
		}	

		/// <summary>Disposes this instance.</summary>
		protected override void Dispose() {
			try {
				IDisposable disposable = aGalleryType as IDisposable;
				// Fields are cleared before the old gallery type is disposed, and base.Dispose
				// runs even if that disposal throws.
				try {
					aGalleryType = null;
					aGalleryTypeEx = null;
				}
				finally {
					if (disposable != null)
						disposable.Dispose();
				}
			}
			finally  {
				base.Dispose ();
			}
		}

		void System.IDisposable.Dispose() {
			Dispose();
		}

		void IPersistable.Serialize(bool serialize, IPersistBase persist) {
			// Series is passed as the default value for the original position.
			persist.Serialize("OriginalPosition", ref origInd, Series);
			SerializeAttributes(serialize, persist);
		}

		internal IGalleryType GalleryType {
			get {
				return aGalleryType == null? FallBackAttributes.galleryType : aGalleryType;
			}
		}

		internal IGalleryTypeEx GalleryTypeEx {
			get {
				// Tests aGalleryType, not aGalleryTypeEx, so the extension follows the same
				// local-or-fallback choice as GalleryType and may be null when the type is set
				// locally without one.
				return aGalleryType == null? FallBackAttributes.galleryTypeEx : aGalleryTypeEx;
			}
		}

		internal GalleryProp TypeProp {
			get {
				return GalleryType.GetProperties(GalleryIndex);
			}
		}

		internal int RequiredSeries {
			get {
				return GalleryType.GetNumSeries(GalleryIndex);
			}
		}
		internal int GetPaintSeriesCount() {
			object xNumSeriesPaint = GalleryType.GetAttr(GalleryIndex, GalleryAttribute.NumSeriesPaint, null, null);
			// The gallery may report a paint count that differs from its required series count;
			// any non-int answer means none was given.
			return xNumSeriesPaint is int? (int) xNumSeriesPaint : RequiredSeries;
		}
		
		internal int GalleryIndex {
			get {
				return aGalleryType == null? FallBackAttributes.galleryIndex : aGalleryIndex;
			}
		}

		internal void SetGalleryState(Gallery xGallery, int xGalleryIndex, IGalleryType xGalleryType, IGalleryTypeEx xGalleryTypeEx) {
			if (xGalleryType == null) {
                GlobalAttributes xFallBack = (GlobalAttributes) FallBackAttributes.source;
				xFallBack.ResolveGalleryType(xGallery, out xGalleryType, out xGalleryTypeEx);
			}
			// Cached type and index change only when SetAttribute stores the gallery; only the
			// chart-wide attributes refuse, when their designer prompt is declined.
			if(SetAttribute(AttributeCode.Gallery, xGallery)) {
				this.aGalleryTypeEx = xGalleryTypeEx;
				aGalleryType = xGalleryType;
				aGalleryIndex = xGalleryIndex;
			}
		}

		internal bool ValidateGallery {
			get {
				return Ambient.DesignMode && ((IContainerX) Ambient).ValidateSeriesGallery;
			}
		}

		/// <summary>*ATTENTION* For internal use only in server code.</summary>
		protected internal override bool SetAttribute(AttributeCode attributeCode, object attributeValue) {
			if (attributeCode == AttributeCode.Text) {
				// The caption in the owning collection is updated before the attribute is stored;
				// a non-string Text value throws here.
				if (coll != null)
					coll.SetCaption(Series, (string)attributeValue);
			}
			return base.SetAttribute (attributeCode, attributeValue);
		}

		/// <summary>*ATTENTION* For internal use only in server code.</summary>
		protected internal override bool RemoveAttribute(AttributeCode attributeCode) {
			if(attributeCode == AttributeCode.Text && coll != null) {
				coll.SetCaption(Series, string.Empty);
			} else if(attributeCode == AttributeCode.Gallery) {
                this.aGalleryTypeEx = null;
                this.aGalleryType = null;
				// Clearing the cache returns the gallery getters to the fallback values.
				this.aGalleryIndex = -1;
			}
			return base.RemoveAttribute (attributeCode);
		}

		/// <summary>
		/// Assigns a specified attributes collection to this attributes instance..
		/// </summary>
		/// <param name="attributes">the source instance of attributes</param>
		/// <returns>true if If This instance has changed as a result of this operation</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool Apply(AttributesBase attributes) {
			Gallery xGallery = attributes.gallery;
			bool xModified = base.Apply (attributes);
			// Type data is copied to the target only when the apply changed its gallery; otherwise
			// its existing cached type stays.
			if(xModified && xGallery != attributes.gallery) {
				attributes.galleryTypeEx = GalleryTypeEx;
				attributes.galleryType = GalleryType;
				attributes.typeProp = TypeProp;
                // Uses the raw field, not GalleryIndex, so -1 is copied when no local gallery is
                // set.
                attributes.galleryIndex = aGalleryIndex;
			}
			return xModified;
		}

		/// <summary>
		/// Returns a string that represents the current SeriesAttributes instance.
		/// </summary>
		/// <returns>a string that represents the current SeriesAttributes instance.</returns>
		public override string ToString() {
			string xResult;
			CultureInfo xCulture;
			string xMask;
			// An unindexed series is not yet in a collection.
			if(Series == -1)
				return "New Series";
			if(!string.IsNullOrEmpty((xResult = Text)))
				return xResult;
			if(Ambient == null)	{
				xCulture = null;
				xMask = "Series #{0}";
			}
			else {
				xCulture = Ambient.Culture;
				// Without an ambient a fixed mask and the current culture are used; with one, the
				// mask comes from the string table, e.g. origInd 2 gives "Series #3".
				xMask = Ambient.GetStringFromTable("LegMask.Series");
			}
			return string.Format(xCulture, xMask, this.origInd + 1);
		}

          #region Properties

          /// <summary>
          /// Gets or sets the preformatted gallery (chart type e.g. Line, Bar).
          /// </summary>
          /// <value>Gallery</value>
          [NotifyParentProperty(true)]
          public Gallery Gallery {
			get {
				return (Gallery) GetAttribute(AttributeCode.Gallery,true);
			}
			set {
				// With an ambient the fallback attributes apply the gallery, which can validate it
				// in design mode; without one only the raw attribute is stored.
				if(Ambient != null) {
					GlobalAttributes xFallBack = (GlobalAttributes) FallBackAttributes.source;
					xFallBack.ApplyGallery (this, value, ValidateGallery);
				}
				else {
					SetAttribute(AttributeCode.Gallery, value);
				}
			}		
		}
		

		/// <summary>
		/// Gets or sets the relative X axis to which this series is associated.
		/// </summary>
		/// <value>AxisX</value>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AxisX AxisX {
			get {
				return (AxisX) GetAttribute(AttributeCode.AxisX, true);
			}
			set {
				SetAttribute(AttributeCode.AxisX, value);
				Repaint(RepaintFlags.UpdateSeriesAreasStrips|RepaintFlags.UpdateAxesAreaLayout);
			}
		}
		

		/// <summary>
		/// Gets or sets the Y axis to which data in this series is associated.
		/// This should be an axis to which data has been assigned 
		/// by programming the Series and Point properties.
		/// </summary>
		/// <value>AxisY</value>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(AxisSelectionConverter))]
		public AxisY AxisY {
			get {
				return (AxisY) GetAttribute(AttributeCode.AxisY, true);
			}
			set {
				SetAttribute(AttributeCode.AxisY, value);
				Repaint(RepaintFlags.UpdateRange|RepaintFlags.UpdateSeriesAreasStrips|RepaintFlags.UpdateAxesAreaLayout);
			}
		}
		

		/// <summary>
		/// Gets or sets the pane to which this series is associated.
		/// </summary>
		/// <value>Pane</value>
		[NotifyParentProperty(true)]
		[TypeConverter(typeof(PanesSelectionConverter))]
		public Pane Pane {
			get {
				AxisY aAxisY = (AxisY) GetAttribute(AttributeCode.AxisY, true);
				// Throws if no Y axis resolves.
				return aAxisY.Pane;
			}
			set {
				// Null clears the local Y axis so the inherited one applies.
				if(value == null) {
					RemoveAttribute(AttributeCode.AxisY);
					Repaint(RepaintFlags.UpdateRange|RepaintFlags.UpdateSeriesAreasStrips|RepaintFlags.UpdateAxesAreaLayout);
				} else {
					AxisY aAxisY = (AxisY) GetAttribute(AttributeCode.AxisY, false);
					// Assigning the pane that already holds the current axis keeps that axis;
					// otherwise the pane's first axis is taken.
					if(aAxisY == null || aAxisY.Pane != value) {
						aAxisY = value.Axes[0];
						SetAttribute(AttributeCode.AxisY, aAxisY);
						Repaint(RepaintFlags.UpdateRange|RepaintFlags.UpdateSeriesAreasStrips|RepaintFlags.UpdateAxesAreaLayout);
					}
				}
			}		
		}

		/// <summary>
		/// Gets or sets a value indicating whether this series is stacked.
		/// </summary>
		/// <value>true if the series has been stacked; else, false</value>
		[NotifyParentProperty(true)]
		public bool Stacked {
			get {
				// Any stacking mode other than No reads as true, but setting true always writes
				// Normal.
				return ((DravoTec.NetIEClient.Stacked) GetAttribute(AttributeCode.Stacked,true)) != DravoTec.NetIEClient.Stacked.No;
			}
			set {
				SetAttribute(AttributeCode.Stacked, value ? DravoTec.NetIEClient.Stacked.Normal : DravoTec.NetIEClient.Stacked.No);
				Repaint(RepaintFlags.UpdateStacked|RepaintFlags.UpdateSeriesAreasStrips|RepaintFlags.UpdateAxesAreaLayout);
			}


		}		

		/// <summary>
		/// Gets or sets the marker step.
		/// This attribute can be specified at any of these three levels of attributes :
		/// *. Series,
		/// *. Series.DefaultPoint,
		/// *. Series.DefaultPoint.Label
		/// </summary>
		/// <value>short</value>
		[NotifyParentProperty(true)]
		public short MarkerStep
		{
			get {
				return (short) GetAttribute(AttributeCode.MarkerStep, true);
			}
			set {
				SetAttribute(AttributeCode.MarkerStep, value);
				Repaint(RepaintFlags.UpdateAxesAreaLayout);
			}
		}
		

		/// <summary>
		/// Gets or sets a value Indicating visibility of a particular element.
		/// This attribute can be specified at any of these three levels of attributes :
		/// *. Series,
		/// *. Series.DefaultPoint,
		/// *. Series.DefaultPoint.Label
		/// </summary>
		/// <value>true if visible; else, false</value>
		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		public bool Visible {
			get {
				bool xResult = (bool) GetAttribute(AttributeCode.Visible,true);
				Pane xPane = this.Pane;
				// A hidden pane hides the series even when its own flag is true.
				return(xResult)?(xPane == null?true:xPane.Visible):false;
			}
			set {
				SetAttribute(AttributeCode.Visible, value);
				Repaint(RepaintFlags.UpdateVisible|RepaintFlags.UpdateRange|RepaintFlags.UpdateColorScheme|RepaintFlags.UpdateSeriesAreasStrips|RepaintFlags.UpdateAxesAreaLayout);
			}
		}


		/// <summary>
		/// Gets or sets the color.
		/// This attribute can be specified at any of these three levels of attributes :
		/// *. Series,
		/// *. Series.DefaultPoint,
		/// *. Series.DefaultPoint.Label
		/// </summary>
		/// <value>Color</value>
		[NotifyParentProperty(true)]
		public override Color Color {
			get {
				return (Color) GetAttribute(AttributeCode.Color,true);
			}
			set {
				// An empty color removes the local value instead of storing Color.Empty.
				SetAttribute(AttributeCode.Color, value.IsEmpty? null : (object) value);
				Repaint(RepaintFlags.UpdateColorScheme|RepaintFlags.UpdateAxesAreaLayout);
			}
		}
		

		/// <summary>
		/// Gets or sets the font to use when drawing the marker.
		/// </summary>
		/// <value>Font</value>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Font MarkerFont {
			get {
				return (Font) GetAttribute(AttributeCode.MarkerFont,true);
			}
			set {
				SetAttribute(AttributeCode.MarkerFont, value);
				Repaint(RepaintFlags.UpdateAxesAreaLayout);
			}
		}

		/// <summary>
		/// Collection interface helper method.
		/// Bring the item to the front of the items collection.
		/// </summary>
		public void BringToFront() {
			// Only works while this series belongs to a SeriesAttributesCollection; other caption
			// owners throw.
			SeriesAttributesCollection coll = this.coll as SeriesAttributesCollection;
			if(coll == null)
				throw new InvalidOperationException(Chart.GetResourceString("ErrInvalidSeries"));
			// Remove before reinsert so the item is not held twice; the order in the list changes
			// but origInd does not.
			coll.Remove(this);
			coll.Insert(0, this);
		}

		/// <summary>
		/// Collection interface helper method.
		/// Send the item to the back pos of the items collection.
		/// </summary>
		public void SendToBack() {
			SeriesAttributesCollection coll = this.coll as SeriesAttributesCollection;
			if(coll == null)
				throw new InvalidOperationException(Chart.GetResourceString("ErrInvalidSeries"));
			coll.Remove(this);
			coll.Add(this);
		}		
		
		/// <summary>
		/// *For internal use only*.
		/// Gets or sets the original position of this series.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]		
		public int OriginalPosition {
			get {
				return this.origInd;
			}
			set {
				origInd = value;
				Repaint(RepaintFlags.UpdateLegendBox);
			}
		}

		/// <summary>
		/// Draws the marker of this series on the specified graphics surface.
		/// </summary>
		public void DrawMarker(Graphics g, Point pt, int item, int radius, bool drawLine) {
			// A fresh painter is built per call and released at the end; the Ambient must be a
			// Chart for it to resolve this series.
			SeriesPaintMark xPaint = new SeriesPaintMark(Ambient as Chart, false, true);
			xPaint.m_gx = new GraphicsEx(g);
			xPaint.PrepareDrawing(false);
			xPaint.m_currentSeries = Series;
			xPaint.SelectSeries(xPaint.m_currentSeries);
			// An item of -1 draws the series-level marker without selecting a point.
			if(item != -1) {
				xPaint.m_currentPoint = item;
				xPaint.SelectPoint(xPaint.m_currentSeries, item, true);
			}
			// The radius overrides the marker size only on this painter's current attributes, and
			// is narrowed to short.
			xPaint.m_attributesThis.markerSize = (short) radius;
			xPaint.CreateGDIObjects(false);
			xPaint.DrawSeriesMarker(pt.X, pt.Y, radius, 0, drawLine);
			xPaint.ReleaseResources();
		}

		/// <summary>
		/// *internal use* No documentation required.<br></br>Part of the ListEditor support.<br></br> 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeStacked() {
			return GetAttribute(AttributeCode.Stacked, false) != null;
		}

		/// <summary>
		/// *internal use* No documentation required.<br></br>Part of the ListEditor support.<br></br> 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool ShouldSerializeGallery() {
			return GetAttribute(AttributeCode.Gallery, false) != null;
		}

		/// <summary>
		/// *internal use* No documentation required.<br></br>Part of the ListEditor support.<br></br> 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool ShouldSerializeMarkerStep() {
			return GetAttribute(AttributeCode.MarkerStep, false) != null;
		}

		/// <summary>
		/// *internal use* No documentation required.<br></br>Part of the ListEditor support.<br></br> 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool ShouldSerializeAxisY() {
			// Y axis index 0 is the default and is not written.
			return AxisY.Index != 0;
		}

		/// <summary>
		/// *internal use* No documentation required.<br></br>Part of the ListEditor support.<br></br> 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool ShouldSerializePane() {
			return Pane.Index != 0;
		}

		#endregion // Properties
	}
}
