using System;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient
{
    /// <summary>
    /// Provides data for the CommandEnable event. Provides properties to get information about the original HitTestEventArgs and to get and set the Enabled and Checked properties.
    /// </summary>
	public sealed class CommandUIEventArgs:EventArgs
	{
		private int m_CommandId;
		private int m_SubCommandId;
		private bool m_bHandled;
		private IHitTestElement m_Object;
		private HitType m_HitType;
		private SeriesPointIndex m_SpIndex;

		internal CommandUIEventArgs(int cmdId, int subCmdId, IHitTestElement obj)
		{
			m_CommandId=cmdId;
			m_SubCommandId = subCmdId;
			m_Object=obj;

			// With no hit object, HitType is None and Series and Point return -1.
			if (m_Object!=null)
			{
				m_HitType = m_Object.HitType;
				m_SpIndex = m_Object.ContextData as SeriesPointIndex;
			}else
				m_HitType=HitType.None;
		}
		/// <summary>
		/// This constructor has no sub-command, so SubCommandId is -1.
		/// </summary>
		internal CommandUIEventArgs(int cmdId,IHitTestElement obj):this(cmdId,-1,obj)
		{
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
		/// Gets the command which will be shown on ContextMenu
		/// </summary>
		public int CommandId
		{
			get
			{
				return m_CommandId;
			}
		}
		/// <summary>
		/// Gets the sub-command id.
		/// </summary>
		public int SubCommandId
		{
			get
			{
				return m_SubCommandId;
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
		/// Gets the zero-based index of the series where the hit occurred.
		/// </summary>
		public int Series
		{
			get
			{
				return (m_SpIndex!=null)?m_SpIndex.series:-1;
			}
		}
		/// <summary>
		/// Gets the zero-based index of the data point where the hit occurred.
		/// </summary>
		public int Point
		{
			get
			{
				return (m_SpIndex!=null)?m_SpIndex.point:-1;
			}
		}
	}
}
