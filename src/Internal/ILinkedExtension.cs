/*
 * Declares an object that holds a settable reference to a Chart.
 */
namespace DravoTec.NetIEClient.Internal
{
  public interface ILinkedExtension
  {
    Chart Chart
    {
      get;
      set;
    }
  }
}
