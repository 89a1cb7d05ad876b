namespace DravoTec.NetIEClient.Adornments
{
	public enum ImageBorderType
	{
		Off = 0,
		/// <summary>
		/// A line frame in the border colour; the chart's default.
		/// </summary>
		Frame = 18,
	}
}
