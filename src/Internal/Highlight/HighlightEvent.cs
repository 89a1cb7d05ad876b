namespace DravoTec.NetIEClient.Internal.Highlight
{
  public enum HighlightEvent
  {
    Url = 0      // user is actually going to navigate to selected element
    ,UrlStatus  // just for putting element's URL into status bar
  };
}
