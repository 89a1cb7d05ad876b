using System.Collections;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// Lets a series pick its Y axis among the chart's Y axes.
	/// </summary>
	public class AxisSelectionConverter : SelectionConverter
	{
		protected override ICollection GetItems(Chart chart)
		{
			return chart.AxesY;
		}
	}
}
