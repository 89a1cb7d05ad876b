/*
 * Event arguments that carry no data beyond the EventArgs base.
 */
using System;

namespace DravoTec.NetIEClient.Internal
{
	public class DataChangedEventArgs : EventArgs
	{
		public DataChangedEventArgs()
		{
		}
	}
}
