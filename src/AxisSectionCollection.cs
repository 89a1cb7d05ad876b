/*
 * Holds the sections of one axis and, while the axis is painted, maps each tick or grid position
 * to the section that contains it, so the painter can switch to that section's font, text color,
 * grid pen, tick mark and interlace color. ResetSections must run before each pass. ResolveSection
 * then moves a forward-only cursor through the sections in index order, so positions within a pass
 * must arrive in ascending order. On a value axis positions and bounds are negated, so there the
 * order is descending. The caller's attributes are captured on the first resolve and put back on
 * each later resolve or ReleaseAttributes call. The collection also feeds the legend, one
 * rectangle entry per section.
 */
namespace DravoTec.NetIEClient
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.ComponentModel;

    using DravoTec.NetIEClient.Internal;

    /// <summary>
    /// Label caching and repaint requests on text changes come from LabelAwareCollection; each item
    /// is an AxisSection bound to this collection's axis.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling"),
     SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
    public class AxisSectionCollection : LabelAwareCollection, IRequiresAmbient, ILegendItemCollection
    {
        /// <summary>
        /// Index of the section under the cursor; -1 after ResetSections, before any section has
        /// been visited.
        /// </summary>
        private int recurs;
        /// <summary>
        /// Start of the current section in scan coordinates (negated To on a value axis); a
        /// position below it lies before the section.
        /// </summary>
        private double calcpos;
        /// <summary>
        /// End of the current section in scan coordinates; positions up to it reuse currentSection
        /// without scanning.
        /// </summary>
        private double oldmax;
        private AxisSection currentSection;
        private bool isValueAxis;
        /// <summary>
        /// Holds only the objects that ResolveSection created itself, so they can be passed to
        /// Dispose on the next resolve or on release.
        /// </summary>
        private SectionAttributes atts;
        /// <summary>
        /// The caller's attributes as they were on the first resolve after a reset; every resolve
        /// starts again from this copy.
        /// </summary>
        private SectionAttributes oldAtts;
        private Axis axis;
        /// <summary>
        /// Set by ResetSections so that the next ResolveSection captures the caller's attributes
        /// into oldAtts exactly once per pass.
        /// </summary>
        private bool storeAttributes;

        public AxisSectionCollection() :
            this(null, null)
        {
        }

        internal AxisSectionCollection(IAmbient ambient, Axis axis) :
            base(ambient, false, RepaintFlags.RepaintAxes)
        {
            this.axis = axis;
        }

        protected override object NewItem()
        {
            return new AxisSection();
        }

        /// <summary>
        /// A newly added section is tied to the owning axis before the base class records its
        /// label.
        /// </summary>
        protected override void PrepareItemBeforeAdding(object item, int index)
        {
            base.PrepareItemBeforeAdding(item, index);
            AxisSection section = (AxisSection) item;
            section.Axis = this.axis;
        }

        /// <summary>
        /// Must be called before a paint pass, because the cursor only moves forward and would
        /// otherwise start where the last pass stopped.
        /// </summary>
        internal void ResetSections(bool isValueAxis)
        {
            this.recurs = -1;
            this.calcpos = this.oldmax = double.NegativeInfinity;
            this.currentSection = null;
            this.isValueAxis = isValueAxis;
            this.storeAttributes = true;
        }

        /// <summary>
        /// Worked example on a category axis with sections [0,10] and [20,30]: pos 5 reaches index
        /// 0 (calcpos 0, oldmax 10) and is found. Pos 15 steps to index 1, sees 15 &lt; 20, steps
        /// back and returns null. Pos 25 then advances to index 1 for good with oldmax 30.
        /// </summary>
        internal AxisSection ResolveSection(SeriesPaintMark paint, Axis axis, bool isMajor, double pos,
            ref SectionAttributes atts)
        {
            int forEachCount = this.Count;
            bool found = true;
            HighlightState stdHState, sectionHState;

            stdHState = sectionHState = HighlightState.Normal;
            // The first call after a reset stores the caller's plain attributes as the baseline
            // every later call restores.
            if (this.storeAttributes)
            {
                this.oldAtts = atts;
                this.storeAttributes = false;
            }
            // Negating turns a descending value-axis walk into an ascending one, matching the
            // negated and swapped bounds below.
            if (this.isValueAxis)
                pos = -pos;

            if (pos < this.calcpos)
            {
                found = false;
            }
            else
            {
                // A position still inside the current section returns early, leaving the
                // attributes from the earlier call in place.
                if (pos <= this.oldmax)
                    return this.currentSection;
                while (pos > this.oldmax)
                {
                    // With no further section, including an empty collection where recurs -1
                    // equals Count - 1, the position lies past every section.
                    if (this.recurs >= forEachCount - 1)
                    {
                        found = false;
                        break;
                    }
                    this.recurs++;
                    this.currentSection = this[this.recurs];
                    this.calcpos = this.isValueAxis ? -this.currentSection.To : this.currentSection.From;
                    double max = this.isValueAxis ? -this.currentSection.From : this.currentSection.To;
                    // The position falls in a gap before this section. recurs is stepped back so a
                    // later position re-reads the same section. calcpos keeps the section's start,
                    // so smaller positions fail at once.
                    if (pos < this.calcpos)
                    {
                        this.recurs--;
                        found = false;
                        break;
                    }
                    this.oldmax = max;
                }
            }

            // Objects made for the previous section are released and the caller's atts is put back
            // to the baseline before any override is applied.
            this.atts.Dispose();
            atts = this.oldAtts;
            // The short circuit on found keeps currentSection from being read when it is still
            // null after an empty scan.
            if (!found || !this.currentSection.Visible)
            {
                paint.m_gx.CurrentObject = axis;
                return null;
            }

            this.currentSection.GetHighlightStates(paint, out stdHState, out sectionHState);
            paint.m_gx.CurrentObject = this.currentSection;
            this.atts = new SectionAttributes();
            // Font and text color only apply to major marks, since only those carry labels.
            if (isMajor)
            {
                FontStyle fontStyle = this.currentSection.FontStyle;
                if (fontStyle != atts.font.Style)
                {
                    // Each new object goes into both the caller's atts and this.atts, so the next
                    // Dispose call reaches it.
                    atts.font = this.atts.font = new Font(atts.font.Name, atts.font.Size, fontStyle);
                }
                Color textColor = this.currentSection.TextColor;
                if (!textColor.IsEmpty)
                {
                    textColor = paint.GetHighlightColor(textColor, sectionHState);
                    atts.udt = this.atts.udt = new DrawText(atts.udt, textColor);
                }
            }

            GridLine grid = isMajor ? this.currentSection.Grids.Major : this.currentSection.Grids.Minor;
            // showGrid is always overwritten from the section's grid, so a hidden section grid
            // turns off the axis grid inside the section.
            atts.showGrid = grid.Visible;
            if (atts.showGrid)
            {
                atts.penGrid = this.atts.penGrid = grid.CreatePen(Color.Empty);
            }

            TickMark mark = isMajor ? this.currentSection.Grids.Major.TickMark : this.currentSection.Grids.Minor.TickMark;
            // TickMark.None means the section keeps the axis tick mark instead of hiding it.
            if (mark != TickMark.None)
            {
                atts.tickMark = mark;
            }

            // The interlace color is overridden only when the section's grid reports a color worth
            // serializing.
            if (this.currentSection.Grids.ShouldSerializeInterlacedColor())
            {
                atts.colorInterlaced = paint.GetHighlightColor(this.currentSection.Grids.InterlacedColor, stdHState);
                atts.interlaced = this.currentSection.Grids.Interlaced;
            }
            this.currentSection.FallBackUIObject = axis;
            return this.currentSection;
        }

        /// <summary>
        /// Ends a pass: releases the last section's objects and hands back the caller's baseline
        /// attributes.
        /// </summary>
        internal void ReleaseAttributes(ref SectionAttributes atts)
        {
            this.atts.Dispose();
            atts = this.oldAtts;
        }

        public AxisSection this[int index]
        {
            get
            {
                return (AxisSection) base[index];
            }
        }

        [Browsable(false),
         EditorBrowsable(EditorBrowsableState.Never),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Axis Axis
        {
            get
            {
                return this.axis;
            }
            // Changing the axis is pushed down to every section already in the collection.
            internal set
            {
                this.axis = value;
                foreach (AxisSection section in this)
                {
                    section.Axis = value;
                }
            }
        }

        public void AddRange(AxisSection[] items)
        {
            base.AddRange(items);
        }

        public void Add(AxisSection axisSection)
        {
            base.Add(axisSection);
        }

        public void Insert(int index, AxisSection axisSection)
        {
            base.Insert(index, axisSection);
        }

        public void CopyTo(AxisSection[] items, int index)
        {
            base.CopyTo(items, index);
        }

        public void Remove(AxisSection item)
        {
            base.Remove(item);
        }

        #region ILegendItemCollection Members

        bool ILegendItemCollection.ShowInLegend
        {
            get
            {
                return !(this.Count == 0);
            }
        }

        /// <summary>
        /// Counts sections whose text is not empty, using the cached count in LabelAwareCollection.
        /// </summary>
        int ILegendItemCollection.CountVisible()
        {
            return ((ILabelCollection) this).CountNotEmpty;
        }

        bool ILegendItemCollection.HasKeyLegends
        {
            get
            {
                return false;
            }
        }

        /// <exclude/>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        bool ILegendItemCollection.DrawLine(PaintMarkBase paintBase)
        {
            return false;
        }

        /// <exclude/>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        void ILegendItemCollection.BeforeLoop(PaintMarkBase paintBase, bool reversedOrder, bool inverted, ref bool xInverted)
        {
            // Example with three sections in reversed order: first 2, last 0, sign -1, current 3,
            // so NextItem yields 2, 1, 0. An empty collection gives current equal to last, so
            // NextItem stops at once.
            paintBase.m_firstSeries = 0;
            paintBase.m_lastSeries = this.Count - 1;
            if (reversedOrder)
            {
                AdornmentPainter.Swap(ref paintBase.m_firstSeries, ref paintBase.m_lastSeries);
            }
            paintBase.m_seriesSign = reversedOrder ? -1 : 1;
            paintBase.m_currentSeries = paintBase.m_firstSeries - paintBase.m_seriesSign;
        }

        void ILegendItemCollection.AfterLoop(PaintMarkBase paintBase)
        {
        }

        /// <exclude/>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        bool ILegendItemCollection.NextItem(PaintMarkBase paintBase, bool reversedOrder, out string itemText,
            out string itemSubText, out ILegendBoxItem item, out int intbyref)
        {
            itemText = null;
            itemSubText = null;
            item = null;
            intbyref = -1;
            // Stops after the last index in the walking direction set by BeforeLoop.
            if (paintBase.m_currentSeries == paintBase.m_lastSeries)
            {
                return false;
            }
            paintBase.m_currentSeries += paintBase.m_seriesSign;
            intbyref = paintBase.m_currentSeries;
            AxisSection section = this[paintBase.m_currentSeries];
            paintBase.m_attributesThis.markerShape = MarkerShape.Rect;
            // A fully transparent back color falls back to the text color, so the legend marker
            // stays visible.
            paintBase.m_attributesThis.color = section.BackColor;
            if (paintBase.m_attributesThis.color.A == 0)
            {
                paintBase.m_attributesThis.color = section.TextColor;
            }
            paintBase.m_attributesThis.flags |= AttributesFlags.NoBorders;
            if (paintBase.m_modeHighlight != Internal.Highlight.HighlightModes.None)
            {
                paintBase.DimOrHighlight(section.Series, section.Point, false);
            }
            paintBase.CreateGDIObjects(false);
            // The section text goes into itemSubText; itemText stays null.
            itemSubText = section.Text;
            item = section;
            return true;
        }

        /// <exclude/>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        Size ILegendItemCollection.GetTextExtent(IGraphicsEx g, Font font, out bool isSupported,
            out Size itemMarkSize)
        {
            itemMarkSize = Size.Empty;
            // Passing false for setItemTooLarge keeps the extent cache off, so every label is
            // measured again on each call.
            return ((ILabelCollection) this).GetTextExtent(g, font, false, out isSupported);
        }

        bool ILegendItemCollection.GetHighlightArgs(Chart chart, int legendItemIndex,
            Internal.Highlight.HighlightEventArgs hlArgs)
        {
            AxisSection axis = this[legendItemIndex];
            // The null argument is passed as is to the section's IsHighlight.
            return ((Internal.Highlight.IHighlightObject) axis).IsHighlight(chart, null, hlArgs);
        }

        ILabelCollection ILegendItemCollection.Labels
        {
            get
            {
                return this;
            }
        }

        #endregion
    }
}
