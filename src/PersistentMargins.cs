/*
 * Print margins that also take part in persistence: each side is copied to a local, passed by ref
 * to io.Serialize under its name with 50, and written back, so one method serves both saving and
 * loading.
 */
using System.Drawing.Printing;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient
{
	internal class PersistentMargins : System.Drawing.Printing.Margins, IPersistable
	{
		public PersistentMargins(int left, int right, int top, int bottom)
			: base (left, right, top, bottom)
		{
		}
		public PersistentMargins(System.Drawing.Printing.Margins margins)
			: base (margins.Left, margins.Right, margins.Top, margins.Bottom)
		{
		}

		#region IPersistable Members

		void IPersistable.Serialize(bool saving, IPersistBase io)
		{
			int left = Left;
			io.Serialize ("Left", ref left, 50);
			Left = left;

			int right = Right;
			io.Serialize ("Right", ref right, 50);
			Right = right;

			int top = Top;
			io.Serialize ("Top", ref top, 50);
			Top = top;

			int bottom = Bottom;
			io.Serialize ("Bottom", ref bottom, 50);
			Bottom = bottom;
		}

		#endregion
	}
}
