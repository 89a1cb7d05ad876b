using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;
using System.Drawing.Drawing2D;
using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Internal.Highlight;

namespace DravoTec.NetIEClient
{
	public abstract partial class Axis : 
		AxisSectionBase, 
		IPersistable,
		ILegendItemCollection,
		IScrollBarContainer,
		IUIObjPaint,
		IUIObjectTrack,
		IHighlightObject,
		IRequiresAmbient,
		IRequiresIndex,
		IDisposable
	{
		#region ILegendItemCollection members

		/// <summary>
		/// See ILegendItemCollection.ShowInLegend.
		/// Gets a bool value indicating whether the object is supposed to
		/// appear on the legend
		/// </summary>
		bool ILegendItemCollection.ShowInLegend 
		{ 
			get 
			{
				// A custom legend suppresses the axis entries whatever the other flags say.
				if((Ambient.ScaleInfo.m_dwTypeProp & GalleryProp.CustomLegend) != GalleryProp.None)
					return false;

				// One series or one colour per bar puts the categories themselves in the legend.
				if((Ambient.ScaleInfo.m_dwTypeProp & GalleryProp.OneSeries) != GalleryProp.None)
					return true;

				if(Ambient.ScaleInfo.IsFlag(AttributesFlags.EachBar))
					return true;

				// Otherwise the axis appears only when key labels have been set.
				if(this.keyLabelCollection == null) return false;

				return this.keyLabelCollection.Count > 0;
			}
		}

		/// <summary>
		/// See ILegendItemCollection.CountVisible.
		/// Gets a value indicating how many categories are
		/// to appear
		/// </summary>
		/// <returns>How many categories are
		/// to appear</returns>
		int ILegendItemCollection.CountVisible() 
		{
			// True only when at least one label is an empty string; without labels the count falls
			// through to m_nNumMark.
			bool hasEmptyLabels = this.labelCollection != null && this.labelCollection.CountNotEmpty != this.labelCollection.Count;
			// Empty labels are counted one by one only when fewer marks are shown than there are
			// points; otherwise the collection's own non-empty count is used.
			if (hasEmptyLabels && Ambient.ScaleInfo.m_nNumMark != Ambient.ScaleInfo.m_pointCount) 
			{
				int nLegendCount = Ambient.ScaleInfo.m_nNumMark;
				// The loop runs from zero up to m_nNumMark exclusive, which is m_nNumMark
				// labels, matching the starting count.
				for(int nLegend = 0; nLegend < Ambient.ScaleInfo.m_nNumMark; nLegend++)
				{
					// Scroll position is added to the offset, so this reads the labels scrolled
					// into view, not from the first label.
					if(this.labelCollection[scrollBarPosition + nLegend].Length == 0) 
					{
						nLegendCount--;
					}
				}
				return nLegendCount;
			}
			if (hasEmptyLabels)
			{
				return this.labelCollection.CountNotEmpty;
			}
			return Ambient.ScaleInfo.m_nNumMark;
		}

		/// <summary>
		/// See ILegendItemCollection.HasKeyLegends.
		/// </summary>
		bool ILegendItemCollection.HasKeyLegends { get { return HasKeyLegends; } }

		/// <summary>
		/// Reading these must not touch KeyLabels or Labels, since those properties create the
		/// collections.
		/// </summary>
		private bool HasKeyLegends { get { return keyLabelCollection == null ? false : (keyLabelCollection.Count > 0); } }
		private bool HasLegends { get { return (labelCollection == null ? false : labelCollection.Count > 0); } }
		
		static bool HasSharedXData(ScaleInfoBase s)
		{
			return s.m_data.X.HasData && s.m_data.X.Shared;
		}

		/// <summary>See ILegendItemCollection.DrawLine.
		/// Returns <c>true</c> if each legend should contain a line with the 
		/// symbol. </summary>
		/// <returns><c>true</c> if each legend should contain a line with the 
		/// symbol. </returns>
		bool ILegendItemCollection.DrawLine(PaintMarkBase p) 
		{
			bool bDrawLine = ((p.m_dwTypeProp & GalleryProp.NeedPen) != GalleryProp.None && !p.IsFlag(AttributesFlags.Show3D));
			return bDrawLine;
		}
		
		/// <summary>
		/// See ILegendItemCollection.BeforeLoop.
		/// This method is called before the calls to NextItem().
		/// </summary>
		/// <param name="p">Gives access to the internal Paint Object.</param>
		/// <param name="bReverse">Whether the points are walked in reverse order.</param>
		/// <param name="bVisibleOnly">Whether only the points currently scrolled into view are walked.</param>
		/// <param name="bDrawLine">Whether the legend is painted together with a line.</param>
		void ILegendItemCollection.BeforeLoop(PaintMarkBase p, bool bReverse, bool bVisibleOnly, ref bool bDrawLine)
		{
			if(bVisibleOnly) 
			{
				p.m_firstPoint = p.m_scaleInfo.m_nScrollPos;
				// Visible range covers m_nNumMark points from the scroll position; e.g. scroll 10
				// and 5 marks gives points 10 through 14.
				p.m_lastPoint = p.m_firstPoint + p.m_scaleInfo.m_nNumMark - 1;
			}
			else
			{
				p.m_firstPoint = 0;
				p.m_lastPoint = p.m_scaleInfo.m_pointCount - 1;
			}
			if(bReverse) 
			{
				// Swaps the ends when reversing so the walk starts from the last point.
				AdornmentPainter.Swap(ref p.m_firstPoint, ref p.m_lastPoint);
			}
			// Direction of the walk: +1 forward, -1 when reversed.
			p.m_pointSign = bReverse ? -1 : 1;
			// Starts one step before the first point so the first NextItem call advances onto it.
			p.m_currentPoint = p.m_firstPoint - p.m_pointSign;
		}


		/// <summary>
		/// See ILegendItemCollection.AfterLoop.
		/// This method is called always after BeforeLoop() and the calls to NextItem() 
		/// just to allow restoring the original values. Things like stored settings or
		/// resources.
		/// </summary>
		void ILegendItemCollection.AfterLoop(PaintMarkBase p) {}


		/// <summary>
		/// See ILegendItemCollection.NextItem.
		/// </summary>
		bool ILegendItemCollection.NextItem(PaintMarkBase p, bool bDrawLine, out string legendString, out string customLegend, out ILegendBoxItem securityLegend, out int currentPoint) 
		{
			legendString = null;
			customLegend = null;
			securityLegend = null;
			currentPoint = -1;

			// Stops once the last point was returned by the previous call, so the range bounds are
			// inclusive.
			if(p.m_currentPoint == p.m_lastPoint) return false;
			p.m_currentPoint = p.m_currentPoint + p.m_pointSign;
			currentPoint = p.m_currentPoint;

			// Selects the current point as a point of no particular series before creating the
			// drawing objects for its legend entry.
			p.SelectPoint(-1, p.m_currentPoint, false);
			p.CreateGDIObjects(false);

			// Galleries without markers, and 3D galleries other than Scatter, get a rectangle in
			// the legend.
			if ((p.m_dwTypeProp & GalleryProp.Marker) == GalleryProp.None ||
				(p.IsFlag(AttributesFlags.Show3D) && p.m_attributesThis.gallery != Gallery.Scatter))
			{
				p.m_attributesThis.markerShape = MarkerShape.Rect;
			}

			if (HasLegends) 
			{
				// Category labels take precedence over shared X values for the custom legend text.
				customLegend = labelCollection[p.m_currentPoint];
			}
			else if(HasSharedXData(p.m_scaleInfo))
			{
				customLegend = GetActiveValueFormat().FormatNumber(p.m_scaleInfo.m_data.X[p.m_currentPoint]);
			}

			if(HasKeyLegends)
			{
				legendString = keyLabelCollection[p.m_currentPoint];
			}

			// Falls back to the key label when neither category labels nor shared X values gave a
			// text.
			if(customLegend == null)
			{
				customLegend = legendString;
			}

			if(customLegend == null)
			{
				CultureInfo culture = Ambient.Culture;
				// Last resort: the point number from the string table mask, one-based, so point 0
				// reads as 1.
				customLegend = string.Format(culture, Ambient.GetStringFromTable("LegMask.Values"), p.m_currentPoint + 1);
				if(legendString == null)
				{
					// The key text becomes the bare one-based number only when no key label was
					// set.
					legendString = (p.m_currentPoint + 1).ToString(culture);
				}
			}
			return true;
		}

		/// <summary>See ILegendItemCollection.GetTextExtent.
		/// Returns the areas needed to paint the legend items.</summary>
		/// <param name="gfx">Canvas where to paint the marker.</param>
		/// <param name="i_font">Font for legend texts.</param>
		/// <param name="isSinglePoint">Output value indicating whether the legend items are measured as single points.</param>
		/// <param name="szSingle">Output value returning area neaded to paint individual legend.</param>
		/// <returns>An area of needed to paint the legend items</returns>
		Size ILegendItemCollection.GetTextExtent(IGraphicsEx gfx, Font i_font, out bool isSinglePoint, out Size szSingle)
		{
			// Key labels give the size of a single entry; otherwise that size is empty when labels
			// or shared X values exist, or the width of baseValue as an integer.
			if(HasKeyLegends)
			{
				szSingle = keyLabelCollection.GetTextExtent(gfx, i_font, true, out isSinglePoint);
			}
			else if (HasLegends || HasSharedXData(Ambient.ScaleInfo))
			{
				szSingle = Size.Empty;
			}
			else
			{
				isSinglePoint = true;
				szSingle = gfx.MeasureString(((int)baseValue).ToString(Ambient.Culture), i_font).ToSize();
			}

			// The total extent comes from category labels first, then from formatted shared X
			// values, then from the numeric mask.
			if (HasLegends)
			{
				return labelCollection.GetTextExtent(gfx, i_font, true, out isSinglePoint);
			}
			if (HasSharedXData(Ambient.ScaleInfo))
			{
				isSinglePoint = false;
				return MeasureLabels(gfx, i_font, true);
			}
			isSinglePoint = true;
			string s = Ambient.GetStringFromTable("LegMask.Values");
			// Measures the mask filled with baseValue as an integer as the expected text size of
			// the numbered entries.
			SizeF szf = gfx.MeasureString(string.Format(Ambient.Culture, s, (int)baseValue), i_font);
			return szf.ToSize();
		}


        /// <summary>
        /// See ILegendItemCollection.GetHighlightArgs
        /// </summary>
        bool ILegendItemCollection.GetHighlightArgs(Chart chart, int point, HighlightEventArgs args) 
        {
            args.Resolver = new SeriesPointResolver(chart, -1, point);
            // Immediate mode lets the highlight apply at once for this legend item.
            args.Mode |= HighlightModes.Immediate;
            return true;
        }

		/// <summary>
		/// See ILegendItemCollection.Labels.
		/// Returns a string array containing the labels.
		/// </summary>
		ILabelCollection ILegendItemCollection.Labels 
		{ 
			get 
			{
				ILabelCollection labels;
				// Category labels take precedence over key labels; the Labels property is the last
				// resort and creates a collection when neither exists.
				if(labelCollection != null) 
				{
					labels = labelCollection;
				} 
				else
				{
					labels = keyLabelCollection;
				}
				if (labels == null)
				{
					labels = Labels;
				}
				return labels;
			}
		}
		#endregion

		/// <summary>
		/// Gets a ValueFormat object that aims to define the format to use with labels annotations for the Axis.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ValueFormat DataFormat 
		{
			get 
			{ 
				if (customValueFormat == null) 
				{
					// Created on first access so an axis that never formats its data allocates no
					// format object.
					customValueFormat = new ValueFormat(Ambient); 
				}
				return customValueFormat;
			}
		}

		/// <summary>
		/// <para>Gets or sets how many units each increment in the axis will
		/// represent. </para>
		/// <para>Data must still be specified in the
		/// normal units, <c>ScaleUnit</c> is only used for labels drawing.</para>
		/// </summary>
		[EldevexDescription("Axis.ScaleUnit"), NotifyParentProperty(true), DefaultValue(1d)]
		public double ScaleUnit 
		{
			get { return axisOffset; }
			set
			{
				// Zero is stored as 1, so the scale is never divided by zero.
				axisOffset = value == 0 ? 1 : value;
				Repaint(repaintFlags | RepaintFlags.Scaling | RepaintFlags.Changed);
			}
		}


		/// <summary>
		/// <para>Gets or sets the Scale Step; this property gets
		/// implicitly set when modifying MinValue and MaxValue.</para>
		/// <para>For the linear scale represents the distance
		/// as could be measured in the property <c>ScaleUnit</c>.</para>
		/// <para>For logarithmic scale it indicates the exponent between
		/// the label. For example: <c>Step</c>=2 indicates that every
		/// label on that axis will be <c>Base</c> to the power of 2
		/// greater than the previous.</para>
		/// </summary>
		[EldevexDescription("Axis.Step"), NotifyParentProperty(true), DefaultValue(0d)]
		public double Step 
		{
			get
			{
				// In design mode an automatic step reads as 0, so the computed value is not shown
				// or persisted as if set by the user.
				if (IsAutoStep && Ambient != null && Ambient.DesignMode) 
				{
					return 0;
				} 
				return step; 
			}
			set
			{ 			
				step = value; 
				// Negative values are stored but do not trigger a repaint.
				if (value >= 0)
				{
					Repaint(RepaintFlags.Scaling | RepaintFlags.Changed);
				}
			}
		}

		/// <summary>
		/// <para> Gets or sets the Minor Scale Step;
		/// this property gets implicitly
		/// set when modifying <c>MinValue</c> and <c>MaxValue</c>.</para>
		/// <para> For the linear scale represents the distance
		/// as could be measured in the property <c>ScaleUnit</c>.</para>
		/// <para> For logarithmic scale it indicates the exponent between
		/// the label. For example: <c>Step</c>=2 indicates that every
		/// label on that axis will be <c>Base</c> to the power of 2
		/// greater than the previous.</para>
		/// <para> This property also indicates how often the tick marks
		/// are to be drawn.</para>
		/// </summary>
		[EldevexDescription("Axis.MinorStep"), NotifyParentProperty(true), DefaultValue(0d)]
		public double MinorStep 
		{
			get
			{
				// In design mode only a positive minor step is reported; otherwise it reads as 0.
				if (minorStep > 0 || Ambient == null || !Ambient.DesignMode) 
				{
					return minorStep;
				} 
				return 0;
			}
			set
			{ 
				minorStep = value; 
				Repaint(RepaintFlags.Scaling | RepaintFlags.Changed);
			}
		}
	
		/// <summary>
		/// Sets/gets axis's LogBase.
		/// </summary>
		[EldevexDescription("Axis.LogBase"), DefaultValue(0d), NotifyParentProperty(true)]
		public double LogBase 
		{
			get { return logBase; }
			set
			{ 
				logBase = value; 
				// The Log flag is passed so the chart recomputes the scale for the new base.
				Repaint(repaintFlags | RepaintFlags.Scaling | RepaintFlags.Changed | RepaintFlags.Log);
			}
		}


		/// <summary>Gets or sets axis font.</summary>
		[EldevexDescription("Axis.Font"), NotifyParentProperty(true)]
		public Font Font 
		{	
			get { return ambientFont.Get(Ambient); }
			set	
			{
				ambientFont.Set(value);
				Repaint(repaintFlags | RepaintFlags.Changed);
			}
		}

		/// <summary>
		/// Gets or sets the axis style. In this property's values <see cref="AxisStyles"/>.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AxisStyles Style 
		{
			get { return styles; }
			set
			{ 
				styles = value; 
				Repaint(repaintFlags | RepaintFlags.Scaling | RepaintFlags.Changed | RepaintFlags.Display);
			}
		}

		/// <summary>
		/// Gets or sets the number of pixels used for each axis unit.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double PixelsPerUnit 
		{ 
			get {return pixelsPerUnit;}
			set
			{
				// Only the requested value is stored; the getter returns the computed
				// pixelsPerUnit, which this setter does not change.
				pixelsPerUnit2 = value; Repaint(RepaintFlags.Scaling | RepaintFlags.Changed);
			} 
		}


		/// <summary>
		/// Axis's  auto scroll property. If enabled, the axis displays a mark for each
		/// data point.
		/// </summary>
		[EldevexDescription("Axis.AutoScroll"), DefaultValue(false), NotifyParentProperty(true)]
		public bool AutoScroll 
		{
			// Auto scroll is on exactly when a requested pixels-per-unit value is set.
			get { return pixelsPerUnit2 != 0; }
			set
			{
				if (value)
				{
					// Enabling keeps any value already requested and uses 40 pixels per unit
					// otherwise.
					if (pixelsPerUnit2 == 0) 
					{
						pixelsPerUnit2 = 40;
					}
				}
				else
				{
					pixelsPerUnit2 = 0; 
				}
				Repaint(repaintFlags | RepaintFlags.Changed);
			}
		}

	

		/// <summary>
		/// Gets or sets the interval between axis labels (<see cref="Labels"/>).
		/// </summary>
		[EldevexDescription("Axis.LabelValue"), DefaultValue(1d), NotifyParentProperty(true)]
		public double LabelValue 
		{
			get { return labelInterval; }
			set 
			{ 
				// Zero is stored as 1 so labels always have a positive interval.
				labelInterval = value == 0 ? 1 : value;
				Repaint(repaintFlags | RepaintFlags.Scaling | RepaintFlags.Changed);
			}
		}

		/// <summary>Gets the axis label container.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public LabelCollection Labels 
		{ 
			get 
			{
				if (labelCollection == null)
				{
					labelCollection = CreateLabels();
				}
				return (LabelCollection) labelCollection;
			}
		}


		/// <summary>
		/// Gets the axis key-legend labels container.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public LabelCollection KeyLabels 
		{ 
			get 
			{
				if (keyLabelCollection == null)
				{
					keyLabelCollection = CreateLabels();
				}
				return (LabelCollection) keyLabelCollection;
			}
		}

		/// <summary>Gets or sets the angle of rotation for labels (in tenths of a degree).</summary>
		[EldevexDescription("Axis.LabelAngle"), NotifyParentProperty(true)]
		public short LabelAngle 
		{
			get { return this.labelAngle; }
			set 
			{
				labelAngle = value;
				// The angle is normalised before storing, and setting it turns off automatic
				// rotation.
				GeometryMath.NormalizeAngle(ref labelAngle);
				styles &= ~AxisStyles.RotateText;
				Repaint(repaintFlags | RepaintFlags.Changed | RepaintFlags.Display);
			}
		}

		/// <summary>Indicates whether to auto scale labels.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AutoScale 
		{ 
			get 
			{ 
				return HasStyle(AxisStyles.AutoScale);
			}
			set
			{
				SetStyle(AxisStyles.AutoScale,  value);
			}
		}

		/// <summary>
		/// Gets or set if has to be notified when the mark is painted.;
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(false), EldevexDescription("Axis.Notify")]
		public bool Notify 
		{
			get { return HasStyle(AxisStyles.Notify); }
			set	
			{	
				SetStyle(AxisStyles.Notify, value);
				Repaint(); 
			}
		}
	
