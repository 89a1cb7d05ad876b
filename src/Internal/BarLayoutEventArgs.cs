using System;
using System.Drawing;

namespace DravoTec.NetIEClient.Internal
{
	///
	/// <summary>
	///	BarLayoutEventArgs.
	///
	/// </summary>
	public sealed class BarLayoutEventArgs : EventArgs
	{
		///
		/// <summary>
		/// m_adornment.
		/// </summary>
		///
		public IAdornment m_adornment;

		///
		/// <summary>
		/// m_host.
		/// </summary>
		///
		public IAdornmentHost m_host;

		///
		/// <summary>
		/// m_rect.
		/// </summary>
		///
		public Rectangle m_rect;

		///
		/// <summary>
		/// m_rectBack.
		/// </summary>
		///
		public Rectangle m_rectBack;

		///
		/// <summary>
		/// m_rectFull.
		/// </summary>
		///
		public Rectangle m_rectFull;

		///
		/// <summary>
		/// m_rectDraw.
		/// </summary>
		///
		public Rectangle m_rectDraw;

		///
		/// <summary>
		/// m_gx.
		/// </summary>
		///
		public IGraphicsEx m_gx;

		///
		/// <summary>
		/// m_rectLastBar.
		/// </summary>
		///
		public Rectangle m_rectLastBar;

		///
		/// <summary>
		///	m_rectLastBarClient.
		/// </summary>
		///
		public Rectangle m_rectLastBarClient;

		///
		/// <summary>
		/// m_bCalcDraw.
		/// </summary>
		///
		public bool m_bCalcDraw;

		///
		/// <summary>
		/// m_bFixDraw.
		/// </summary>
		///
		public bool m_bFixDraw;

		///
		/// <summary>
		/// m_flags.
		/// </summary>
		///
		public LayoutFlag m_flags;

		///
		/// <summary>
		/// Constructor.
		/// </summary>
		///
		public BarLayoutEventArgs(IAdornment adornment, IAdornmentHost host, ref Rectangle r, IGraphicsEx gx, LayoutFlag flags)
		{
			m_adornment = adornment;
			m_host = host;
			// All three rectangles start as the bounds passed in; later layout steps change them
			// separately.
			m_rectDraw = m_rect = m_rectFull = r;
			m_gx = gx;
			// Both flags start true, so the draw rectangle is not yet computed and it still needs
			// fixing.
			m_bFixDraw = m_bCalcDraw = true;
			m_flags = flags;
		}

		internal void UpdateDrawRect()
		{
			// The draw rectangle is copied before RecalcLayout runs, so it keeps the bounds as
			// they stood before that call.
			m_rectDraw = m_rect; 
			m_bCalcDraw = false;

			if( m_bFixDraw ) 
			{ 
				if( m_adornment != null ) 
				{ 
					Rectangle r = m_rect;
					// The copy r is passed so the call can change it without touching m_rect's
					// other reference; only m_rect is kept.
					m_adornment.RecalcLayout( 0, ref m_rect, ref r, 1 );
				} 
			} 
		}
	}
}
