using System;

namespace DravoTec.NetIEClient
{
    /// <summary>
    /// Provides data for the ScaleConfigured event.
    /// </summary>
	public sealed class AxisEventArgs:EventArgs
	{
		private Axis m_Axis;

		/// <summary>
		/// The same Axis instance is passed through, so changes made to it act on the chart.
		/// </summary>
		internal AxisEventArgs(Axis axis):base()
		{
			m_Axis=axis;
		}
		/// <summary>
        /// Gets the current chart Axis.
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
