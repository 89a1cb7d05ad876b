using System;
using DravoTec.NetIEClient.Internal;


namespace DravoTec.NetIEClient
{
    /// <summary>
    /// Provides data for the ProcessUrl event.
    /// </summary>
    public sealed class ProcessUrlEventArgs : System.EventArgs
	{
		private ILink m_Link;
		private IUIObject m_UIO;

		internal ProcessUrlEventArgs(IUIObject uio) : base()
		{
			m_UIO=uio;
			// The object must not be null; a missing or non-ILink anchor leaves Url and Target
			// null.
			m_Link =  m_UIO.GetValue(UIValue.Link) as ILink;
		}
		/// <summary>
		/// Gets the resolved URL corresponding to this object.
		/// </summary>
		public string Url
		{
			get
			{
				return (m_Link!=null)?m_Link.FinalUrl:null;
			}
		}
		/// <summary>
		/// Gets the user defined target for this object, if any.
		/// </summary>
		public string Target
		{
			get
			{
				return (m_Link!=null)?m_Link.Target:null;
			}
		}
		/// <summary>
		/// Gets the type of object that has established the hit.
		/// </summary>
		public HitType HitType
		{
			get
			{
				// This cast throws if the object does not also implement IHitTestElement.
				return ((IHitTestElement)m_UIO).HitType;
			}
		}
		/// <summary>
		/// Gets the index of the data point associated with the current object.
		/// </summary>
		public int Point
		{
			get
			{
				object point=m_UIO.GetValue(UIValue.Point);
				// A missing or non-int value gives 0, which cannot be told apart from index 0.
				return (point is int)?((int)point):0;
			}
		}
		/// <summary>
		/// Gets the index of the series the containing the current object.
		/// </summary>
		public int Series
		{
			get
			{
				object series=m_UIO.GetValue(UIValue.Series);
				return (series is int)?((int)series):0;
			}
		}
	}
}
