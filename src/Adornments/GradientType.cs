namespace DravoTec.NetIEClient.Adornments
{
	/// <summary>
	/// Direction of a GradientBackground.
	/// </summary>
	public enum GradientType
	{
		/// <summary>
		/// From ColorFrom on the left to ColorTo on the right; the chart's default.
		/// </summary>
		Horizontal = 1,
	}
}
