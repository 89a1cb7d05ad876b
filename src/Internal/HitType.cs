namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// The kind of element a hit test found. None (0) means nothing was hit. The values stay
	/// below 0x100, since FormatLabel passes them in the low byte of GalleryAttrFlag.
	/// </summary>
	public enum HitType
	{
		None = 0,
		Chart,
		Series,
		Point,
		SeriesPoint,
		Between,
		Shadow,
		PointLabel,
		Title,
		LegendBox,
		DataGrid,
		DockableBar,
		Pane,
		AxisSection,
		CustomGridLine,
		IsAxisScrollBar,
		NoHit,
		Border,
		Drag,
		Zoom,
		Unknown
	}
}
