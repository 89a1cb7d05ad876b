namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// What a CommandsEventArgs asks for. Execute (0) runs the command; GetCount asks for the
	/// number of items of a virtual list in nID2, GetSize for its columns and rows in size.
	/// </summary>
	public enum CommandEventNotify
	{
		Execute = 0,
		GetCount,
		GetSize
	}
}
