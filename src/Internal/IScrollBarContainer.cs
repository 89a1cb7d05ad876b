using System.Drawing.Design;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// Inferface to be implemented by object which needs to manage a series of scroll bars
	/// This interface is the notification flow form the scroll bars. It's used when
	/// scroll bars detect a change of value, which requires an update of all other 
	/// scroll bars
	/// </summary>
	public interface IScrollBarContainer
	{
		/// <summary>
		/// Passes in the scroll bar whose value changed, so the other bars can be updated to match.
		/// </summary>
		void UpdateScrollPosition(EmbeddedScrollBar scrollBar);
	}
}
