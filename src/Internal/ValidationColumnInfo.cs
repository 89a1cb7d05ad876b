namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// The data columns a ValidationInfo was checked against.
	/// </summary>
	public class ValidationColumnInfo
	{
	}
}
