using System;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// Chart elements whose default color comes from the palette. The value indexes the element
	/// table of a palette (28 entries, see Palette.GetElementColor); Chart stores Background as
	/// 0, PlotArea as 2 and Foreground as 11. The names after the first block are other
	/// spellings of the same elements.
	/// </summary>
	public enum ElementColor
	{
		Background = 0,
		Grid = 1,
		PlotArea = 2,
		Axis = 3,
		AxisZ = 4,
		Ticks = 5,
		FrameBorder = 6,
		FrameDark = 7,
		FrameLight = 8,
		Marker = 9,
		PointLabels = 10,
		Foreground = 11,
		LegendBox = 12,
		LegendBoxText = 13,
		TitleBackColor = 14,
		TitleTextColor = 15,
		DataGridBack = 16,
		DataGridText = 17,
		DataGridBackAlternate = 18,
		DataGridTextAlternate = 19,
		DataGridHeaderBack = 20,
		DataGridHeaderText = 21,
		DataGridLines = 22,
		Series_Hue = 23,
		Series_TextAndBorder = 24,
		Watermark = 25,
		WindowFrame = 26,
		btnFace = 27,

		Back = Background,
		Chart = Background,
		ControlBackground = PlotArea,
		Inside = PlotArea,
		GridLine = Grid,
		Center = Grid,
		AxisX = Axis,
		Text = Foreground,
		Title_Back = TitleBackColor,
		Title_Text = TitleTextColor,
		Series_Border = Series_TextAndBorder
	}
}
