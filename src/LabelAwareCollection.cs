/*
 * Base for collections whose items are ITextSource labels. It keeps two lazy caches for the legend
 * and layout code: the number of non-empty labels, and the largest label width and height with the
 * indices of the labels that set them. UpdateText updates both caches as one label changes and
 * asks the ambient chart to repaint. RemoveAt, Clear, deserialization and a FastLegends ambient
 * each reset the caches, so the next query measures all labels again.
 */
namespace DravoTec.NetIEClient
{
    using System;
    using System.Drawing;
    using System.Diagnostics.CodeAnalysis;

    using DravoTec.NetIEClient.Internal;

    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public abstract class LabelAwareCollection : RequiresAmbientCollection, IRequiresAmbient, IPersistable,
        ILabelCollection, ICaptionSetter
    {
        /// <summary>
        /// True when calculateExtentsMaxSZ and the two largest indices are still valid for
        /// calculateExtentsFont.
        /// </summary>
        private bool calculateExtents;
        private bool calculatedNotEmptyStrings;
        private int indexLargestLabelWidth;
        private int indexLargestLabelHeight;
        private Size calculateExtentsMaxSZ;
        private int countNotEmptyStrings;
        private Font calculateExtentsFont;

        protected LabelAwareCollection(bool supportPosition, RepaintFlags repaintFlags) :
            this(null, supportPosition, repaintFlags)
        {
        }

        /// <summary>
        /// Caches start empty, and an ambient given at construction is told to rebuild its legend
        /// box.
        /// </summary>
        protected LabelAwareCollection(IAmbient ambient, bool supportPosition, RepaintFlags repaintFlags) :
            base(ambient, supportPosition, repaintFlags)
        {
            this.ClearCount();
            if (ambient != null)
                ambient.ReloadLegendBox();
        }

        void IRequiresAmbient.SetAmbient(IAmbient ambient)
        {
            base.SetAmbient(ambient);
            // Under FastLegends the caches are dropped when the collection moves to a new ambient,
            // since sizes measured for the old one may not hold.
            if (ambient.ScaleInfo.IsStyle(ChartStyles.FastLegends))
            {
                ReloadAmbientStates();
            }
            ambient.ReloadLegendBox();
        }

        void IPersistable.Serialize(bool isSaving, IPersistBase persistBase)
        {
            Serialize(isSaving);
        }

        /// <summary>
        /// After loading, the labels may have changed without UpdateText, so both caches are
        /// dropped.
        /// </summary>
        protected void Serialize(bool saving)
        {
            if (!saving)
                ReloadAmbientStates();
        }

        int ILabelCollection.CountNotEmpty
        {
            get
            {
                // The count is built on first use and then kept current by UpdateText.
                if (!calculatedNotEmptyStrings)
                {
                    CalcNotEmptyStrings();
                }
                return this.countNotEmptyStrings;
            }
        }

        bool ILabelCollection.IsEmpty
        {
            get
            {
                return this.Count == 0;
            }
        }

        void ILabelCollection.Clear()
        {
            ClearCount();
        }

        Size ILabelCollection.GetTextExtent(IGraphicsEx g, Font font, bool setItemTooLarge, out bool isSupported)
        {
            // With a valid cache and a new font or printing, only the two remembered largest
            // labels are measured again instead of the whole collection. A cache hit with the same
            // font returns the cached size with isSupported false.
            if (this.calculateExtents && ((font != this.calculateExtentsFont) || Ambient.ScaleInfo.IsPrinting) && (g != null))
            {
                ILabelCollection labels = this;
                SizeF ef = g.MeasureString(labels[this.indexLargestLabelWidth], font);
                int width = (int) ef.Width;
                SizeF ef2 = g.MeasureString(labels[this.indexLargestLabelHeight], font);
                int height = (int) ef2.Height;
                isSupported = true;
                return new Size(width, height);
            }
            isSupported = false;
            // A full measure runs only when no cache is valid. It is kept for later calls only if
            // the caller passes setItemTooLarge.
            if (!this.calculateExtents)
            {
                CalculateLargestStringHelper(g, font);
                isSupported = true;
                if (setItemTooLarge)
                {
                    calculateExtents = true;
                    this.calculateExtentsFont = font;
                }
            }
            return this.calculateExtentsMaxSZ;
        }

        string ILabelCollection.this[int i]
        {
            get
            {
                return ((ITextSource)this[i]).Text;
            }
            set
            {
                ((ITextSource)this[i]).Text = value;
            }
        }

        /// <summary>
        /// Only marks the caches stale; the stored values stay until the next full measure.
        /// </summary>
        private void ReloadAmbientStates()
        {
            this.calculateExtents = false;
            this.calculatedNotEmptyStrings = false;
        }

        /// <summary>
        /// Keeps the first label with the strictly largest width and height, so ties keep the lower
        /// index.
        /// </summary>
        private void CalculateLargestStringHelper(IGraphicsEx g, Font font)
        {
            this.calculateExtentsMaxSZ = new Size(0, 0);
            ILabelCollection labels = this;
            int count = this.Count;
            for (int i = 0; i < count; i++)
            {
                Size size = g.MeasureString(labels[i], font).ToSize();
                if (size.Width > this.calculateExtentsMaxSZ.Width)
                {
                    this.calculateExtentsMaxSZ.Width = size.Width;
                    this.indexLargestLabelWidth = i;
                }
                if (size.Height > this.calculateExtentsMaxSZ.Height)
                {
                    this.calculateExtentsMaxSZ.Height = size.Height;
                    this.indexLargestLabelHeight = i;
                }
            }
        }

        private void CalcNotEmptyStrings()
        {
            calculatedNotEmptyStrings = true;
            this.countNotEmptyStrings = 0;
            ILabelCollection labels = this;
            for (int i = 0; i < this.Count; i++)
            {
                string str = labels[i];
                if (!string.IsNullOrEmpty(str))
                {
                    this.countNotEmptyStrings++;
                }
            }
        }

        /// <summary>
        /// Unlike ReloadAmbientStates, this also zeroes the stored count, sizes and indices.
        /// </summary>
        protected void ClearCount()
        {
            this.calculateExtents = false;
            this.calculatedNotEmptyStrings = false;
            this.indexLargestLabelWidth = this.indexLargestLabelHeight = 0;
            this.countNotEmptyStrings = 0;
            this.calculateExtentsMaxSZ = new Size(0, 0);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected void UpdateText(int index, string text)
        {
            int count = this.Count;
            ILabelCollection labels = this;
            string oldText = ((index >= 0) && (index < count)) ? labels[index] : string.Empty;
            if (oldText == null)
                oldText = string.Empty;
            if (text == null)
                text = string.Empty;

            bool changed = false;
            if (this.calculatedNotEmptyStrings)
            {
                bool wasEmpty = oldText.Length == 0;
                bool isEmpty = text.Length == 0;
                // Example: "" to "Q1" raises the non-empty count by one; "Q1" to "" lowers it;
                // text to text leaves it.
                if (wasEmpty && !isEmpty)
                {
                    changed = true;
                    this.countNotEmptyStrings++;
                }
                else if (!wasEmpty && isEmpty)
                {
                    changed = true;
                    this.countNotEmptyStrings--;
                }
            }

            if (!this.calculateExtents)
            {
                changed = true;
            }
            else
            {
                Size size = Size.Empty;
                Size size2 = Size.Empty;
                IGraphicsEx ex = AdornmentPainter.CreateGraphics(this.Ambient);
                try
                {
                    // Old and new text are measured in the cached font so they can be compared
                    // with the cached maximum.
                    SizeF ef = ex.MeasureString(oldText, this.calculateExtentsFont);
                    size = ef.ToSize();
                    SizeF ef2 = ex.MeasureString(text, this.calculateExtentsFont);
                    size2 = ef2.ToSize();
                }
                catch
                {
                    // Any measuring failure drops the extent cache instead of leaving a size that
                    // may be wrong.
                    this.calculateExtents = false;
                }
                finally
                {
                    ((IDisposable) ex).Dispose();
                }
                // If the widest label shrinks or keeps its width, the new maximum is unknown
                // without a full measure. Example: max 80, old 80, new 60 drops the cache.
                if (!this.calculateExtents ||
                    ((size2.Width <= size.Width) && (size.Width == this.calculateExtentsMaxSZ.Width)))
                {
                    this.calculateExtents = false;
                    changed = true;
                }
                else
                {
                    // A label that grows past the maximum becomes the new largest, so the cache
                    // stays valid without a full measure.
                    if (size2.Width > this.calculateExtentsMaxSZ.Width)
                    {
                        this.calculateExtentsMaxSZ.Width = size2.Width;
                        this.indexLargestLabelWidth = index;
                        changed = true;
                    }
                    if (size2.Height > this.calculateExtentsMaxSZ.Height)
                    {
                        this.calculateExtentsMaxSZ.Height = size2.Height;
                        this.indexLargestLabelHeight = index;
                        changed = true;
                    }
                }
            }

            // With no ambient, or when the NoLegInvalidate style is set, the caches are updated
            // but nothing is repainted.
            if ((this.Ambient == null) || Ambient.ScaleInfo.IsStyle(ChartStyles.NoLegInvalidate))
                return;

            RepaintFlags flags = RepaintFlags.RepaintAxesAndLegend;
            if (changed)
            {
                flags |= RepaintFlags.InvalidateLayout
                    |
                    RepaintFlags.InvalidateLegend |
                    RepaintFlags.RepaintAxesAndLegend;

                // count is taken before the change, so zero means the first label is being added
                // to an empty collection.
                bool needForceInvalidateLegendBox = (count == 0);   // when adding the first label back

                if (needForceInvalidateLegendBox)
                {
                    flags |= RepaintFlags.ForceInvalidateLegendBox;
                }
            }
            Ambient.Repaint(flags);
        }

        void ICaptionSetter.SetCaption(int index, string text)
        {
            this.UpdateText(index, text);
        }

        protected override void PrepareItemBeforeAdding(object item, int index)
        {
            base.PrepareItemBeforeAdding(item, index);
            ITextSource label = (ITextSource) item;
            label.SetSource(this);
            // Each new label passes through UpdateText, so the caches and legend see its text on
            // arrival.
            this.UpdateText(index, label.Text);
        }

        public override void RemoveAt(int index)
        {
            // The removed label is first reported as becoming empty while it can still be read,
            // which lowers the non-empty count.
            this.UpdateText(index, string.Empty);
            base.RemoveAt(index);
            if (this.calculateExtents)
            {
                // Removing a label that set the maximum drops the cache. Labels above it shift
                // down by one; for example, a largest index of 4 becomes 3 after removing index 2.
                if ((index == this.indexLargestLabelWidth) || (index == this.indexLargestLabelHeight))
                    this.calculateExtents = false;
                if (index < this.indexLargestLabelWidth)
                    this.indexLargestLabelWidth--;
                if (index < this.indexLargestLabelHeight)
                    this.indexLargestLabelHeight--;
            }
        }

        /// <summary>
        /// The base clears the items first, then every cached value is reset to empty.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            this.ClearCount();
        }
    }
}
