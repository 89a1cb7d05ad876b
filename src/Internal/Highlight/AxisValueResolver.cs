/*
 * Decides whether chart items are drawn highlighted, dimmed or normal relative to one axis and one
 * value on it. The constructor stores the axis, the value and the condition, reads the current
 * Shift key state, and looks up the axis's pane. GetState sorts items by type. Series points on a
 * matching axis are compared with the value through CheckDataValue, while axis labels, sections
 * and grid lines are judged by axis and pane. CanHighlight reports which item types take part and
 * fills an AxisValue with this resolver's axis and value. OnKey keeps the Shift state current so
 * the condition can be reversed.
 */
using System;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient.Internal.Highlight
{
    public class AxisValueResolver : IHighlightResolver
    {
        Axis axis;
        double axisValue;
        internal Chart chart;
        /// <summary>
        /// When true, a LessThan or GreaterThan condition is swapped before each comparison; set at
        /// construction and updated by OnKey.
        /// </summary>
        internal protected bool ShiftPressed;
        /// <summary>
        /// Kept as given and never modified; the Shift swap is applied afresh in each check.
        /// </summary>
        HighlightCondition shiftCondition;
        Pane pane;
        /// <summary>
        /// When false, individual axis values and axis sections are left Normal instead of being
        /// compared.
        /// </summary>
        bool showAxisValue;

        public AxisValueResolver(Chart chart, Axis axis, double value, HighlightCondition valuesTest, bool showAxisValue)
        {
            this.chart = chart;
            this.axis = axis;
            this.axisValue = value;
            this.shiftCondition = valuesTest;
            this.showAxisValue = showAxisValue;
            // Reading the keyboard here means a resolver created while Shift is held starts out
            // with the reversed condition.
            ShiftPressed = (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) != 0;
            this.pane = this.axis.GetPane();
        }

        public override bool Equals(object obj)
        {
            AxisValueResolver resolver = obj as AxisValueResolver;
            if (resolver == null)
                return false;
            // Shift state is part of equality, so the same axis value with and without Shift held
            // compares unequal.
            if (axis == resolver.axis && axisValue == resolver.axisValue)
                return ShiftPressed == resolver.ShiftPressed;
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Swaps LessThan and GreaterThan; any other condition, including All, is returned
        /// unchanged.
        /// </summary>
        private static HighlightCondition FixCondition(HighlightCondition condition)
        {
            switch (condition)
            {
                case HighlightCondition.LessThan:
                    return HighlightCondition.GreaterThan;
                case HighlightCondition.GreaterThan:
                    return HighlightCondition.LessThan;
            };
            return condition;
        }

        /// <summary>
        /// Equal values always count as Highlighted. GreaterThan dims values below axisValue, and
        /// any other condition dims values above it. Example with axisValue 10 and GreaterThan: 12
        /// is highlighted and 8 dimmed; with Shift held the condition becomes LessThan, so 12 is
        /// dimmed and 8 highlighted.
        /// </summary>
        protected virtual HighlightState CheckDataValue(double value)
        {
            HighlightCondition condition = shiftCondition;
            if (ShiftPressed)
                condition = FixCondition(condition);
            if (condition == HighlightCondition.GreaterThan)
            {
                if (value < this.axisValue)
                    return HighlightState.Dimmed;
            }
            else if (value > this.axisValue)
                return HighlightState.Dimmed;
            return HighlightState.Highlighted;
        }

        public virtual HighlightState GetState(HighlightType itemType, object item)
        {
            switch (itemType)
            {
                case HighlightType.Series:
                case HighlightType.SeriesPoint:
                    {
                        // Both Series and SeriesPoint items must be SeriesPointInfo, or this cast
                        // throws.
                        SeriesPointInfo seriesPointInfo = (SeriesPointInfo)item;
                        int series = seriesPointInfo.Series;
                        // A negative series index is not a real series, so it is left Normal.
                        if (series < 0)
                            return HighlightState.Normal;
                        // When a subclass fixes one series, every other series is dimmed before
                        // any axis test.
                        if (Series >= 0 && series != Series)
                            return HighlightState.Dimmed;
                        SeriesAttributes attrs = this.chart.Series[series];
                        // Series in another pane are left alone; this test is skipped when the
                        // axis has no pane.
                        if (this.pane != null && this.pane != attrs.Pane)
                            return HighlightState.Normal;
                        Axis xAxis;
                        IDataArray array;
                        // The axis orientation chooses which of the series' axes to match and
                        // which data array to read values from.
                        if (axis.IsY())
                        {
                            xAxis = attrs.AxisY;
                            array = chart.Data.Y;
                        }
                        else
                        {
                            xAxis = attrs.AxisX;
                            array = chart.Data.X;
                        }

                        // A series that is plotted against a different axis of the same
                        // orientation is dimmed.
                        if (xAxis != axis)
                            return HighlightState.Dimmed;
                        if (!array.HasData)
                            return HighlightState.Normal;
                        // All never compares values; it only separates matching axes from
                        // others.
                        if (this.shiftCondition == HighlightCondition.All)
                            return HighlightState.Normal;
                        // A whole series stops here as Normal; only single points go on to the
                        // value comparison.
                        if (itemType != HighlightType.SeriesPoint)
                            return HighlightState.Normal;

                        int index = seriesPointInfo.Point;
                        // A point with a negative index is highlighted without any comparison.
                        if (index < 0)
                            return HighlightState.Highlighted;
                        HighlightState state = CheckDataValue(array[series, index]);
                        // A segment between connected markers stays highlighted only if the next
                        // point passes too; past the last point the first result stands. Example
                        // with GreaterThan 10 and points 12 then 8: 12 passes, 8 fails, so the
                        // segment is dimmed.
                        if (seriesPointInfo.InBetween && seriesPointInfo.ConnectedMarkers && state == HighlightState.Highlighted)
                        {
                            int next = index + 1;
                            if (next < this.chart.Data.Points)
                                state = CheckDataValue(array[series, next]);
                        }
                        return state;
                    }
                case HighlightType.Point:
                case HighlightType.Attributes:
                    return HighlightState.Normal;
                case HighlightType.Axis:
                case HighlightType.AxisValue:
                    {
                        AxisValue av = (AxisValue)item;
                        Axis xAxis = av.Axis;
                        // Axes of the other orientation or in another pane are Normal; other axes
                        // of the same orientation and pane are Dimmed.
                        if (xAxis != axis)
                        {
                            if (axis.IsY() != xAxis.IsY())
                                return HighlightState.Normal;
                            if (axis.GetPane() != xAxis.GetPane())
                                return HighlightState.Normal;
                            return HighlightState.Dimmed;
                        }
                        // The matching Axis item itself is highlighted; its values are highlighted
                        // only on exact equality with axisValue and only when showAxisValue is
                        // set.
                        if (itemType != HighlightType.AxisValue)
                            return HighlightState.Highlighted;
                        if (!showAxisValue)
                            return HighlightState.Normal;
                        if (av.Value == axisValue)
                            return HighlightState.Highlighted;
                        return HighlightState.Dimmed;
                    }
                case HighlightType.AxisSection:
                    // Sections are dimmed only when axis values are shown, so the value stands
                    // out.
                    if (showAxisValue)
                        return HighlightState.Dimmed;
                    return HighlightState.Normal;
                case HighlightType.AxisSectionText:
                    {
                        AxisSectionTest ast = (AxisSectionTest)item;
                        if (ast.Axis == axis)
                            return HighlightState.Normal;
                        return HighlightState.Dimmed;
                    }
                case HighlightType.CustomGridLine:
                    {
                        CustomGridLine cgl = (CustomGridLine)item;
                        // Custom grid lines on this axis's pane are dimmed, and those elsewhere
                        // stay Normal.
                        if (cgl.Axis.GetPane() == axis.GetPane())
                            return HighlightState.Dimmed;
                        return HighlightState.Normal;
                    }
                default:
                    return HighlightState.Normal;
            }
        }

        /// <summary>
        /// -1 means no fixed series; subclasses override this to limit highlighting to one series.
        /// </summary>
        protected virtual int Series
        {
            get { return -1; }
        }

        public Highlightable CanHighlight(HighlightType itemType, object item)
        {
            switch (itemType)
            {

                case HighlightType.Series:
                    // Whole series can be highlighted only for All or when a series is fixed;
                    // otherwise highlighting is decided per point.
                    if (this.shiftCondition == HighlightCondition.All || Series >= 0)
                        return Highlightable.Yes | Highlightable.Unknown;
                    break;
                case HighlightType.SeriesPoint:
                    if (this.shiftCondition != HighlightCondition.All)
                        return Highlightable.Yes | Highlightable.Unknown;
                    break;
                case HighlightType.AxisValue:
                case HighlightType.Axis:
                    // Axis always qualifies, and AxisValue only when showAxisValue is set. The
                    // item must be an AxisValue in both cases, and it is filled with this
                    // resolver's axis and value as a side effect.
                    if (itemType == HighlightType.Axis || this.showAxisValue)
                    {
                        AxisValue av = (AxisValue)item;
                        av.Axis = axis;
                        av.Value = axisValue;
                        return Highlightable.Yes;
                    }
                    break;
                            
            }
            return Highlightable.No;
        }

        #region IHighlightResolver Members

        bool IHighlightResolver.OnKey(bool down, System.Windows.Forms.KeyEventArgs args)
        {
            // A Shift change matters only when the condition is directional; for All the state
            // is left untouched and false means no refresh is needed.
            if (this.ShiftPressed != args.Shift)
            {
                // FixCondition changes only LessThan and GreaterThan, so this test checks whether
                // the condition is directional.
                if (this.shiftCondition != FixCondition(this.shiftCondition))
                {
                    this.ShiftPressed = args.Shift;
                    return true;
                }
            }
            return false;
        }

        HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs()
        {
            // The event carries the axis being highlighted.
            return new HighlightingEventArgs(axis);
        }
        #endregion
    }
}
