namespace DravoTec.NetIEClient.Internal.Highlight
{
  /// <summary>
  /// Interface that should be implemented for object<br/>
  /// can be highlighted directly by its internal reference<br/>
  /// this interface is used by ChartManager<br/>
  /// </summary>
  public interface IHighlightObject
  {
    /// <summary>
    /// handles http navigation requests<br/>
    /// </summary>
    /// <param name="chart">
    /// The chart owner object of specified by highlightElement part<br/>
    /// instance usually helps to retrieve settings like target<br/>
    /// usefull if single highlightElement classs is used for many chart instances at same time
    /// </param>
    /// <param name="contextData">
    /// The unique instance-specific part of highlight unique element<br/>
    /// It can be IElement-based or any othe intance<br/>
    /// sample: IPane, ISegment or customized part
    /// </param>
    /// <param name="args">
    /// Arguments of the Highlight request
    /// </param>
    bool IsHighlight(Chart chart, object contextData, Internal.Highlight.HighlightEventArgs args);
  }
}
