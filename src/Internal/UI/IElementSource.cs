/*
 * Declares an internal source that supplies CommandTabPage elements for a given OptionsDialog.
 */
namespace DravoTec.NetIEClient.Internal.UI
{
  internal interface IElementSource
  {
    CommandTabPage[] GetElements(OptionsDialog dialog);
  }
}
