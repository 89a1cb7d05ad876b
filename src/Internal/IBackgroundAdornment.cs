namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// An adornment drawn as the background of the control (Chart.Background).
	/// </summary>
	public interface IBackgroundAdornment : IAdornment
	{
	}
}
