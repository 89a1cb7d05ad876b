namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// The strings an IUIObject gives through GetString. Identity is the element's key for
	/// links and post-backs (as "P,series,point" or "X,index", one letter of Link.ClientCodes
	/// first).
	/// </summary>
	public enum UIString
	{
		Text,
		Identity,
		ToolTip
	}
}
