namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// The container that turns the URLs of Link objects into the URLs the host navigates to.
	/// </summary>
	public interface ILinkHost
	{
		string ResolveUrl(string url);
		/// <summary>
		/// Returns null when the host has no postback mechanism.
		/// </summary>
		string GetPostBackUrl(string args, bool javaScript);
		string GetCrossPostUrl(string url, string argument);
		bool HasUrls { get; set; }
		int GetExtensionIndex(object extension);
		string ExpandMacros(string text, IUIObject obj);
	}
}
