using System.ComponentModel;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// Offers -1 (every series) and the index of each series of the chart.
	/// </summary>
	public class SeriesIndexConverter : Int32Converter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			Chart chart = SelectionConverter.GetChart(context);
			int[] values = new int[(chart == null ? 0 : chart.Data.Series) + 1];
			for (int i = 0; i < values.Length; i++)
				values[i] = i - 1;
			return new StandardValuesCollection(values);
		}
	}
}
