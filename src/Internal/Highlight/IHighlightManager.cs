/*
 * Declares the object that drives mouse-over highlighting. It takes mouse enter, move, hover and
 * leave calls from highlight sources and exposes the current mode. It raises Highlighted and
 * answers per-item state and highlightability queries through a resolver.
 */
using System.Windows.Forms;

namespace DravoTec.NetIEClient.Internal.Highlight
{
  public interface IHighlightManager
  {
    bool Enabled
    {
      get;
    }

    void OnMouseMove(int x, int y, IHighlightSource source);
    void OnMouseHover(object ctrl, IHighlightSource source);
    void OnMouseLeave(IHighlightSource source);
    void OnMouseEnter(IHighlightSource source);

    void HighlightItem(object sender, Internal.Highlight.HighlightEventArgs args);
    void Ignore(IHighlightSource source);
    void ClearHighlight(object sender);
    int Lock(int increment);
    void ApplyHighlight(AttributesBase result);

    IUIObject GetUIObject(Internal.Highlight.HighlightEventArgs args);
    void GenerateEvent(Internal.Highlight.HighlightEvent highlightEvent, IUIObject uiObject);

    Internal.Highlight.HighlightModes Mode
    {
      get;
    }

    event Internal.Highlight.HighlightEventHandler Highlighted;

    /// <summary>
    /// GetState and CanHighlight have the same signatures as the members of IHighlightResolver,
    /// which the Resolver property exposes.
    /// </summary>
    HighlightState GetState(Internal.Highlight.HighlightType itemType, object item);
    Internal.Highlight.Highlightable CanHighlight(Internal.Highlight.HighlightType itemType, object item);

    IHighlightResolver Resolver
    {
      get;
    }
    /// <summary>
    /// Displays a context menu of a extension object<br/>
    /// highlighted by mouse click at specified coordinates
    /// </summary>
    void ShowHighlightedObject(IHitTestElement context, MouseButtons button);
  }
}
