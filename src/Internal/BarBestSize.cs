/*
 * Holds public fields for a size, an available size, two dock areas, a total rectangle, a graphics
 * object and a printing flag; the constructor sets none of them.
 */
namespace DravoTec.NetIEClient.Internal
{
using System.Drawing;

using DravoTec.NetIEClient;

	///
	/// <summary>
	/// BarBestSize.
	/// </summary>
	///
	public sealed class BarBestSize
	{
		public Size size;
		public Size sizeAvail;
		public DockArea nDockPos;
		public DockArea nCurrDockPos;
		public Rectangle rTotal;
		public IGraphicsEx gx;
		public bool printing;

		///
		/// <summary>
		///	Constructor.
		/// </summary>
		///
		public BarBestSize()
		{
		}
	}
}
