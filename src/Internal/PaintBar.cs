using System;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// Parts to paint, passed from the chart to the frame and on to its bars and adornments.
	/// The frame tests the CF1_* names and the bars the descriptive ones; both name the same
	/// bits. Background, Border and Print have the values of the public PaintStyles, and Print
	/// and External those of LayoutFlag.Print and PrintLike, so PrintMask also tests a layout.
	/// </summary>
	[Flags]
	public enum PaintBar
	{
		/// <summary>Frame-only pass: no bars are painted.</summary>
		CF1_PAINT_FRAME = 0x1,
		CF1_PAINT_BACKGROUND = 0x2,
		/// <summary>Bars paint their whole content into the frame's surface (exports).</summary>
		CF1_PAINT_FOREGROUND = 0x4,
		/// <summary>The adornment paints inside the client (the background adornment pass).</summary>
		CF1_PAINT_BACK_ADORNMENT = 0x8,
		CF1_PAINT_BORDER = 0x10,
		/// <summary>Painting into an image (bitmap or metafile).</summary>
		CF1_PAINT_IMAGE1 = 0x20,
		/// <summary>The frame's builtin border stands in for an image border.</summary>
		CF1_BUILTIN_BORDER = 0x40,
		/// <summary>Each bar paints at its own rectangle (the frame's pass over its bars).</summary>
		CF1_RESET = 0x80,
		/// <summary>The client area of a bar (PaintStyles.Metafile).</summary>
		CF1_PAINT_DATA_AREA = 0x100,
		CF1_RESET_BACKCOLOR = 0x200,
		CF1_SAVE = 0x400,
		FullBorder = 0x800,
		CF1_PAINT_PRINT = 0x1000,
		/// <summary>Painting onto a surface that is not the control.</summary>
		External = 0x2000,
		DataGridEnhanced = 0x8000,
		Errors = 0x10000,
		/// <summary>Screen repaint of the plot surface, which paints its own background.</summary>
		Repaint = CF1_PAINT_BACKGROUND,

		Frame = CF1_PAINT_FRAME,
		Background = CF1_PAINT_BACKGROUND,
		User = CF1_PAINT_FOREGROUND,
		Self = CF1_RESET,
		Inner = CF1_PAINT_BACK_ADORNMENT,
		Border = CF1_PAINT_BORDER,
		Bitmap = CF1_PAINT_IMAGE1,
		Client = CF1_PAINT_DATA_AREA,
		Paint = Client,
		Print = CF1_PAINT_PRINT,
		Printing = CF1_PAINT_PRINT,
		NowPrinting = CF1_PAINT_PRINT,

		/// <summary>Screen painting of the control: background and border.</summary>
		SystemDouble = Background | Border,
		All = Background | Border | User | Client,
		BorderMask = Border | FullBorder,
		/// <summary>Output that is not the screen; interactive-only bars are left out.</summary>
		PrintMask = Print | Bitmap | External
	}
}
