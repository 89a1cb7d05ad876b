/*
 * Specializes axis-value highlighting for one custom grid line, taking its axis, value, condition
 * and series from the line and hiding individual axis values. Grid lines are compared by
 * reference: this line is highlighted and every other line is dimmed. Every other item falls back
 * to the axis-based rules, and events carry the grid line.
 */
namespace DravoTec.NetIEClient.Internal.Highlight
{

    public sealed class CustomGridLineResolver : AxisValueResolver, IHighlightResolver
    {
        CustomGridLine gridLine;

        public CustomGridLineResolver(Chart chart, CustomGridLine gridLine)
            : base(chart, gridLine.Axis, gridLine.Value, gridLine.Highlight.Condition, false)
        {
            this.gridLine = gridLine;
        }

        #region IHighlightResolver Members

        HighlightState IHighlightResolver.GetState(HighlightType itemType, object item)
        {
            if (itemType == HighlightType.CustomGridLine)
            {
                if (item == gridLine)
                    return HighlightState.Highlighted;
                return HighlightState.Dimmed;
            }
            return base.GetState(itemType, item);
        }

        HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs()
        {
            return new HighlightingEventArgs(gridLine);
        }

        protected override int Series
        {
            get { return gridLine.Highlight.Series; }
        }

        #endregion
    }
}
