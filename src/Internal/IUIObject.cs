namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// An interactive part of the chart: it names its context menu, handles the commands sent to
	/// it and answers questions about itself.
	/// </summary>
	public interface IUIObject : IHitTestElement
	{
		/// <summary>
		/// Position of the context menu command in the command collection, or -1 for none.
		/// </summary>
		int GetCommandMenu();
		bool MouseTrack(int x, int y);
		void OnCommandEvent(object sender, CommandsEventArgs e, ref bool handled);
		string GetString(UIString kind);
		object GetValue(UIValue kind);
	}
}
