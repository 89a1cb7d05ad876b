using System;

namespace DravoTec.NetIEClient
{
    /// <summary>
    /// Encapsulates information about the TextTips event.
    /// </summary>
	public sealed class PointLabelEventArgs:EventArgs
	{
		private int m_Series;
		private int m_Point;
		private Axis m_Axis;
		private string m_Label;
		private bool m_bHandled;
		private bool m_bTextChanged;

		/// <summary>
		/// Axis can be null when the label does not belong to an axis.
		/// </summary>
		internal PointLabelEventArgs(string label,int series,int point,Axis axis):base()
		{
			m_Label=label;
			m_Series=series;
			m_Point=point;
			m_Axis = axis;
		}

		/// <summary>
		/// Assigning Text, even to its current value, sets TextChanged; reading it does not.
		/// </summary>
		internal bool TextChanged
		{
			get
			{
				return m_bTextChanged;
			}
		}
		/// <summary>
		/// Gets or sets the text of the label.
		/// </summary>
		public string Text
		{
			get
			{
				return m_Label;
			}
			set
			{
				m_Label=value;
				m_bTextChanged=true;
			}
		}
		/// <summary>
		/// Gets the zero-based index of the relative series.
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
        /// Gets an associated Axis object.
		/// </summary>
		public Axis Axis
		{
			get { return m_Axis; }
		}
	}
}
