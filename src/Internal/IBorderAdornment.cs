namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// An adornment drawn as the border of the control (Chart.Border).
	/// </summary>
	public interface IBorderAdornment : IAdornment
	{
	}
}
