namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// An element found by a hit test: what kind it is and the data that locates it.
	/// </summary>
	public interface IHitTestElement
	{
		HitType HitType
		{
			get;
		}
		object ContextData
		{
			get;
		}
	}
}
