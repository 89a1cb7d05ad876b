using System;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient
{
    /// <summary>
    /// Encapsulates information about a get tips event.
    /// </summary>
	public sealed class GetTipEventArgs:System.EventArgs
	{
		private  HitType m_HitType;
		private IHitTestElement  m_Object;
		private string m_TipText;
		private SeriesPointIndex m_SPIndex;

		/// <summary>
		/// The text can be null; a null object gives HitType.None and -1 for Series and Point.
		/// </summary>
		internal GetTipEventArgs(IHitTestElement obj, string text)
		{
			m_Object=obj;
			if (m_Object!=null)
				m_SPIndex=m_Object.ContextData as SeriesPointIndex;
			// The series/point index is read only from a non-null object's context data; anything
			// else leaves Series and Point at -1.
			m_HitType=(obj!=null)?obj.HitType:HitType.None;
			m_TipText=text;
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
		/// Gets or sets the text of this tip, which can be changed by calling the TextTips property and handling the GetTip event.
		/// </summary>
		public string Text
		{
			get
			{
				return m_TipText;
			}
			set
			{
				m_TipText=value;
			}
		}
	}
}
