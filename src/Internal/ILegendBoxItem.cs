namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// An item shown in the legend box.
	/// </summary>
	public interface ILegendBoxItem
	{
	}
}
