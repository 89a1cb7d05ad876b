/*
 * Declares an object that accepts an integer index through SetIndex.
 */
namespace DravoTec.NetIEClient.Internal
{
	public interface IRequiresIndex
	{
    void	SetIndex(int index);
	}
}
