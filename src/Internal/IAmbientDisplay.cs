using System;
using System.Drawing;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// Display services of the host of a chart element: fonts, colors, scaling, repaint and
	/// context menu.
	/// </summary>
	public interface IAmbientDisplay
	{
		Font AmbientFont { get; }
		Color GetElementColor(ElementColor element);
		int LogicalToPhysical(int value);
		void Repaint();
		void RecalcLayout();
		void ShowContextMenu(Point point, IUIObject item, bool fromKeyboard);
	}
}
