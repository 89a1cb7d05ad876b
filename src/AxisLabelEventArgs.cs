using System;

namespace DravoTec.NetIEClient
{
    /// <summary>
    /// Encapsulates information about the FormatAxisValue event.
    /// </summary>
	public sealed class AxisLabelEventArgs:EventArgs
	{
		private Axis m_Axis;
		private string m_Label;
		private bool m_bTextChanged;
	
		internal AxisLabelEventArgs(Axis axis, string label):base()
		{
			m_Axis=axis;
			m_Label=label;
		}

		/// <summary>
		/// TextChanged is set only by the Text setter, even if the value stays the same, so callers
		/// can tell whether a handler touched the label.
		/// </summary>
		internal bool TextChanged
		{
			get
			{
				return m_bTextChanged;
			}
		}
		/// <summary>
		/// Gets or sets the current text label.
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
		/// Gets the current axis.
		/// </summary>
		public Axis Axis
		{
			get
			{
				return m_Axis;
			}
		}
	}
}
