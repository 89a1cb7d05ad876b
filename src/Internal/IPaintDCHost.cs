using System;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// Host that builds the UI object standing for a painted element.
	/// </summary>
	public interface IPaintDCHost
	{
		IUIObject BuildUIObject(object index);
	}
}
