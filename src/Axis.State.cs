/*
 * Keeps an axis's settings and scale state and connects them to painting, persistence and layout.
 * Setters store a value and request a repaint. SetScrollView, Zoom and ZoomOff move the visible
 * range and share isScrolling, pixelsPerUnit2 and labelSpacing, so the pixels-per-unit in use
 * before the first zoom can be put back later. IPersistable.Serialize saves and loads the same
 * fields in groups chosen by the FileContents bits. ApplyLayout runs a fixed order of steps: scale
 * range, title dock, scale calculator, margins, then the auto layout and scroll that use the
 * available length, pixels-per-unit and the scroll bar.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Internal.Highlight;

namespace DravoTec.NetIEClient
{
	/// <summary>Abstract (MustInherit) base class for Axis</summary>
	public abstract partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, IScrollBarContainer, IUIObjPaint, IUIObjectTrack, IHighlightObject, IRequiresAmbient, IRequiresIndex, IDisposable
	{
		/// <summary>X or Y</summary>
		/// <seealso cref="Axis">Axis</seealso>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Horizontal
		{
			get
			{
				// With no ambient attached, orientation comes from the isVertical flag set in the
				// constructor. Otherwise the ambient's scale info decides it.
				if (Ambient == null)
				{
					return !isVertical;
				}
				return IsHorizontal(Ambient.ScaleInfo);
			}
		}

		/// <summary>
		/// Custom (user specified) steps for the scale of the axis (otherwise, use <see cref="AxisStyles.StandardSteps">AxisStyles.StandardSteps</see>)
		/// </summary>
		/// <seealso cref="Axis">Axis</seealso>
		/// <seealso cref="AxisStyles">AxisStyles</seealso>
		[Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double[] CustomSteps
		{
			get
			{
				return customSteps;
			}
			set
			{
				// The array is copied, so later edits to the caller's array do not reach the axis.
				// Null clears custom steps, and CreatePointSource then uses its other calculators.
				if (value != null)
				{
					customSteps = new double[value.Length];
					value.CopyTo(customSteps, 0);
				}
				else
				{
					customSteps = null;
				}
				Repaint(RepaintFlags.AxesLabels);
			}
		}

		/// <summary>Spacing between labels</summary>
		/// <seealso cref="Axis">Axis</seealso>
		[Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double LineSpacing
		{
			get
			{
				return this.heightScale;
			}
			set
			{
				this.heightScale = value;
				// Any repaint flags already pending are kept, and the labels-only flag is added to
				// them.
				Repaint(repaintFlags | RepaintFlags.AxesLabelsOnly);
			}
		}

		/// <summary>Maximum specific size percentage</summary>
		/// <seealso cref="Axis">Axis</seealso>
		[Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MaxSizePercentage
		{
			get
			{
				return this.maxSizePercentage;
			}
			set
			{
				this.maxSizePercentage = value;
				Repaint(repaintFlags | RepaintFlags.AxesLabelsOnly);
			}
		}

		/// <summary>Style of label trimming (visual opimization)</summary>
		/// <seealso cref="Axis">Axis</seealso>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public StringTrimming LabelTrimming
		{
			get
			{
				return this.labelTrimming;
			}
			set
			{
				this.labelTrimming = value;
				Repaint(RepaintFlags.AxesLabelsOnly);
			}
		}

		/// <summary>Gets the collection of custom grid lines for this axis</summary>
		/// <seealso cref="Axis">Axis</seealso>
		[EldevexDescription("Axis.CustomGridLines")]
        [Editor("DravoTec.Designer.BratetoCollectionEditor,DravoTec.Designer, Version=7.0.3306.26549", typeof(System.Drawing.Design.UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CustomGridLineCollection CustomGridLines
		{
			get
			{
				// The collection is created on first read and bound to the current ambient and
				// this axis. ShouldSerializeCustomGridLines reads the field directly, so checking
				// for serialization creates nothing.
				if (this.customGridLines == null)
				{
					this.customGridLines = new CustomGridLineCollection(Ambient, this);
				}
				return this.customGridLines;
			}
		}

		/// <summary>Returns the collection of axis sections</summary>
		/// <seealso cref="Axis">Axis</seealso>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("DravoTec.Designer.BratetoCollectionEditor,DravoTec.Designer, Version=7.0.3306.26549", typeof(System.Drawing.Design.UITypeEditor))]
		[EldevexDescription("Axis.Sections")]
		public AxisSectionCollection Sections
		{
			get
			{
				return this.sections ?? (this.sections = new AxisSectionCollection(this.Ambient, this));
			}
		}

		/// <summary>Sets the visible range of the axis</summary>
		/// <seealso cref="Axis">Axis</seealso>
		public void SetScrollView(double min, double max)
		{
			// The ambient scale info is refreshed first, so m_bUseXData reflects the current data
			// before the padding decision below.
			Ambient.UpdateScaleInfo(null, false, Rectangle.Empty);
			ScaleInfoBase scaleInfo = Ambient.ScaleInfo;

			// When IsScrollEnabledFor accepts the scale's X-data flag, the request grows by half a
			// unit at each end. For example, 2..5 becomes 1.5..5.5.
			if (IsScrollEnabledFor(scaleInfo.m_bUseXData))
			{
				min -= 0.5;
				max += 0.5;
			}

			// dataMin and baseValue are the validated minimum and maximum (MinValidated and
			// MaxValidated). For an inverted range, the request is held so that min is no larger
			// than dataMin and max is no smaller than baseValue, and it is dropped unless min
			// stays above max.
			if (dataMin > baseValue)
			{
				min = Math.Min(min, dataMin);
				max = Math.Max(max, baseValue);
				if (min <= max)
				{
					return;
				}
			}
			else
			{
				// For a normal range, the request is clamped inside dataMin..baseValue and dropped
				// if it becomes empty. With a range of 0..100, a request of -10..50 becomes 0..50,
				// and 60..40 leaves the view unchanged.
				min = Math.Max(min, dataMin);
				max = Math.Min(max, baseValue);
				if (min >= max)
				{
					return;
				}
			}

			// The bounds go into the view fields (MinView and MaxView) after ToLogScale. Setting
			// pixelsPerUnit2 to zero and isDirty to true makes the next layout recompute the
			// scaling.
			minPixel = ToLogScale(min);
			maxPixel = ToLogScale(max);
			pixelsPerUnit2 = 0;
			isDirty = true;
			RepaintFlags flags = RepaintFlags.AxesLabels;
			if (IsScrollEnabled())
			{
				// The legend is repainted only when scrolling is enabled and the axis is shown in
				// the legend.
				if (((ILegendItemCollection)this).ShowInLegend)
				{
					flags |= RepaintFlags.Legend;
				}
			}
			Repaint(flags);
		}

		/// <summary>Gets the visible range of the axis</summary>
		/// <seealso cref="Axis">Axis</seealso>
		public void GetScrollView(out double min, out double max)
		{
			GetRange(out min, out max, false);
			// For horizontal axes whose scale does not use X data, half a unit is taken back from
			// each end, mirroring the widening in SetScrollView.
			if (!isVertical && !Ambient.ScaleInfo.UseXData)
			{
				min = min + 0.5;
				max = max - 0.5;
			}
		}

		/// <summary>Zooms the axis to the specified range</summary>
		/// <seealso cref="Axis">Axis</seealso>
		public void Zoom(double min, double max)
		{
			// Only the first zoom saves pixelsPerUnit2 into labelSpacing. Later zooms keep that
			// saved value, so ZoomOff can restore the unzoomed scaling.
			if (!isScrolling)
			{
				isScrolling = true;
				labelSpacing = pixelsPerUnit2;
			}
			SetScrollView(min, max);
			// ComputeRange runs after the view bounds have been stored by SetScrollView.
			ComputeRange();
		}

		/// <summary>Restores the axis to its unzoomed state</summary>
		/// <seealso cref="Axis">Axis</seealso>
		public void ZoomOff()
		{
			// When not zoomed this does nothing, so a stale labelSpacing is never copied back.
			if (!isScrolling)
			{
				return;
			}
			pixelsPerUnit2 = labelSpacing;
			isScrolling = false;
			RepaintFlags flags = RepaintFlags.Zoom | RepaintFlags.AxesLabels;
			if (IsScrollEnabled())
			{
				flags |= RepaintFlags.Scroll;
			}
			Repaint(flags);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeFont()
		{
			// The font is persisted only when it was set on the axis rather than taken from the
			// ambient.
			return !ambientFont.IsFromAmbient;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeLabelAngle()
		{
			// Label angle and staggering are not serialized while the AutoLabelLayout style is
			// set.
			return this.labelAngle != 0 && !HasStyle(AxisStyles.AutoLabelLayout);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeStaggered()
		{
			return Staggered && !HasStyle(AxisStyles.AutoLabelLayout);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeSections()
		{
			// Sections are serialized only when there is at least one and the ambient is either
			// absent or has no extensions. ShouldSerializeCustomGridLines applies the same rule.
			if (this.sections == null || this.sections.Count <= 0)
			{
				return false;
			}
			if (Ambient == null)
			{
				return true;
			}
			return !Ambient.HasExtensions;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeCustomGridLines()
		{
			if (this.customGridLines == null || this.customGridLines.Count == 0)
			{
				return false;
			}
			if (Ambient == null)
			{
				return true;
			}
			return !Ambient.HasExtensions;
		}

		internal Axis(bool vertical, bool usedForX)
		{
			isVertical = vertical;

			labelsFormat = new ValueFormat(Ambient);
			axisOffset = labelInterval = 1;
			styles = AxisStyles.Default;
			// The minimum fields start at double.MaxValue and the maximum fields at
			// double.MinValue, the opposite extremes, so no range is set yet.
			dataMin = minValue = double.MaxValue;
			baseValue = maxValue = double.MinValue;
			pixelsPerUnit = 1;
			separation = 4;

			// An axis created for X defaults to the Near position, and any other to Far.
			axisPosition = usedForX ? AxisPosition.Near : AxisPosition.Far;

			ambientFont = new AmbientFont();
			axisLine = new Line(ElementColor.Axis);
			axisIndex = -1;
			this.heightScale = 1.5;
			this.hitContext = double.NaN;
			this.maxSizePercentage = 100;
			this.labelTrimming = StringTrimming.None;
		}

        /// <summary>
        /// One routine both saves and loads. p.FileContents chooses which groups take part, and
        /// each p.Serialize call receives the value to use as the default.
        /// </summary>
        void IPersistable.Serialize(bool saving, IPersistBase p)
        {
            FileContents fc = (FileContents)p.FileContents;
            // The style from before loading is kept so that the Hide bit can be restored when the
            // Scale group is absent.
            AxisStyles oldStyle = styles;

            p.Serialize("Index", ref axisIndex, axisIndex);

            if ((fc & FileContents.General) != 0)
            {
                styles = (AxisStyles)p.Serialize("Style", (Enum)styles, (Enum)AxisStyles.Default);
                // When defaults are saved, each named flag is also serialized on its own, on top
                // of the combined Style value.
                if ((p.Flags & PersFlags.SaveDefaults) != 0)
                {
                    UInt32 style = (UInt32)styles;
                    style = AdornmentPainter.SerializeFlag(p, "AutoScale", style, (UInt32)(AxisStyles.AutoScale), true, true);
                    style = AdornmentPainter.SerializeFlag(p, "Notify", style, (UInt32)(AxisStyles.Notify), false, true);
                    style = AdornmentPainter.SerializeFlag(p, "Visible", style, (UInt32)(AxisStyles.Hide), true, false);
                    style = AdornmentPainter.SerializeFlag(p, "ForceZero", style, (UInt32)(AxisStyles.ForceZero), true, true);
                    style = AdornmentPainter.SerializeFlag(p, "Staggered", style, (UInt32)(AxisStyles.Show2Levels), false, true);
                    style = AdornmentPainter.SerializeFlag(p, "Inverted", style, (UInt32)(AxisStyles.Inverted), false, true);
                    styles = (AxisStyles)style;
                }

                labelsFormat = (ValueFormat)p.Serialize("LabelsFormat", labelsFormat, "ValueFormat", ObjFlags.None);
                customValueFormat = (ValueFormat)p.Serialize("DataFormat", customValueFormat, "ValueFormat", ObjFlags.None);
                p.Serialize("LogBase", ref logBase, 0.0);
                p.Serialize("LabelAngle", ref this.labelAngle, (short)0);
                SerializeSectionBase(p);
                p.Serialize("FirstLabel", ref this.firstLabel, 0);
                axisLine = (Line)p.Serialize("Line", axisLine, "Line", ObjFlags.Existing);

                // The default position depends on IsFirstAxis: Near for the first axis and Far
                // otherwise.
                axisPosition = (AxisPosition)p.Serialize("Position", (Enum)axisPosition, (Enum)(IsFirstAxis() ? AxisPosition.Near : AxisPosition.Far));
                p.Serialize("Separation", ref separation, 4);
                p.Serialize("LineSpacing", ref this.heightScale, 1.5);

                // MaxSizePercentage and LabelTrimming exist only from file version 5 on. Loading
                // an older file leaves their current values.
                if (p.FileVersion >= 5)
                {
                    p.Serialize("MaxSizePercentage", ref this.maxSizePercentage, 100);
                    this.labelTrimming = (StringTrimming)p.Serialize("LabelTrimming", (Enum)this.labelTrimming, (Enum)StringTrimming.None);
                }
            }

            if ((fc & FileContents.Text) != 0)
            {
                labelCollection = (ILabelCollection)p.Serialize("Labels", labelCollection, "LabelCollection", ObjFlags.New);
                keyLabelCollection = (ILabelCollection)p.Serialize("KeyLabels", keyLabelCollection, "LabelCollection", ObjFlags.New);
                if (!saving)
                {
                    // After loading, each label collection's UseData is set to match
                    // IsScrollEnabled.
                    if (labelCollection != null)
                    {
                        ((LabelCollection)labelCollection).UseData = IsScrollEnabled();
                    }
                    if (keyLabelCollection != null)
                    {
                        ((LabelCollection)keyLabelCollection).UseData = IsScrollEnabled();
                    }
                }
            }

            if ((fc & FileContents.Fonts) != 0)
            {
                ambientFont.Serialize("Font", p);
            }

            if ((fc & FileContents.Scale) != 0)
            {
                // With a manual scale, Min and Max default to the unset extremes. With AutoScale,
                // the current value itself is passed as the default.
                if ((styles & AxisStyles.AutoScale) == 0)
                {
                    p.Serialize("Min", ref minValue, double.MaxValue);
                    p.Serialize("Max", ref maxValue, double.MinValue);
                }
                else
                {
                    p.Serialize("Min", ref minValue, minValue);
                    p.Serialize("Max", ref maxValue, maxValue);
                }
                // The default step is 0 when the step is not negative. A negative step is passed
                // as its own default, and MinorStep works the same way.
                p.Serialize("Step", ref step, step >= 0 ? 0 : step);
                p.Serialize("MinorStep", ref minorStep, minorStep >= 0 ? 0 : minorStep);

                p.Serialize("ScaleUnit", ref axisOffset, 1.0);
                p.Serialize("LabelValue", ref labelInterval, 1.0);

                p.Serialize("PixelsPerUnit", ref pixelsPerUnit2, 0.0);

                // When loading with defaults saved and no steps present, an empty array is
                // supplied for the NotNull call. An empty result is turned back into null, so
                // CreatePointSource does not build a CyclicAxisMapper with no steps.
                if (!saving && customSteps == null && (p.Flags & PersFlags.SaveDefaults) != 0)
                {
                    customSteps = new double[0];
                }
                customSteps = (double[])p.Serialize("CustomSteps", customSteps, string.Empty, ObjFlags.NotNull);
                if (customSteps != null && customSteps.Length == 0) customSteps = null;
            }
            else if (!saving)
            {
                // Without the Scale group, loading keeps the Hide bit as it was before the call.
                styles &= ~AxisStyles.Hide;
                styles |= oldStyle & AxisStyles.Hide;
            }

            if ((fc & FileContents.ScrollZoomInfo) != 0)
            {
                p.Serialize("ScrollPosition", ref scrollBarPosition, 0);
                p.Serialize("Zoomed", ref isScrolling, false);
                // labelSpacing is persisted as PixelsPerUnitBeforeZoom, the value Zoom saved.
                p.Serialize("PixelsPerUnitBeforeZoom", ref labelSpacing, 0.0);
            }

            if ((fc & FileContents.Titles) != 0)
            {
                title = (Title)p.Serialize("Title", title, "Title", ObjFlags.None);
            }

            if ((fc & FileContents.AxisSections) != 0)
            {
                sections = (AxisSectionCollection)p.Serialize("Sections", sections, "AxisSectionCollection", ObjFlags.New);
                if (!saving)
                {
                    // Loaded sections get their Axis back-reference pointed at this axis.
                    if (sections != null)
                    {
                        sections.Axis = this;
                    }
                }
            }

            if ((fc & FileContents.CustomGridlines) != 0)
            {
                customGridLines = (CustomGridLineCollection)p.Serialize("CustomGridlines", customGridLines, "CustomGridLineCollection", ObjFlags.New);
                if (!saving)
                {
                    // Loaded grid lines get their Axis back-reference pointed at this axis.
                    if (customGridLines != null)
                    {
                        customGridLines.Axis = this;
                    }
                }
            }
        }

        void IDisposable.Dispose()
        {
            // Releases labels, sections, grid lines, the title, the font and the embedded scroll
            // bar.
            ClearLabels();
            DisposeSections();
            DisposeGridLines();
            AdornmentPainter.DisposeObject(title);
            ambientFont.Dispose();
            AdornmentPainter.DisposeObject(embeddedScrollBar);
            AdornmentPainter.DisposeObject(title);
        }

        void IRequiresAmbient.SetAmbient(IAmbient a)
		{
			// The ambient is pushed to the axis itself and then to each owned child object. The
			// title's Owner is set again afterwards.
			SetAmbient(a);
			AmbientUtils.SetAmbient(customGridLines, a);
			AmbientUtils.SetAmbient(labelCollection, a);
			AmbientUtils.SetAmbient(keyLabelCollection, a);
			AmbientUtils.SetAmbient(title, a);
			AmbientUtils.SetAmbient(axisLine, a);
			AmbientUtils.SetAmbient(labelsFormat, a);
			AmbientUtils.SetAmbient(customValueFormat, a);
			AmbientUtils.SetAmbient(sections, a);

            if (title != null)
            {
                title.Owner = this;
            }
        }

		void IRequiresIndex.SetIndex(int index)
		{
			axisIndex = index;
		}

		private bool HasStyle(AxisStyles style)
		{
			return (styles & style) != 0;
		}

		private void SetStyle(AxisStyles style, bool value)
		{
			// Sets or clears all bits of the given style mask at once.
			if ((value))
			{
				styles |= style;
			}
			else
			{
				styles &= ~style;
			}
		}

		internal void DisposeGridLines()
		{
			if (customGridLines != null)
			{
				((IDisposable)customGridLines).Dispose();
				// The field is nulled so the CustomGridLines getter builds a fresh collection and
				// ShouldSerializeCustomGridLines returns false.
				customGridLines = null;
			}
		}

		/// <summary>
		/// The minimum value (set within Min/Max)
		/// </summary>
		/// <seealso cref="Axis">Axis</seealso>
		protected double MinValidated
		{
			get
			{
				// Backed by dataMin, the lower bound that SetScrollView clamps against.
				return dataMin;
			}
			set
			{
				dataMin = value;
			}
		}

		/// <summary>
		/// The maximum value (set within Min/Max)
		/// </summary>
		/// <seealso cref="Axis">Axis</seealso>
		protected double MaxValidated
		{
			get
			{
				// Backed by baseValue, the upper bound that SetScrollView clamps against.
				return baseValue;
			}
			set
			{
				baseValue = value;
			}
		}

		/// <summary>
		/// The currently visible range's minimum value
		/// </summary>
		/// <seealso cref="Axis">Axis</seealso>
		protected double MinView
		{
			get
			{
				// Backed by minPixel, which SetScrollView fills with the ToLogScale value of the
				// view's lower bound.
				return minPixel;
			}
			set
			{
				minPixel = value;
			}
		}

		/// <summary>
		/// The currently visible range's maximum value
		/// </summary>
		/// <seealso cref="Axis">Axis</seealso>
		protected double MaxView
		{
			get
			{
				// Backed by maxPixel, which SetScrollView fills with the ToLogScale value of the
				// view's upper bound.
				return maxPixel;
			}
			set
			{
				maxPixel = value;
			}
		}

		/// <summary>
		/// The amount of pixels needed to show the visible scale unit
		/// </summary>
		/// <seealso cref="Axis">Axis</seealso>
		protected double CalculatedPixelsPerUnit
		{
			get
			{
				return pixelsPerUnit;
			}
			set
			{
				pixelsPerUnit = value;
			}
		}

		/// <summary>
		/// The offset from the start of this axis
		/// </summary>
		/// <seealso cref="Axis">Axis</seealso>
		protected int PaneOffsetFromMin
		{
			get
			{
				// bottomPadding is also subtracted from the available length in ApplyLayout.
				return bottomPadding;
			}
		}

		/// <summary>
		/// Sets the size of the scrollable area, in pixels
		/// </summary>
		/// <seealso cref="Axis">Axis</seealso>
		protected void UpdateScrollSize(int value)
		{
			scrollLength = value;
		}

		internal void ApplyLayout(ScaleInfoBase scaleInfo, IGraphicsEx g, int width, int height, int nearMargin, int farMargin)
		{
			ApplyScaleRange(scaleInfo);
			UpdateTitleDock(scaleInfo);
			UpdateSource(scaleInfo);
			SetMargins(nearMargin, farMargin);

			// The available length along the axis is its height when vertical and its width
			// otherwise, minus bottomPadding and endMargin. For example, a width of 500 with 20
			// and 10 of padding leaves 470.
			int paneOffsetFromMinKey = 0;

			if ((isVertical))
			{
				paneOffsetFromMinKey = height;
			}
			else
			{
				paneOffsetFromMinKey = width;
			}

			paneOffsetFromMinKey -= bottomPadding + endMargin;

			// A hidden axis skips auto layout and scrolling and resets its pixel range, but it
			// still gets its pixels-per-unit from the same length.
			if ((Visible))
			{
				ApplyAutoLayout(scaleInfo, g, paneOffsetFromMinKey, false);
				UpdateScroll(scaleInfo, paneOffsetFromMinKey, false);
			}
			else
			{
				ResetPixelRange();
			}
			SetPixelsPerUnit(paneOffsetFromMinKey, false);
			if (ShowsScrollBar(scaleInfo))
			{
				SetupScrollBar(scaleInfo, paneOffsetFromMinKey);
			}
			// repaintFlags is cast to UsedMargins and merged into the scale info's used margins.
			scaleInfo.m_usedMargins |= (UsedMargins)repaintFlags;
		}

		private void UpdateSource(ScaleInfoBase scaleInfo)
		{
			axisScale = CreatePointSource(scaleInfo, null);
		}

		/// <summary>
		/// Returns the scale calculator used by this axis
		/// </summary>
		internal IScaleCalculator CreatePointSource(ScaleInfoBase scaleInfo, IData source)
		{
			// Custom steps take priority over both the date labeler and the tick calculator.
			if (customSteps != null)
			{
				return new CyclicAxisMapper(this, customSteps);
			}

			IDataArray data;
			int numPoints;
			if (source != null)
			{
				data = source.X;
				numPoints = source.Points;
			}
			else
			{
				data = null;
				// Without an explicit source, X data is passed only when scrolling is enabled and
				// the scale does not use X data. The point count comes from the ambient's scale
				// info.
				if (IsScrollEnabled() && !scaleInfo.m_bUseXData)
				{
					data = scaleInfo.m_data.X;
				}
				numPoints = Ambient.ScaleInfo.m_pointCount;
			}

			// Date-or-later formats get a DateAxisLabeler only when the label collection is empty.
			// Every other case falls through to a TickCalculator.
			if ((labelsFormat.Format) >= AxisFormat.Date)
			{
				ILabelCollection labels = GetLabelCollection();
				if ((labels.IsEmpty))
				{
					return new DateAxisLabeler(this, data, numPoints);
				}
			}
			
			return new TickCalculator(this, data, numPoints);
		}

		internal void SetScaleOffset(double value)
		{
			// Stores the value in minStep.
			minStep = value;
		}
	}
}
