using System;
using DravoTec.NetIEClient;

namespace DravoTec.NetIEClient.Internal
{
    #region interface IBarContainer
    /// <summary>
    /// Interface of the container of a Bar. Abstracts a BarContainer.
    /// </summary>
	public interface IFrameAmbient : IAmbientDisplay
	{
        void UpdateMargin( RepaintFlags flags );
        void GetMargins( ref System.Drawing.Size margin, ref System.Drawing.Size marginExternal );
        bool IsSerializing { get; }

	}

#endregion interface IBarContainer
}
