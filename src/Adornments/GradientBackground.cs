/*
 * Paints a chart background as a left-to-right gradient or a single solid colour, and reports
 * changes to the host it is attached to. Each property setter stores its value and then calls
 * OnChanged, which marks the host's adornment dirty once a host has been assigned through
 * IAdornment.Host. Both IAdornment.Draw overloads go through Fill, so the picture does not depend
 * on which one the chart calls. Persistence writes the fields directly, so loading a saved chart
 * does not notify the host.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient.Adornments
{
	/// <summary>
	/// A background filled from ColorFrom to ColorTo. A type other than Horizontal fills ColorFrom
	/// alone, which is why Chart.ShouldSerializeBackground reads ColorTo only for Horizontal.
	/// </summary>
	public class GradientBackground : IBackgroundAdornment, IPersistable
	{
		private static readonly Color DefaultColorFrom = Color.White;
		private static readonly Color DefaultColorTo = Color.Gainsboro;

		/// <summary>
		/// Null until the chart assigns it; until then, property changes are stored silently.
		/// </summary>
		private IAdornmentHost host;
		private GradientType type;
		private Color colorFrom = DefaultColorFrom;
		private Color colorTo = DefaultColorTo;

		public GradientBackground() : this(GradientType.Horizontal)
		{
		}

		public GradientBackground(GradientType type)
		{
			this.type = type;
		}

		public GradientType Type
		{
			get { return type; }
			set
			{
				type = value;
				OnChanged();
			}
		}

		public Color ColorFrom
		{
			get { return colorFrom; }
			set
			{
				colorFrom = value;
				OnChanged();
			}
		}

		public Color ColorTo
		{
			get { return colorTo; }
			set
			{
				colorTo = value;
				OnChanged();
			}
		}

		public bool ShouldSerializeColorFrom()
		{
			return colorFrom != DefaultColorFrom;
		}

		public bool ShouldSerializeColorTo()
		{
			return colorTo != DefaultColorTo;
		}

		/// <summary>
		/// Calls the host with both flags false.
		/// </summary>
		private void OnChanged()
		{
			if (host != null)
				host.OnAdornmentDirty(false, false);
		}

		private void Fill(Graphics g, Rectangle rc)
		{
			// An empty rectangle is skipped because LinearGradientBrush throws an
			// ArgumentException for a zero width or height.
			if (rc.Width <= 0 || rc.Height <= 0)
				return;

			using (Brush br = type == GradientType.Horizontal ?
				(Brush)new LinearGradientBrush(rc, colorFrom, colorTo, LinearGradientMode.Horizontal) : new SolidBrush(colorFrom))
				g.FillRectangle(br, rc);
		}

		#region IAdornment

		void IAdornment.RecalcLayout(AdornmentItem item, ref Rectangle inner, ref Rectangle outer, int flags)
		{
		}

		void IAdornment.GetInternalOffset(IAdornment adornment, DockArea dockArea, out int x, out int y)
		{
			x = 0; y = 0;
		}

		void IAdornment.Draw(Graphics g, Rectangle rc, Color color)
		{
			Fill(g, rc);
		}

		AdornmentFlags IAdornment.Draw(AdornmentItem item, IGraphicsEx gx, ref Rectangle rc, ref AdornmentInfo info, ref PaintInfo paint)
		{
			Fill(gx.Graphics, rc);
			return 0;
		}

		IAdornmentHost IAdornment.Host
		{
			get { return host; }
			set { host = value; }
		}

		/// <summary>
		/// The single colour the chart sees is ColorFrom, so setting it also notifies the host.
		/// </summary>
		Color IAdornment.Color
		{
			get { return ColorFrom; }
			set { ColorFrom = value; }
		}

		AdornmentFlags IAdornment.Flags
		{
			get { return 0; }
		}

		void IDisposable.Dispose()
		{
		}

		#endregion	// IAdornment

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			// Type is stored only when it differs from Horizontal; the colours are read and
			// written into the fields with no setter, hence no OnChanged.
			type = (GradientType)persist.Serialize("Type", type, GradientType.Horizontal);
			persist.Serialize("ColorFrom", ref colorFrom);
			persist.Serialize("ColorTo", ref colorTo);
		}
	}
}
