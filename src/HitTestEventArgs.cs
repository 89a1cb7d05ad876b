using System;
using System.Windows.Forms;
using System.Drawing;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient
{
    /// <summary>
    /// Encapsulates information for a hit test event.
    /// </summary>
	public class HitTestEventArgs:MouseEventArgs
	{
		private bool m_bHandled=false;
		private Point m_AbsolutePoint;
		private HitType m_HitType;
		private IHitTestElement m_Object;
		private object m_ContextData;
		private double m_dValue;
		private SeriesPointIndex m_SPIndex;
		
		/// <summary>
		/// This constructor fakes a single left click at (0,0) with no parent, so AbsoluteLocation
		/// is (0,0).
		/// </summary>
		internal HitTestEventArgs (IHitTestElement obj) : this(new MouseEventArgs(MouseButtons.Left,1,0,0,0),null,obj)
		{
		}
		internal HitTestEventArgs(MouseEventArgs e,Control parent,IHitTestElement obj) : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
		{	// Screen changes.
			// With a parent, the location is moved into the coordinates of the parent's own
			// container; if that fails, AbsoluteLocation stays at (0,0).
			if (parent!=null)
			{
				try
				{
					Point scrLP=parent.PointToScreen(e.Location);
					m_AbsolutePoint=parent.Parent.PointToClient(scrLP);
				}
				catch
				{}
			}else
				m_AbsolutePoint=e.Location;

			m_Object=obj;
			// A null hit object gives HitType.None, and Series, Point and Value keep their
			// defaults of -1, -1 and 0.
			if (m_Object!=null)
			{	
				m_HitType=obj.HitType;
				ProcessContextData();
			}else
				m_HitType=HitType.None;
		}
		/// <summary>
		/// Gets or sets an indication if this event has been handled or not.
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
		/// <summary>
		/// Gets the cursor position relative to the container of the control.
		/// </summary>
		public Point AbsoluteLocation
		{
			get
			{
				return m_AbsolutePoint;
			}
		}
		/// <summary>
		/// Context data can be either a series/point index or a double value; if it is neither,
		/// Series and Point return -1 and Value returns 0.
		/// </summary>
		private void ProcessContextData()
		{
			m_ContextData=m_Object.ContextData;
			m_SPIndex=m_ContextData as SeriesPointIndex;
			if (m_ContextData is double)
				m_dValue=(double) m_ContextData;
		}
		/// <summary>
		/// Gets the zero-based index of the series where the hit occurred.
		/// </summary>
		public int Series
		{
			get
			{
				return ((m_SPIndex!=null)?m_SPIndex.series:-1);
			}
		}
		/// <summary>
		/// Gets the zero-based index of the data point where the hit occurred.
		/// </summary>
		public int Point
		{
			get
			{
				return ((m_SPIndex!=null)?m_SPIndex.point:-1);
			}
		}
		/// <summary>
		/// Gets the type of object that has established the hit.
		/// </summary>
		public HitType HitType
		{
			get
			{
				return m_HitType;
			}
		}
		/// <summary>
		/// Gets the object that has established the hit.
		/// </summary>
		public object Object
		{
			get
			{
				return m_Object;
			}
		}
		/// <summary>
		/// Gets the data value of this hit.
		/// </summary>
		public double Value
		{
			get
			{
				return m_dValue;
			}
		}
	}
}
