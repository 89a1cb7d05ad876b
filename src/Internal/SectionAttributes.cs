/*
 * Holds the font, text helper, grid pen and flags for drawing a section. ReadLineInfo fills the
 * tick mark, visibility, pen and dash mode from a line. Dispose releases the font, text helper and
 * pen.
 */
using System;
using System.Drawing;

namespace DravoTec.NetIEClient.Internal
{
	public struct SectionAttributes : IDisposable
	{
		public Font font;
		public DrawText udt;
		public Color colorInterlaced;
		public bool showGrid;
		public Pen penGrid;
		public TickMark tickMark;
		public bool major;
		public bool interlaced;
		public bool dashLine;

		/// <summary>
		/// Takes the tick mark and visibility from the grid line itself, then delegates to
		/// ReadLineInfo.
		/// </summary>
		public void ReadGridInfo(PaintMarkBase pms, GridLine gridLine, HighlightState highlightState)
		{
			ReadLineInfo(pms, gridLine, gridLine.TickMark, gridLine.Visible, highlightState);
		}
		public void ReadLineInfo(PaintMarkBase pms, Line line, TickMark tick, bool visible, HighlightState highlightState)
		{
			this.tickMark = tick;
			this.showGrid = visible;
			// The pen created here is stored in penGrid and released by Dispose.
			this.penGrid = pms.CreatePenWithDimming(line, highlightState);
			// Dashed drawing is used only outside 3D mode and when AdornmentPainter.IsSolidPen rejects the
			// grid pen.
			this.dashLine = !pms.IsFlag(AttributesFlags.Show3D) && !AdornmentPainter.IsSolidPen(this.penGrid);
		}
		#region IDisposable Members

		/// <summary>
		/// Because this is a struct, the nulling affects only the instance Dispose runs on.
		/// </summary>
		public void Dispose()
		{
			if (null != font)
			{
				font.Dispose();
				font = null;
			}
			if (null != udt)
			{
				udt.Dispose();
				udt = null;
			}
			if (null != penGrid)
			{
				penGrid.Dispose();
				penGrid = null;
			}
		}

		#endregion
	}
}
