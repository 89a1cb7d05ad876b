/*
 * Handles the chart axis's scroll range, its embedded scroll bar, how large its labels can get,
 * and how the axis responds to the menu and mouse. The layout helpers compare the visible pixel
 * length with the scaled data span from dataMin to baseValue. From that they decide whether
 * scrolling applies, how many labels fall outside the view, and where minPixel and maxPixel snap
 * to minor steps. SetupScrollBar creates embeddedScrollBar, which PaintAxis and the tracking
 * members then use directly. The explicit interface members drive context-menu state, command
 * dispatch, hit testing, tooltip text and highlighting, sharing the isHitTarget and hitContext
 * fields.
 */
namespace DravoTec.NetIEClient
{
    using DravoTec.NetIEClient.Internal;
    using DravoTec.NetIEClient.Internal.Highlight;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;


    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, IScrollBarContainer, IUIObjPaint, IUIObjectTrack, IHighlightObject, IRequiresAmbient, IRequiresIndex, IDisposable
    {
        internal const int DefaultSize = 40;
        internal const int TickLength = 6;
        private const int MinSteps = 1;
        private const int MaxLabels = 100;
        private const int GridSpacing = 4;
        private const double ScaleFactor = 1.5;
        private bool isVertical;
        private int axisIndex;
        private AmbientFont ambientFont;
        private Line axisLine;
        private AxisPosition axisPosition;
        private int separation;
        private bool isDirty;
        private RepaintFlags repaintFlags;
        private AxisStyles styles;
        private double minValue;
        private double maxValue;
        private double dataMin;
        private double baseValue;
        private double minPixel;
        private double maxPixel;
        private double pixelsPerUnit;
        private double pixelsPerUnit2;
        private double logBase;
        private IScaleCalculator axisScale;
        private double step;
        private double minorStep;
        private double minStep;
        private double[] customSteps;
        /// <summary>
        /// Zero means ShowsScrollBar reports no bar; the value is also handed to the scroll bar's
        /// Initialize.
        /// </summary>
        private int scrollLength;
        private int scrollBarPosition;
        private EmbeddedScrollBar embeddedScrollBar;
        private bool isScrolling;
        private double labelSpacing;
        private ValueFormat labelsFormat;
        private ValueFormat customValueFormat;
        private double labelInterval;
        private double axisOffset;

        // Fields
        private int firstLabel;
        /// <summary>
        /// The AxisVertical command toggles this between 0 and 90, and the menu check mark shows
        /// whether it equals 90.
        /// </summary>
        private short labelAngle;
        private double heightScale;
        private int maxSizePercentage;
        private StringTrimming labelTrimming;
        private Title title;
        private ILabelCollection keyLabelCollection;
        private ILabelCollection labelCollection;
        private AxisSectionCollection sections;
        private CustomGridLineCollection customGridLines;
        private int bottomPadding;
        private int endMargin;
        private Rectangle bounds;
        /// <summary>
        /// While set, the axis reports a scroll-bar hit, accepts mouse tracking and declines
        /// highlighting; EndMouseTrack clears it.
        /// </summary>
        private bool isHitTarget;
        /// <summary>
        /// Axis value under the pointer, or NaN. It is used to pick a label for tooltip text and is
        /// returned as the hit context data.
        /// </summary>
        private double hitContext;

        /// <summary>
        /// While the scroll range is active, caps limit at the number of units that fit in length
        /// pixels; otherwise limit comes back unchanged. Example: length 300 with a converted scale
        /// of 30 gives 10, so a limit of 25 becomes 10 while a limit of 8 stays 8.
        /// </summary>
        private double AdjustLimit(ScaleInfoBase scaleInfo, double limit, int length)
        {
            if (this.IsScrollRangeActive(scaleInfo))
            {
                double physical = scaleInfo.LogicalToPhysical(this.pixelsPerUnit2);
                double scaled = ((double)length) / physical;
                if (scaled < limit)
                {
                    limit = scaled;
                }
            }
            return limit;
        }

        /// <summary>
        /// Counts the label steps of data that lie beyond the visible length. It takes the
        /// log-adjusted data span, subtracts the units that fit in length, divides by labelStep,
        /// passes the result through GeometryMath.RoundUp and clamps it at zero. Example: span 50,
        /// 300 pixels at a scale of 10 (30 units visible) and labelStep 5 give (50-30)/5 = 4.
        /// Returns 0 when scrolling is inactive or labelStep is zero, which also avoids dividing by
        /// zero.
        /// </summary>
        private int CalculateLabelCount(ScaleInfoBase scaleInfo, int length, double labelStep)
        {
            int count = 0;
            if (this.IsScrollRangeActive(scaleInfo))
            {
                double range = Math.Abs((double)(this.ToLogScale(this.baseValue) - this.ToLogScale(this.dataMin)));
                if (labelStep != 0.0)
                {
                    double physical = scaleInfo.LogicalToPhysical(this.pixelsPerUnit2);
                    count = (int)GeometryMath.RoundUp((range - (((double)length) / physical)) / labelStep);
                    count = Math.Max(count, 0);
                }
            }
            return count;
        }

        private bool ShowsScrollBar(ScaleInfoBase scaleInfo)
        {
            // No bar is shown when printing or when the chart lacks the ScrollBars style;
            // otherwise a nonzero scrollLength is required.
            if (scaleInfo.IsPrinting || !scaleInfo.IsStyle(ChartStyles.ScrollBars))
            {
                return false;
            }
            return (this.scrollLength != 0);
        }

        private void SetupScrollBar(ScaleInfoBase scaleInfo, int length)
        {
            // The bar is created on the first setup and then reused, so its object and state carry
            // over between layouts.
            if (this.embeddedScrollBar == null)
            {
                this.embeddedScrollBar = new EmbeddedScrollBar(this);
            }
            EmbeddedScrollBar.Flags flags = EmbeddedScrollBar.Flags.DrawBox;
            if (this.IsHorizontal(scaleInfo))
            {
                flags |= EmbeddedScrollBar.Flags.Horz;
            }
            this.embeddedScrollBar.Position = this.scrollBarPosition;
            // The second argument is the pixel span per data unit, (maxPixel - minPixel) /
            // (baseValue - dataMin); for example a 200-pixel span over 20 units gives 10.
            this.embeddedScrollBar.Initialize(length, ((this.maxPixel - this.minPixel) / (this.baseValue - this.dataMin)), this.scrollLength, flags);
        }

        /// <summary>
        /// Places the embedded scroll bar as an 8-pixel strip beside the axis line and paints it.
        /// It relies on SetupScrollBar having already created embeddedScrollBar.
        /// </summary>
        private void PaintAxis(SeriesPaintMark paintMark, Rectangle rect, ref AxisPaintInfo paintInfo)
        {
            ScaleInfoBase m_scaleInfo = paintMark.m_scaleInfo;
            // Trims padding from the axis length. Horizontally the start moves right by
            // bottomPadding; vertically the top moves down by endMargin. In both cases the length
            // shrinks by both amounts.
            if (m_scaleInfo.m_bHorizontal)
            {
                rect.X += this.bottomPadding;
                rect.Width -= this.bottomPadding + this.endMargin;
            }
            else
            {
                rect.Y += this.endMargin;
                rect.Height -= this.bottomPadding + this.endMargin;
            }

            int position = paintInfo.xyAxis;
            // With an embedded scroll bar, the strip shifts by the wall width: down for horizontal
            // axes and left for vertical ones.
            if (paintInfo.bEmbeddedScroll)
            {
                if (paintInfo.bHorz)
                {
                    position += paintInfo.nWall;
                }
                else
                {
                    position -= paintInfo.nWall;
                }
            }

            bool farSide = this.IsFarSide(m_scaleInfo);
            // On the far side, the rectangle is offset right and up by the depth displacement, and
            // the axis position moves by the same amount toward it.
            if (farSide)
            {
                rect.Offset(m_scaleInfo.m_zDesp, -m_scaleInfo.m_zDesp);
                if (paintInfo.bHorz)
                {
                    position -= m_scaleInfo.m_zDesp;
                }
                else
                {
                    position += m_scaleInfo.m_zDesp;
                }
            }

            Rectangle rectangle;
            // The strip sits one pixel off the axis position. For a horizontal axis it is below
            // the position on the far side and above it otherwise; for a vertical axis it is to
            // the left on the far side and to the right otherwise.
            if (paintInfo.bHorz)
            {
                if (farSide)
                {
                    rectangle = new Rectangle(rect.X, position + 1, rect.Width, 8);
                }
                else
                {
                    rectangle = new Rectangle(rect.X, position - 8 - 1, rect.Width, 8);
                }
            }
            else if (farSide)
            {
                rectangle = new Rectangle(position - 8 - 1, rect.Y, 8, rect.Height);
            }
            else
            {
                rectangle = new Rectangle(position + 1, rect.Y, 8, rect.Height);
            }

            Color backColor = ((IAmbientDisplay)base.Ambient).GetElementColor(ElementColor.Axis);
            // A fully transparent axis colour falls back to the ambient background colour for the
            // bar's fill.
            if (backColor.A == 0)
            {
                backColor = ((IAmbientDisplay)base.Ambient).GetElementColor(ElementColor.Background);
            }
            Color foreColor;
            // When an axis line object exists, its colour takes precedence over the ambient tick
            // colour.
            if (this.axisLine != null)
            {
                foreColor = this.axisLine.Color;
            }
            else
            {
                foreColor = ((IAmbientDisplay)base.Ambient).GetElementColor(ElementColor.Ticks);
            }
            this.embeddedScrollBar.Paint(paintMark.m_gx, backColor, foreColor, ref rectangle);
        }

        /// <summary>
        /// Estimates the largest label size for a date format by measuring a handful of sample
        /// dates instead of every value. A fixed sample date is formatted with en-US culture, and
        /// the characters in that text decide which variations get measured. Sizes combine as a
        /// per-dimension maximum, so the width and height may come from different samples.
        /// </summary>
        private System.Drawing.Size MeasureLabels(IGraphicsEx graphics, System.Drawing.Font font, ValueFormat format)
        {
            DateTime date = new DateTime(1970, 12, 21);
            DateTime widestDay = date;
            bool measureDays = false;
            System.Drawing.Size maxSize = this.MeasureLabel(graphics, font, DateConverter.ToOADate(date), 0.0, format);
            CultureInfo culture = new CultureInfo("en-US");
            string pattern = format.FormatDateTime(date, culture);
            System.Drawing.Size size;

            // If the sample text contains 'M', the six following days are measured too, covering
            // all seven weekdays. widestDay records the day that produced a new widest result.
            if (pattern.IndexOf('M') != -1)
            {
                measureDays = true;
                for (int i = 0; i < 6; i++)
                {
                    date = date.AddDays(1.0);
                    size = this.MeasureLabel(graphics, font, DateConverter.ToOADate(date), 0.0, format);
                    if (size.Width > maxSize.Width)
                    {
                        widestDay = date;
                    }
                    maxSize = new System.Drawing.Size(Math.Max(size.Width, maxSize.Width), Math.Max(size.Height, maxSize.Height));
                }
            }

            // Without 'D', the result so far is final. Otherwise every month is measured on
            // widestDay's day of month, which is at most 27, so each month accepts it.
            if (pattern.IndexOf('D') == -1)
            {
                return maxSize;
            }

            DateTime widestMonth = widestDay;
            for (int month = 1; month <= 12; month++)
            {
                date = new DateTime(widestDay.Year, month, widestDay.Day);
                size = this.MeasureLabel(graphics, font, DateConverter.ToOADate(date), 0.0, format);
                if (size.Width > maxSize.Width)
                {
                    widestMonth = date;
                }
                maxSize = new System.Drawing.Size(Math.Max(size.Width, maxSize.Width), Math.Max(size.Height, maxSize.Height));
            }

            if (!measureDays)
            {
                return maxSize;
            }

            // Looks for a date in the widest month, starting on the 12th and stepping up to seven
            // days, whose weekday matches widestDay. This measures the widest weekday and the
            // widest month together.
            date = new DateTime(1970, widestMonth.Month, 12);
            for (int i = 0; (i < 7) && (date.DayOfWeek != widestDay.DayOfWeek); i++)
            {
                date = date.AddDays(1.0);
            }
            size = this.MeasureLabel(graphics, font, DateConverter.ToOADate(date), 0.0, format);
            return new System.Drawing.Size(Math.Max(size.Width, maxSize.Width), Math.Max(size.Height, maxSize.Height));
        }

        private LabelCollection CreateLabels()
        {
            LabelCollection collection = new LabelCollection(base.Ambient);
            collection.UseData = true;
            return collection;
        }

        /// <summary>
        /// Aligns minPixel and maxPixel to multiples of the minor step counted from dataMin. A zero
        /// minor step leaves them untouched.
        /// </summary>
        private void ComputeRange()
        {
            double minor = Math.Abs(this.minorStep);
            if (minor == 0.0)
            {
                return;
            }
            // Log scales instead floor minPixel and ceil maxPixel, then clamp them inside the
            // log-scaled data limits.
            if (this.logBase != 0.0)
            {
                this.minPixel = Math.Max(this.ToLogScale(this.dataMin), Math.Floor(this.minPixel));
                this.maxPixel = Math.Min(this.ToLogScale(this.baseValue), Math.Ceiling(this.maxPixel));
                return;
            }
            // For an increasing range, minPixel rounds down and maxPixel rounds up, e.g. dataMin
            // 0, minor 5, 12 and 48 become 10 and 50. For a decreasing range the two roundings
            // swap.
            if (this.dataMin < this.baseValue)
            {
                this.minPixel = this.dataMin + (GeometryMath.RoundDown((this.minPixel - this.dataMin) / minor) * minor);
                this.maxPixel = this.dataMin + (GeometryMath.RoundUp((this.maxPixel - this.dataMin) / minor) * minor);
            }
            else
            {
                this.minPixel = this.dataMin + (GeometryMath.RoundUp((this.minPixel - this.dataMin) / minor) * minor);
                this.maxPixel = this.dataMin + (GeometryMath.RoundDown((this.maxPixel - this.dataMin) / minor) * minor);
            }
        }

        void IScrollBarContainer.UpdateScrollPosition(EmbeddedScrollBar scrollBar)
        {
            // The position is stored before the chart's user-scroll notification is raised, so
            // handlers read the new ScrollPosition.
            this.ScrollPosition = scrollBar.Position;
            ((Chart)base.Ambient).OnUserScroll(new AxisEventArgs(this));
        }

        void IUIObjPaint.GetPaintLocation(out object window, out Rectangle rect)
        {
            window = ((IContainerX)base.Ambient).Window;
            rect = this.bounds;
        }

        HitType IHitTestElement.HitType
        {
            get
            {
                // A scroll-bar hit is reported only while isHitTarget is set.
                if (!this.isHitTarget)
                {
                    return HitType.NoHit;
                }
                return HitType.IsAxisScrollBar;
            }
        }

        object IHitTestElement.ContextData
        {
            get
            {
                return this.hitContext;
            }
        }

        /// <summary>
        /// Syncs the context menu's check marks and enabled states with the current axis settings
        /// and adjusts its submenu list before returning a fixed value.
        /// </summary>
        int IUIObject.GetCommandMenu()
        {
            base.Ambient.GetCommand(CommandId.AxisGrid).Checked = this.Grids.Major.Visible;
            base.Ambient.GetCommand(CommandId.Axis2Levels).Checked = this.HasStyle(AxisStyles.Show2Levels);
            base.Ambient.GetCommand(CommandId.AxisVertical).Checked = this.labelAngle == 90;
            base.Ambient.GetCommand(CommandId.AxisInterlaced).Checked = this.Grids.Interlaced;

            ICommand command = base.Ambient.GetCommand(CommandId.EditTitle);
            // Title editing is disabled for rich-text titles.
            command.Enabled = (this.title == null) || !this.title.RichText;

            ICommand contextMenu = base.Ambient.GetCommand(CommandId.ContextMenuAxis);
            int index = contextMenu.SubCommands.IndexOf(0x7376);
            // A submenu entry is inserted two places before the end only when scrolling is enabled
            // and labels use a date format, and it is removed when that stops holding.
            bool showCompact = this.IsScrollEnabled() && this.labelsFormat.IsDate;
            // The commands collection ignores dirty tracking while the list changes, and its
            // earlier setting is restored afterwards.
            bool ignoreDirty = contextMenu.Commands.IgnoreDirty;
            contextMenu.Commands.IgnoreDirty = true;
            if (index < 0)
            {
                if (showCompact)
                {
                    contextMenu.SubCommands.Insert(contextMenu.SubCommands.Count - 2, 0x7376);
                }
            }
            else if (!showCompact)
            {
                contextMenu.SubCommands.RemoveAt(index);
            }
            contextMenu.Commands.IgnoreDirty = ignoreDirty;
            return 0x23;
        }

        void IUIObject.OnCommandEvent(object sender, CommandsEventArgs args, ref bool handled)
        {
            CommandId id = (CommandId)args.nID;
            // Most commands toggle one axis setting; ids not listed here go to the base class
            // handler.
            switch (id)
            {
                case CommandId.Options:
                    handled = false;
                    base.Ambient.ShowPropertiesDialog(this, 2);
                    return;

                case CommandId.EditTitle:
                    handled = false;
                    this.Title.RefreshTitle();
                    return;

                case CommandId.Font:
                    this.Font = AdornmentPainter.HandleFontDialog(this.Font, ref handled);
                    return;

                case CommandId.AxisInterlaced:
                    this.Grids.Interlaced = !this.Grids.Interlaced;
                    return;

                case CommandId.AxisVisible:
                    this.Visible = !this.Visible;
                    return;

                case CommandId.AxisShowLabels:
                    // Flips the HideText bit, so the command shows or hides the labels.
                    if ((this.Style & AxisStyles.HideText) != 0)
                    {
                        this.Style &= ~AxisStyles.HideText;
                    }
                    else
                    {
                        this.Style |= AxisStyles.HideText;
                    }
                    return;

                case CommandId.AxisVertical:
                    this.LabelAngle = (short)((this.LabelAngle == 0) ? 90 : 0);
                    return;

                case CommandId.Axis2Levels:
                    this.Staggered = !this.Staggered;
                    return;

                case CommandId.CompactDay:
                case CommandId.CompactMonth:
                case CommandId.CompactQuarter:
                case CommandId.CompactYear:
                    // The compact date commands are passed on through bContinue only under the
                    // same condition that places them in the menu.
                    if (this.IsScrollEnabled() && this.labelsFormat.IsDate)
                    {
                        args.bContinue = true;
                    }
                    return;

                default:
                    base.HandleCommand(sender, args);
                    return;
            }
        }

        string IUIObject.GetString(UIString kind)
        {
            switch (kind)
            {
                case UIString.Text:
                    {
                        // With a hit value and legends, the nearest label is chosen by taking the
                        // offset from dataMin in label intervals, adding 0.5 and rounding down.
                        // Example: dataMin 0, interval 2 and hit 5.2 give 2.6 + 0.5 = 3.1, index
                        // 3.
                        if (!double.IsNaN(this.hitContext) && this.HasLegends)
                        {
                            double offset = (this.hitContext - this.dataMin) / this.labelInterval;
                            int index = (int)GeometryMath.RoundDown(offset + 0.5);
                            return this.labelCollection[index];
                        }
                        if (this.title != null)
                        {
                            return this.title.Text;
                        }
                        IAmbient ambient = base.Ambient;
                        // Without a title, a table string chosen by orientation is returned.
                        return ambient.GetStringFromTable(this.isVertical ? "YAxis" : "XAxis");
                    }
                case UIString.Identity:
                    {
                        // The identity is "X,index" for X axes and "Y,pane,index" for Y axes,
                        // formatted with invariant culture.
                        AxisY axisY = this as AxisY;
                        if (axisY == null)
                        {
                            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", new object[] { 'X', this.axisIndex });
                        }
                        return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", new object[] { 'Y', axisY.Pane.Index, this.axisIndex });
                    }
            }
            // Any other string kind yields null.
            return null;
        }

        bool IUIObject.MouseTrack(int x, int y)
        {
            return this.isHitTarget;
        }

        /// <summary>
        /// The mouse-tracking calls forward to the embedded scroll bar.
        /// </summary>
        UITrackDirection IUIObjectTrack.BeginMouseTrack(int x, int y)
        {
            return this.embeddedScrollBar.BeginTrack(x, y);
        }

        void IUIObjectTrack.MouseTracking(int x, int y)
        {
            this.embeddedScrollBar.Track(x, y);
        }

        void IUIObjectTrack.EndMouseTrack(int x, int y)
        {
            this.embeddedScrollBar.EndTrack();
            // Clearing the flag ends the scroll-bar hit state once tracking stops.
            this.isHitTarget = false;
        }

        /// <summary>
        /// Decides what hovering or clicking the axis highlights. Nothing is highlighted while the
        /// scroll bar is the hit target. A pressed button yields an axis resolver; otherwise the
        /// hovered value selects either a single data point, on a scrolling axis, or a value
        /// condition.
        /// </summary>
        bool IHighlightObject.IsHighlight(Chart chart, object value, HighlightEventArgs args)
        {
            if (this.isHitTarget)
            {
                return false;
            }
            if (args.MouseButton != MouseButtons.None)
            {
                args.Resolver = new AxisResolver(this);
            }
            else
            {
                if (value == null)
                {
                    return false;
                }
                // The hover value arrives boxed and is unboxed as a double.
                double position = (double)value;
                if (this.IsScrollEnabledFor(base.Ambient.ScaleInfo.m_bUseXData))
                {
                    IGalleryType attributes = chart.GalleryAttributes as IGalleryType;
                    double min;
                    double max;
                    this.GetRange(out min, out max, true);
                    // The upper range bound is treated as the point count.
                    int count = (int)max;
                    // Connected galleries shift the position back by half a unit and drop one
                    // point from the count.
                    if ((attributes.GetProperties(0) & GalleryProp.Connected) != 0)
                    {
                        position -= 0.5;
                        count--;
                    }
                    // Example: position 3.2 rounds up to 4, giving point 3. Points outside 0 to
                    // count-1 produce no highlight.
                    int point = ((int)GeometryMath.RoundUp(position)) - 1;
                    if ((point < 0) || (point >= count))
                    {
                        return false;
                    }
                    args.Resolver = new SeriesPointResolver(chart, -1, point, null, true, true);
                }
                else
                {
                    HighlightCondition condition = HighlightCondition.All;
                    // With the HighlightValues style, highlighting covers only values greater than
                    // the hovered one instead of all.
                    if ((this.styles & AxisStyles.HighlightValues) != 0)
                    {
                        condition = HighlightCondition.GreaterThan;
                    }
                    args.Resolver = new AxisValueResolver(chart, this, position, condition, true);
                }
            }
            // Every successful highlight is flagged as immediate.
            args.Mode |= HighlightModes.Immediate;
            return true;
        }

    }
}
