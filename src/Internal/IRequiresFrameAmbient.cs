/*
 * Declares an object that accepts an IFrameAmbient through SetAmbient.
 */
namespace DravoTec.NetIEClient.Internal
{
	public interface IRequiresFrameAmbient
	{
		void SetAmbient(IFrameAmbient ambient);
	}
}
