using System.Drawing;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// A UI object that tells where it is painted.
	/// </summary>
	public interface IUIObjPaint
	{
		void GetPaintLocation(out object window, out Rectangle rect);
	}
}
