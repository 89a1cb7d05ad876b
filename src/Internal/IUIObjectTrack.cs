namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// A UI object that can be dragged with the mouse: BeginMouseTrack, MouseTracking while the
	/// button is down, then EndMouseTrack.
	/// </summary>
	public interface IUIObjectTrack : IUIObject
	{
		UITrackDirection BeginMouseTrack(int x, int y);
		void MouseTracking(int x, int y);
		void EndMouseTrack(int x, int y);
	}
}
