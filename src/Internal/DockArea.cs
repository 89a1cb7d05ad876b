namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// Side a bar or title is docked to. The order follows CommandId.ToolLeft..ToolBottom, and
	/// each DockIn name is the same side as its short name.
	/// </summary>
	public enum DockArea
	{
		Left = 0,
		Top = 1,
		Right = 2,
		Bottom = 3,
		DockInLeft = Left,
		DockInTop = Top,
		DockInRight = Right,
		DockInBottom = Bottom,
	}

	/// <summary>
	/// How a bar's border is drawn: inside the bar (None), by the host outside it, or mirrored.
	/// </summary>
	public enum DockBorder
	{
		None = 0,
		External = 1,
		Mirrored = 2,
	}
}
