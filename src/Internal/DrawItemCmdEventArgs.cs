using System;
using System.Drawing;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	///	Provides data for the DrawItemCmd event.
	/// </summary>
	public class DrawItemCmdEventArgs : EventArgs
	{
		/// <summary>
		/// Read-only snapshot of one command item being drawn; all values are fixed by the
		/// constructor.
		/// </summary>
		Graphics graphics;
		int index;
		Rectangle r;
		DrawItemCmdState state;
		int subIndex;
		int param;
		Font font;

		/// <summary>
		/// Get the Graphics used to draw the items.
		/// </summary>
		public Graphics Graphics
		{
			get
			{
				return this.graphics;
			}
		}

		/// <summary>
		/// Get the index for which the event was generated.
		/// </summary>
		public int Index
		{
			get
			{
				return this.index;
			}
		}

		/// <summary>
		/// Get the bounds for which the event was generated.
		/// </summary>
		public Rectangle Bounds
		{
			get
			{
				return this.r;
			}
		}

		/// <summary>
		/// Get the state for which the event was generated.
		/// </summary>
		public DrawItemCmdState State
		{
			get
			{
				return this.state;
			}
		}

		/// <summary>
		/// Get the subIndex for which the event was generated.
		/// </summary>
		public int SubIndex
		{
			get
			{
				return this.subIndex;
			}
		}

		/// <summary>
		/// Get the param for which the event was generated.
		/// </summary>
		public int Param
		{
			get
			{
				return this.param;
			}
		}

		/// <summary>
		/// Get the font for which the event was generated.
		/// </summary>
		public Font Font
		{
			get
			{
				return this.font;
			}
		}

		/// <summary>
		/// Initializes a new instance of the DrawItemCmdEventArgs class.
		/// </summary>
		public DrawItemCmdEventArgs(Graphics g, Font font, Rectangle r, int nIndex, DrawItemCmdState nState, int nSubIndex, int nParam)
		{
			// Nothing is checked: g, font and the indexes are stored as given.
			this.graphics = g;
			this.index = nIndex;
			this.r = r;
			this.state = nState;
			this.subIndex = nSubIndex;
			this.param = nParam;
			this.font = font;
		}
	}
}
