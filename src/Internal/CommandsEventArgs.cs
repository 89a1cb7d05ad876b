using System;
using System.Drawing;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// Carries a command, or a change of commands, from the command collection to its handlers.
	/// nID is the command id and nID2 its sub-item; for a change, nPos/nID and nPos2/nID2 give
	/// the position and id of the changed command and of a second one (-1 when none), and control
	/// is the object that made the change. Handlers answer through nID2, size and bContinue.
	/// </summary>
	public class CommandsEventArgs : EventArgs
	{
		public int nID;
		public int nID2;
		public int nPos;
		public int nPos2;
		public bool bContinue;
		public CommandEventNotify nNotify;
		public IUIObject uiObject;
		public Size size;
		public object control;

		public CommandsEventArgs(int nID, int nID2)
		{
			this.nID = nID;
			this.nID2 = nID2;
		}

		public CommandsEventArgs(object control, int nPos, int nID, int nPos2, int nID2)
		{
			this.control = control;
			this.nPos = nPos;
			this.nID = nID;
			this.nPos2 = nPos2;
			this.nID2 = nID2;
		}
	}
}
