using System;
using System.Drawing;

namespace DravoTec.NetIEClient
{
    /// <summary>
    /// Manages information related to a PaintMarker event.
    /// </summary>
    public sealed class PaintMarkerEventArgs : System.EventArgs
    {
        private System.Drawing.Graphics m_Graphics;
        private int m_Series;
        private int m_Point;
        private System.Drawing.Point m_Position;
        private bool m_bHandled;

        /// <summary>
        /// Position is the marker's coordinate on the given Graphics, which the handler draws on
        /// without owning it.
        /// </summary>
        internal PaintMarkerEventArgs(Graphics graphics, int series, int point, Point position) : base()
		{
			m_Graphics=graphics;
			m_Series=series;
			m_Point=point;
			m_Position=position;
		}

        /// <summary>
        /// Gets the zero based index of the relative series.
        /// </summary>
		public int Series
		{
			get
			{
				return m_Series;
			}
		}
		/// <summary>
		/// Gets the zero based index of the relative data point.
		/// </summary>
		public int Point
		{
			get
			{
				return m_Point;
			}
		}
		/// <summary>
		/// Gets the Graphics object.
		/// </summary>
		public Graphics Graphics
		{
			get
			{
				return m_Graphics;
			}
		}
		/// <summary>
		/// Gets a Point structure representing the coordinates of the marker.
		/// </summary>
		public Point Position
		{
			get
			{
				return m_Position;
			}
		}
		/// <summary>
		/// Gets or sets an indication if the event has been handled or not.
		/// </summary>
		public bool Handled
		{
			get
			{
				return m_bHandled;
			}
			set
			{
				m_bHandled=value;
			}
		}
	}
}
