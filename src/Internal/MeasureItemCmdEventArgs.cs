namespace DravoTec.NetIEClient.Internal
{

	using System;
	using System.Drawing;

	/// <summary>
	///	Provides data for the MeasureItem event.
	/// </summary>
	public sealed class MeasureItemCmdEventArgs : EventArgs
	{
		/// <summary>
		/// The width and height start at zero and are filled in by handlers; the other values stay
		/// fixed.
		/// </summary>
		Graphics graphics;
		int index;
		int itemWidth;
		int itemHeight;
		/// <summary>
		/// Internal rather than read-only, so code in this assembly can swap the font after
		/// construction.
		/// </summary>
		internal Font font;
		int subIndex;

		/// <summary>
		/// Get the Graphics used to measure the items.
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
		/// Get or set the width of the item referred to by the index.
		/// </summary>
		public int ItemWidth
		{
			get
			{
				return this.itemWidth;
			}
			set
			{
				this.itemWidth = value;
			}
		}

		/// <summary>
		/// Get or set the height of the item referred to by the index.
		/// </summary>
		public int ItemHeight
		{
			get
			{
				return this.itemHeight;
			}
			set
			{
				this.itemHeight = value;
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
		/// Get the subIndex of the item.
		/// </summary>
		public int SubIndex
		{
			get
			{
				return this.subIndex;
			}
		}

		/// <summary>
		/// Initializes a new instance of the MeasureItemCmdEventArgs class.
		/// </summary>
		public MeasureItemCmdEventArgs(Graphics g, Font font, int nIndex, int nSubIndex)
		{
			// Width and height are not set here, so a handler that sets nothing leaves a zero
			// size.
			this.graphics = g;
			this.index = nIndex;
			this.font = font;
			this.subIndex = nSubIndex;
		}
	}
}