		/// <summary>Indicates the first value in label's numbering.</summary>
		[EldevexDescription("Axis.FirstLabel"), NotifyParentProperty(true), DefaultValue(0)]
		public int FirstLabel 
		{
			get { return firstLabel; }
			set 
			{
				firstLabel = value;
				Repaint(RepaintFlags.Changed);
			}
		}

		/// <summary>
		/// Indicates whether labels are staggered.
		/// </summary>
		[EldevexDescription("Axis.Staggered"), NotifyParentProperty(true)]
		public bool Staggered 
		{
			get { return HasStyle(AxisStyles.Show2Levels); }
			set
			{
				SetStyle(AxisStyles.Show2Levels, value);
				// Staggering turns off automatic label rotation, as an explicit angle does.
				styles &= ~AxisStyles.RotateText;
				Repaint(repaintFlags | RepaintFlags.Scaling | RepaintFlags.Changed | RepaintFlags.Display);
			}
		}

		/// <summary>Indicates whether axis is inverted.</summary>
		[EldevexDescription("Axis.Inverted"), DefaultValue(false), NotifyParentProperty(true)]
		public bool Inverted 
		{
			get
			{
				return HasStyle(AxisStyles.Inverted);
			}
			set
			{
				// When bounds are set (minValue is not double.MaxValue) and their order does not
				// match the new inversion, they are reset before the style flag changes.
				if (minValue != double.MaxValue && ((minValue > maxValue && !value) || (minValue < maxValue && value)))
				{
					ResetBounds();
				}
				SetStyle(AxisStyles.Inverted, value);
				Repaint(RepaintFlags.Aureole | RepaintFlags.ExtScaling);
			}
		}
		
