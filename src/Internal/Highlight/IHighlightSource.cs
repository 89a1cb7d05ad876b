using System.Drawing;

namespace DravoTec.NetIEClient.Internal.Highlight
{
  /// <summary>
  /// Abstract if element wants to dispatch highlight status
  /// while mouse is over-hover the region on its UI interface
  /// points can be multiple elements, multiple points or multiple paired elements
  /// </summary>
  public interface IHighlightSource
  {
    /// <summary>
    /// Tests the mouse point against the element and fills args for it.
    /// </summary>
    bool IsHighlight(Chart chart, Point ptMouse, Internal.Highlight.HighlightEventArgs args);
    void  ResetMouse();
  }
}
