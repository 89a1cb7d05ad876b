namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// Whenever an object should require an ambient. The store operation
  /// will only be done if the ambient is not already set.
	/// </summary>
	public interface IRequiresAmbient
	{
		void SetAmbient(IAmbient ambient);
	}
}
