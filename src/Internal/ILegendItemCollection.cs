/*
 * Declares a legend item source. NextItem returns a bool and hands back key text, legend text,
 * item and index through out parameters, and BeforeLoop and AfterLoop are declared beside it.
 * Further members cover visibility, labels, text extents and highlight arguments.
 */
using System.Drawing;

namespace DravoTec.NetIEClient.Internal
{
  public interface ILegendItemCollection : ILegendBoxItemCollection
  {
    bool ShowInLegend
    {
      get;
    }
    bool HasKeyLegends
    {
      get;
    }
    ILabelCollection Labels
    {
      get;
    }
    int CountVisible();

    bool DrawLine(PaintMarkBase pms);
    bool NextItem(PaintMarkBase pms, bool includeHidden, out string keyText, out string legendText, out ILegendBoxItem item, out int itemIndex);
    /// <summary>
    /// continousMarker is passed by ref, so BeforeLoop can change the caller's value.
    /// </summary>
    void BeforeLoop(PaintMarkBase pms, bool inverted, bool currentViewOnly, ref bool continousMarker);
    void AfterLoop(PaintMarkBase pms);
    bool GetHighlightArgs(Chart chart, int item, DravoTec.NetIEClient.Internal.Highlight.HighlightEventArgs args);
    Size GetTextExtent(IGraphicsEx gx, Font font, out bool freshSize, out Size sizeKey);
  }
}
