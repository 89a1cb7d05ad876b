namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// A hyperlink as the container navigates it.
	/// </summary>
	public interface ILink
	{
		string FinalUrl { get; }
		string Target { get; }
		bool PostBack { get; }
		bool Reload { get; }
		bool IsEmpty { get; }
	}
}
