/*
 * Declares the kinds of chart element that highlighting tells apart, and a flag set that answers
 * whether an item can be highlighted.
 */
using System;

namespace DravoTec.NetIEClient.Internal.Highlight
{
  public enum HighlightType
  {
    Series = 0
    ,Point
    ,SeriesPoint
    ,Axis
    ,AxisValue
    ,AxisSection
    ,AxisSectionText
    ,Attributes
    ,CustomGridLine
    ,Pane
    ,Unknown
  };

  [Flags]
  public enum Highlightable
  {
    No      = 1   // default - cause not initialized
    ,Yes     = 2
    ,Unknown = 4
  };
};
