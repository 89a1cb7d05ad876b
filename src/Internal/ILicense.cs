namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// Read-only view of the chart's licence, for extensions (IContainerX.License).
	/// </summary>
	public interface ILicense
	{
		string Extra { get; }
		bool Trial { get; }
		bool Expired { get; }
		string Serial { get; }
		string Message { get; }
		int DaysRemaining { get; }
	}
}
