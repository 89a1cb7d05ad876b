using System;

namespace DravoTec.NetIEClient
{
    /// <summary>
    /// Encapsulates information about the ConditionalAttributes event.
    /// </summary>
    public sealed class ConditionalAttributesEventArgs : System.EventArgs
	{
		private int m_Series;
		private int m_Point;
		private int m_Attributes;

		internal ConditionalAttributesEventArgs(int series,int point)
		{
			// Attributes starts at -1 and stays there unless a handler sets it.
			m_Attributes=-1;
			m_Series=series;
			m_Point=point;
		}
		/// <summary>
		/// Gets or sets the series the Attributes should be retrieved from.
		/// </summary>
		public int Series
		{
			get
			{
				return m_Series;
			}
			set
			{
				m_Series=value;
			}
		}
		/// <summary>
		/// Gets or sets the data point the Attributes should be retrieved from.
		/// </summary>
		public int Point
		{
			get
			{
				return m_Point;
			}
			set
			{
				m_Point=value;
			}
		}
		/// <summary>
		/// Gets or sets a ConditionalAttributes constant indicating the Attributes that should be used.
		/// </summary>
		public int Attributes
		{
			get
			{
				return m_Attributes;
			}
			set
			{
				m_Attributes=value;
			}
		}
	}
}
