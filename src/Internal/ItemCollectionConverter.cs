using System.ComponentModel;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// Shows the chart's item collections as "(Collection)", edited through their collection editor.
	/// </summary>
	public class ItemCollectionConverter : CollectionConverter
	{
	}
}
