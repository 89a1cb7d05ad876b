/*
 * Declares a legend box item that also exposes its PointAttributes.
 */
namespace DravoTec.NetIEClient.Internal
{
  public interface ILegendItem : ILegendBoxItem
  {
    PointAttributes Attributes
    {
      get;
    }
  }
}