		/// <summary>Gets or sets the axis separation.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Separation 
		{
			get { return separation; }
			set
			{ 
				separation = value; 
				Repaint(repaintFlags | RepaintFlags.Changed);
			}
		}

		/// <summary>Gets access to the axis line painting properties.</summary>
		[NotifyParentProperty(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[EldevexDescription("Axis.Line")]
		public Line Line 
		{	
			get { return axisLine ; }
		}
		



		/// <summary>Gets or sets the current left most plotted point.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ScrollPosition 
		{
			get { return scrollBarPosition; }
			set
			{ 
				int scroll = value;
				// Negative positions are clamped to 0; there is no upper clamp here.
				if (scroll < 0) 
				{
					scroll = 0;
				}

				if (scrollBarPosition != scroll)
				{
					scrollBarPosition = scroll;
					// While repainting is disabled only the position is stored and scroll offsets
					// are not recalculated.
					if (RepaintDisable == 0) 
					{ 
						UpdateScrollOffsets(Ambient.ScaleInfo);
						Repaint(RepaintFlags.Scaling | RepaintFlags.Changed);
					}	
				}
			}
		}


		/// <summary>
		/// Gets axis scroll size. This represents the number of labels in this axis.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ScrollSize 
		{
			get 
			{
				// Recomputes the scale info before reading, so scrollLength reflects the current
				// data.
				Ambient.UpdateScaleInfo(null, false, Rectangle.Empty); // to update this scroll size
				return scrollLength; 
			} 
		}
	}
}
