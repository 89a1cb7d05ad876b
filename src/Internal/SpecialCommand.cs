/*
 * Declares special command identifiers; Toolbars, value 0, is the only one.
 */
namespace DravoTec.NetIEClient.Internal
{
  public enum SpecialCommand
  {
    Toolbars = 0,
  }
}
