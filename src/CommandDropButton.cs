/*
 * Control that shows one command as a drop-down field: it paints the command with its current
 * choice inside a combo frame and opens the command's sub-menu through PushCommand on a mouse
 * press. The ChildCommands callback stores the picked ID, repaints and raises SelectionChanged, so
 * handlers can read SelectedId and ItemKind.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient
{
	internal sealed class CommandDropButton : System.Windows.Forms.Control
    {
        // Private Fields
        ICommandCollection mCommands;   // list of 'all' commands
		ICommand	mCommand;   // this command
		int			mIndex;		// index of this command
		bool		mOpened;	// true if dropdown is active
		/// <summary>
		/// Stays -1 until ChildCommands receives a pick.
		/// </summary>
		int			mCurrent;	// ID of current selection
		int         mTopCommand;

        // Type methods
        /// <summary>
		/// Constructor maps control to the command at pCommands[nIndex].
		/// </summary>
		public CommandDropButton(ICommandCollection pCommands, int nIndex, int nTopCommand)
		{
			mCommands = pCommands;
			mCommand = pCommands.GetCommandFromIndex(nIndex);
			mIndex = nIndex;
			mCurrent = -1;
			mTopCommand = nTopCommand;
		}

		void DrawChecks(Graphics g)
		{
			Rectangle	r = ClientRectangle,
						r2 = AdornmentPainter.DrawComboFrame(g, r, Enabled);
			HiliteFlags hilite;

			if (Focused)
				hilite = HiliteFlags.On;
			else
				hilite = HiliteFlags.Off;

			CommandPaint p = new CommandPaint();
			p.brushBack = Enabled ? SystemBrushes.Window : SystemBrushes.Control;

			// Shrinks the area returned by the frame so the command is painted inside the border.
			r2.Width-=1;
			r2.Inflate(-1, -1);

			IGraphicsEx gex = new GraphicsEx(g);

			// mCurrent and mTopCommand let the painter show the current choice in the field.
			mCommands.Painter.Paint(mCommands, gex, ref r2, CommandPaintFlags.NoSelector | CommandPaintFlags.NoListSel | CommandPaintFlags.ComboEdit | CommandPaintFlags.Combo, mCommand, hilite, ref p, mCurrent, mTopCommand);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			DrawChecks(e.Graphics);
		}

		void ChildCommands(object sender, CommandsEventArgs e)
		{
			mCurrent = e.nID;
			Refresh();
			RaiseSelectionChanged(EventArgs.Empty);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Each press toggles mOpened, so every second press returns without opening the menu;
			// nothing else resets the flag.
			mOpened = !mOpened;
			if (!mOpened)
				return;

			// A focus attempt that throws SecurityException is ignored so the menu still opens.
			try
			{
				this.Focus();
			}
			catch(System.Security.SecurityException)
			{
			}

			// The menu is anchored at the control's bottom-left corner, with y equal to the client
			// height.
			mCommands.PushCommand(this, mIndex, mCommand, new Point(0, this.ClientSize.Height), new CommandEventHandler(this.ChildCommands), CommandMenuFlags.None);
		}

		void Redraw()
		{
			// Paints immediately outside a paint event so the focus highlight follows focus
			// changes; the Graphics is disposed after use.
			Graphics g = CreateGraphics();
			DrawChecks(g);
			g.Dispose();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			Redraw();
		}

		protected override void OnGotFocus(EventArgs e)
		{
			Redraw();
		}

		/// <summary>
		/// ID of the current selection.
		/// </summary>
		public int SelectedId
		{
			get { return mCurrent; }
		}

		public int ItemKind
		{
			get { return mTopCommand; }
		}

		/// <summary>
		/// Occurs when the user changes the selection.
		/// </summary>
		internal event System.EventHandler SelectionChanged;

        internal void RaiseSelectionChanged(EventArgs e)
        {
            if (SelectionChanged != null)
                SelectionChanged(this, e);
        }
	}
}
