namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// An object that saves (saving true) or loads its state through a persister.
	/// </summary>
	public interface IPersistable
	{
		void	Serialize(bool saving, IPersistBase persist);
	}
}
