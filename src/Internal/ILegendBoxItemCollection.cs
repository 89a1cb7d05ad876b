namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// A list of items shown in the legend box; it also keys the legend item attributes.
	/// </summary>
	public interface ILegendBoxItemCollection
	{
	}
}
