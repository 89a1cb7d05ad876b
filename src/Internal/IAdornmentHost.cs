using System.Drawing;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// The control that holds adornments; they ask it for elements, layouts and repaints.
	/// </summary>
	public interface IAdornmentHost
	{
		void SetElementInfo(AdornmentElement element, object info);
		object GetElementInfo(IGraphicsEx gx, AdornmentElement element);
		void DrawElement(IGraphicsEx gx, AdornmentElement element, ref Rectangle r);
		void RecalcLayout(bool fullLayout);
		void PaintBackground(ref PaintInfo paint, ref Rectangle r, DockBorder dockBorder);
		void OnAdornmentDirty(bool layout, bool fullLayout);
		IFrameAmbient FrameAmbient { get; }
	}
}
