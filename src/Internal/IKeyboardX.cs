/*
 * Declares keyboard and focus callbacks; IKeyboardXMethod numbers the three methods 0 to 2 in
 * declaration order.
 */
using System.Windows.Forms;

namespace DravoTec.NetIEClient.Internal
{
	public interface IKeyboardX
	{
    bool KeyDown(KeyEventArgs e);
		bool KeyUp(KeyEventArgs e);
    bool SetFocus(bool focus);
	}

  public enum IKeyboardXMethod
  {
    KeyDown = 0,
    KeyUp   = 1,
    SetFocus =2,
  }
}
