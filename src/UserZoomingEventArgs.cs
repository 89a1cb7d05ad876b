using System;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient
{
    /// <summary>
    /// Encapsulates information about a user zooming event.
    /// </summary>
	public sealed class UserZoomingEventArgs:EventArgs
	{
		private int m_X1;
		private int m_Y1;
		private int m_X2;
		private int m_Y2;
		bool m_Handled=false;

		/// <summary>
		/// The coordinates are stored as given; nothing ensures X1 &lt;= X2 or Y1 &lt;= Y2.
		/// </summary>
		internal UserZoomingEventArgs(int x1,int y1,int x2,int y2) :base()
		{
			m_X1=x1;
			m_X2=x2;
			m_Y1=y1;
			m_Y2=y2;
		}
		/// <summary>
		/// Gets or sets if this zooming event has been handled. 
		/// </summary>
		public bool Handled
		{
			// A handler sets Handled to true to mark this zoom as handled.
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
		/// Gets the first horizontal value where the user has clicked.
		/// </summary>
		public int X1
		{
			get
			{
				return m_X1;
			}
		}
		/// <summary>
		/// Gets the first vertical value where the user has clicked. 
		/// </summary>
		public int Y1
		{
			get
			{
				return m_Y1;
			}
		}
		/// <summary>
		/// Gets the second horizontal value where the user has released the mouse button. 
		/// </summary>
		public int X2
		{
			get
			{
				return m_X2;
			}
		}
		/// <summary>
		/// Gets the second vertical value where the user has released the mouse button. 
		/// </summary>
		public int Y2
		{
			get
			{
				return m_Y2;
			}
		}
	}
}
