using System;

namespace DravoTec.NetIEClient
{
    /// <summary>
    /// Provides data for the ChangedByUser event.
    /// </summary>
	public sealed class ChangedByUserEventArgs : EventArgs
	{
		/// <summary>
		/// The arguments carry no data, because the event only reports that the user changed the
		/// chart.
		/// </summary>
		internal ChangedByUserEventArgs() : base()
		{
		}
	}
}
