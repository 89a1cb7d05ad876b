using System;
using System.Drawing;

namespace DravoTec.NetIEClient
{
    /// <summary>
    /// Manages information related to a CustomPaint event.
    /// </summary>
	public sealed class CustomPaintEventArgs : System.EventArgs
	{
		private System.Drawing.Graphics m_Graphics;
		private int m_Width;
		private int m_Height;
		private bool m_Handled;

		/// <summary>
		/// The Graphics object is the caller's; a handler draws with it but does not own or dispose
		/// it.
		/// </summary>
		internal CustomPaintEventArgs(Graphics graphics,int width, int height) : base()
		{
			m_Width=width;
			m_Height=height;
			m_Graphics=graphics;
		}
		/// <summary>
		/// Gets or sets an indication if the event has been handled.
		/// </summary>
		public bool Handled
		{
			get
			{
				return m_Handled;
			}
			set
			{
				m_Handled=value;
			}
		}
		/// <summary>
		/// Gets the chart width in pixels.
		/// </summary>
		public int Width
		{
			get
			{
				return m_Width;
			}
		}
		/// <summary>
		/// Gets the chart height in pixels.
		/// </summary>
		public int Height
		{
			get
			{
				return m_Height;
			}
		}
		/// <summary>
		/// Gets a reference to the Graphics object currently in use.
		/// </summary>
		public Graphics Graphics
		{
			get
			{
				return m_Graphics;
			}
		}
	}
}
