/*
 * Declares mouse button and move callbacks; IMouseXMethod numbers them 0 to 2 in declaration
 * order.
 */
using System.Windows.Forms;

namespace DravoTec.NetIEClient.Internal
{
	public interface IMouseX
	{
		bool MouseDown(MouseEventArgs e);
    bool MouseUp(MouseEventArgs e);
    bool MouseMove(MouseEventArgs e);
  }

  public enum IMouseXMethod
  {
    MouseDown =0,
    MouseUp   =1,
    MouseMove =2,
  }
}
