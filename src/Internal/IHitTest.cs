namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// Finds the element at a point; null when nothing is hit.
	/// </summary>
	public interface IHitTest
	{
		IHitTestElement HitTest(int x, int y);
	}
}
