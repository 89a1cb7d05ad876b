/*
 * Declares an extension that attaches to an IContainerX, reports its info, adds commands and maps
 * a string argument list to a UI object.
 */
using System.Windows.Forms;

namespace DravoTec.NetIEClient.Internal
{
	public interface IExtensionX
	{
    bool Attach(IContainerX container);
    ExtensionInfo ExtensionInfo
    {
      get;
    }
    bool InitializeCommands(CommandCollection commands);
    IUIObject GetUIObjectFromString(string[] argList);
	}
}
