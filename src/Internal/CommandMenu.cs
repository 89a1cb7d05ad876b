namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// Context menus, as returned by IUIObject.GetCommandMenu: the position of the menu command
	/// in the command collection, which is its id less CommandId.FirstPredefined.
	/// </summary>
	public enum CommandMenu
	{
		Series = CommandId.ContextMenuSeries - CommandId.FirstPredefined
	}
}
