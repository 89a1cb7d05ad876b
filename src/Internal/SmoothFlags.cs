using System;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// Smoothing that GraphicsEx.Smooth applies to its Graphics. The chart default 11 is
	/// Graphics | Text | PointOffsets; the coordinate names are the persisted spellings of
	/// the same bits.
	/// </summary>
	[Flags]
	public enum SmoothFlags
	{
		None = 0,
		/// <summary>Antialiased lines, curves and fill edges.</summary>
		Graphics = 0x1,
		/// <summary>Antialiased text (ClearType unless InhibitDithering is set).</summary>
		Text = 0x2,
		/// <summary>Grayscale instead of ClearType text.</summary>
		InhibitDithering = 0x4,
		/// <summary>Half-pixel offsets for smoother edges.</summary>
		PointOffsets = 0x8,
		ViewportCoords = Graphics,
		ExtendedCoords = Text
	}
}
