using System;
using System.Drawing;

namespace DravoTec.NetIEClient.Internal
{
	/// <summary>
	/// A border of one line in Color around the frame. The frame leaves the background to its
	/// border, so drawing it with the background flag also paints the background inside.
	/// </summary>
	public class SimpleBorder : IBorderAdornment, IPersistable
	{
		private IAdornmentHost host;
		private AmbientColor color = new AmbientColor(ElementColor.FrameBorder);

		/// <summary>
		/// Unset, the colour follows the host's frame border colour.
		/// </summary>
		public Color Color
		{
			get { return color.Get(host != null ? host.FrameAmbient as IAmbientDisplay : null); }
			set
			{
				color.Set(value);
				OnChanged(false);
			}
		}

		public bool ShouldSerializeColor()
		{
			return !color.IsFromAmbient;
		}

		/// <summary>
		/// Width of the line on each side; 0 draws no line.
		/// </summary>
		internal virtual int LineWidth
		{
			get { return 1; }
		}

		internal virtual AdornmentFlags BorderFlags
		{
			get { return 0; }
		}

		internal void OnChanged(bool layout)
		{
			if (host != null)
				host.OnAdornmentDirty(layout, layout);
		}

		internal virtual void Serialize(IPersistBase persist)
		{
			color.Serialize("Color", persist);
		}

		private void DrawLines(Graphics g, Rectangle rc, Color clr)
		{
			using (Pen pen = new Pen(clr))
			{
				for (int i = 0; i < LineWidth; i++)
					g.DrawRectangle(pen, rc.X + i, rc.Y + i, rc.Width - 1 - 2 * i, rc.Height - 1 - 2 * i);
			}
		}

		#region IAdornment

		void IAdornment.RecalcLayout(AdornmentItem item, ref Rectangle inner, ref Rectangle outer, int flags)
		{
			// The frame's outer pass (Self, 0) keeps the line on the outer edge; the inner pass
			// (1) moves the client inside it.
			if (item == AdornmentItem.Background || (item == AdornmentItem.Self && flags == 0))
				return;

			inner.Inflate(-LineWidth, -LineWidth);
			outer.Inflate(-LineWidth, -LineWidth);
		}

		void IAdornment.GetInternalOffset(IAdornment adornment, DockArea dockArea, out int x, out int y)
		{
			x = 0; y = 0;
		}

		void IAdornment.Draw(Graphics g, Rectangle rc, Color clr)
		{
			DrawLines(g, rc, clr.IsEmpty ? Color : clr);
		}

		AdornmentFlags IAdornment.Draw(AdornmentItem item, IGraphicsEx gx, ref Rectangle rc, ref AdornmentInfo info, ref PaintInfo paint)
		{
			// When the paint asks for the background, the control's own border paints the frame
			// background behind it; bar frames take only the bar's back colour.
			if (!info.bNoBack && (paint.paintBar & PaintBar.Background) != 0)
			{
				Rectangle back = rc;

				if (item == AdornmentItem.Self && info.adornmentBack != null)
					info.adornmentBack.Draw(AdornmentItem.Background, gx, ref back, ref info, ref paint);
				else if (info.clrBack.A != 0)
				{
					using (Brush br = new SolidBrush(info.clrBack))
						gx.FillRectangle(br, back);
				}
			}

			if (!info.bNoAdornment)
				DrawLines(gx.Graphics, rc, Color);

			return BorderFlags;
		}

		IAdornmentHost IAdornment.Host
		{
			get { return host; }
			set { host = value; }
		}

		AdornmentFlags IAdornment.Flags
		{
			get { return BorderFlags; }
		}

		void IDisposable.Dispose()
		{
		}

		#endregion	// IAdornment

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			Serialize(persist);
		}
	}
}
