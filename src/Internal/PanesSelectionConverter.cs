using System.Collections;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// Lets a series pick its pane among the chart's panes.
	/// </summary>
	public class PanesSelectionConverter : SelectionConverter
	{
		protected override ICollection GetItems(Chart chart)
		{
			return chart.Panes;
		}
	}
}
