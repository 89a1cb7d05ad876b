using System.Windows.Forms;

namespace DravoTec.NetIEClient.Internal.Highlight
{
  /// <summary>
  /// overridable interface that is responsible for processing keyboard presses<br/>
  /// and converting them to items/events to realize as Highlight state<br/>
  /// it let's specialized highlighting customization
  /// </summary>
  public interface IHighlightResolver
  {
    /// <summary>
    /// The resolver makes the state and highlightability decisions that the manager exposes with
    /// the same signatures.
    /// </summary>
    HighlightState GetState(Internal.Highlight.HighlightType itemType, object item);
    Internal.Highlight.Highlightable CanHighlight(Internal.Highlight.HighlightType itemType, object item);

    /// <summary>
    /// Processes key-press event with aim to convert it to one highlight<br/>
    /// state in interest of library
    /// </summary>
    bool OnKey(bool down, KeyEventArgs args);

    /// <summary>
    /// Extracts attributes of how process highlighting<br/>
    /// as highlight state hilighter or url-navigatio
    /// </summary>
    HighlightingEventArgs GetHighlightingEventArgs();
  }
}
