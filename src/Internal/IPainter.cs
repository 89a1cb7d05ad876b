using System.Drawing;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// Whenever a IPainter object should forward its paint commands. This is needed when
	/// another object should do the effective painting.
	/// </summary>
	public interface IPainter
	{
    /// <summary>
    /// Paints into r using the given graphics wrapper.
    /// </summary>
    void Paint(IGraphicsEx gx, Rectangle r);
	}
}
