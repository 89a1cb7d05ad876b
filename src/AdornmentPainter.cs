using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient
{
	/// <summary>
	/// Static helpers shared by the painting, layout, persistence and UI code.
	/// </summary>
	internal static class AdornmentPainter
	{
		/// <summary>How DrawImage places the image in its rectangle.</summary>
		public enum DrawMode2
		{
			Center
		}

		#region Geometry

		public static void Swap<T>(ref T a, ref T b)
		{
			T t = a;
			a = b;
			b = t;
		}

		/// <summary>Turns a size by 90 degrees.</summary>
		public static void Rotate(ref Size size)
		{
			size = new Size(size.Height, size.Width);
		}

		/// <summary>Turns a rectangle by 90 degrees around its centre.</summary>
		public static void Rotate(ref Rectangle r)
		{
			int cx = r.X + r.Width / 2, cy = r.Y + r.Height / 2;
			r = new Rectangle(cx - r.Height / 2, cy - r.Width / 2, r.Height, r.Width);
		}

		/// <summary>a*b/c rounded half away from zero without overflow; -1 when c is 0 or the result overflows (as Win32 MulDiv).</summary>
		public static int MulDiv(int a, int b, int c)
		{
			if (c == 0)
				return -1;
			long p = (long)a * b, d = Math.Abs((long)c);
			long q = (Math.Abs(p) + d / 2) / d;
			if ((p < 0) != (c < 0))
				q = -q;
			return (q > int.MaxValue || q < int.MinValue) ? -1 : (int)q;
		}

		/// <summary>Clamps a coordinate to the range of a short.</summary>
		public static int ToShort(int value)
		{
			return Math.Max(short.MinValue, Math.Min(short.MaxValue, value));
		}

		/// <summary>Clamps value between two bounds given in either order.</summary>
		public static double Clamp(double value, double bound1, double bound2)
		{
			return Math.Max(Math.Min(bound1, bound2), Math.Min(Math.Max(bound1, bound2), value));
		}

		public static double Log(double value, double logBase)
		{
			return Math.Log(value, logBase);
		}

		/// <summary>
		/// Adds size to the sides of a margin rectangle (X = left, Y = top, Width = right,
		/// Height = bottom) named by the margin flags.
		/// </summary>
		public static void AddMargin(ref Rectangle margins, RepaintFlags sides, int size)
		{
			if ((sides & RepaintFlags.MarginLeft) != 0)
				margins.X += size;
			if ((sides & RepaintFlags.MarginTop) != 0)
				margins.Y += size;
			if ((sides & RepaintFlags.MarginRight) != 0)
				margins.Width += size;
			if ((sides & RepaintFlags.MarginBottom) != 0)
				margins.Height += size;
		}

		/// <summary>
		/// Places a rectangle of the given size inside r by the alignments. The flags swap Near
		/// and Far vertically (text turned by 90 degrees) and horizontally (right-to-left text).
		/// </summary>
		public static Rectangle AlignRectangle(ref Rectangle r, ref Size size, StringAlignment horz, StringAlignment vert, bool flipVert, bool flipHorz)
		{
			if (flipHorz)
				horz = (StringAlignment)(2 - (int)horz);
			if (flipVert)
				vert = (StringAlignment)(2 - (int)vert);
			return new Rectangle(Align(r.X, r.Width, size.Width, horz), Align(r.Y, r.Height, size.Height, vert), size.Width, size.Height);
		}

		static int Align(int pos, int extent, int length, StringAlignment alignment)
		{
			if (alignment == StringAlignment.Center)
				return pos + (extent - length) / 2;
			return alignment == StringAlignment.Far ? pos + extent - length : pos;
		}

		public static void CopyRectangle(out Rectangle target, ref Rectangle source)
		{
			target = source;
		}

		/// <summary>Unites each rectangle of target with the one at the same index of source.</summary>
		public static void RectangleUnion(Rectangle[] target, Rectangle[] source)
		{
			for (int i = 0; i < target.Length && i < source.Length; i++)
				target[i] = Rectangle.Union(target[i], source[i]);
		}

		/// <summary>Grows size to hold the other size.</summary>
		public static void GrowSize(Size other, ref Size size)
		{
			size.Width = Math.Max(size.Width, other.Width);
			size.Height = Math.Max(size.Height, other.Height);
		}

		/// <summary>
		/// The strips between outer and inner, indexed by DockArea (a side strip spans the whole
		/// side), and inner at index 4 and again at 5 (the run of the axis scroll bars). margin
		/// pixels at the bottom are left out.
		/// </summary>
		public static Rectangle[] GetMarginsArray(Rectangle outer, Rectangle inner, int margin)
		{
			Rectangle[] rects = new Rectangle[6];
			int bottom = outer.Bottom - margin;
			rects[(int)DockArea.Left] = Rectangle.FromLTRB(outer.Left, outer.Top, inner.Left, bottom);
			rects[(int)DockArea.Top] = Rectangle.FromLTRB(outer.Left, outer.Top, outer.Right, inner.Top);
			rects[(int)DockArea.Right] = Rectangle.FromLTRB(inner.Right, outer.Top, outer.Right, bottom);
			rects[(int)DockArea.Bottom] = Rectangle.FromLTRB(outer.Left, inner.Bottom, outer.Right, bottom);
			rects[4] = rects[5] = inner;
			return rects;
		}

		public static bool IsHorizontal(DockArea dock)
		{
			return dock == DockArea.Top || dock == DockArea.Bottom;
		}

		public static bool IsVertical(DockArea dock)
		{
			return dock == DockArea.Left || dock == DockArea.Right;
		}

		#endregion Geometry

		#region Colors and pens

		/// <summary>The RGB of color with the given alpha.</summary>
		public static Color ApplyAlpha(int alpha, Color color)
		{
			return Color.FromArgb(alpha, color);
		}

		/// <summary>Moves color percent of the way to target, keeping its alpha.</summary>
		static Color Mix(Color color, Color target, int percent)
		{
			return Color.FromArgb(color.A, color.R + (target.R - color.R) * percent / 100,
				color.G + (target.G - color.G) * percent / 100, color.B + (target.B - color.B) * percent / 100);
		}

		/// <summary>The colour a border effect gives to a fill colour.</summary>
		public static Color GetBorderEffectColor(BorderEffect effect, Color color)
		{
			switch (effect)
			{
				case BorderEffect.Light:
					return Mix(color, Color.White, 50);
				case BorderEffect.Raised:
				case BorderEffect.Dark:
					return Mix(color, Color.Black, 50);
				case BorderEffect.Shadow:
					return Mix(color, Color.Black, 75);
				case BorderEffect.Opposite:
					return Mix(color, color.GetBrightness() > 0.5f ? Color.Black : Color.White, 50);
			}
			return color;
		}

		/// <summary>A lighter and a darker shade of color.</summary>
		public static void Blend(Color color, out Color light, out Color dark)
		{
			light = Mix(color, Color.White, 33);
			dark = Mix(color, Color.Black, 33);
		}

		/// <summary>The shades used for 3D faces: shadow, light, highlight and the brightest spot.</summary>
		public static void GetShades(Color color, out Color shadow, out Color light, out Color highlight, out Color spot)
		{
			shadow = Mix(color, Color.Black, 50);
			light = Mix(color, Color.White, 50);
			highlight = Mix(color, Color.White, 75);
			spot = Mix(color, Color.White, 90);
		}

		public static Pen CreatePen(Brush brush)
		{
			return new Pen(brush);
		}

		public static Pen CreatePen(Color color, float width)
		{
			return new Pen(color, width);
		}

		/// <summary>A pen like pen in the colour the border effect gives to color.</summary>
		public static Pen CreateEffectPen(Pen pen, Color color, BorderEffect effect)
		{
			return new Pen(GetBorderEffectColor(effect, color), pen.Width);
		}

		public static Pen ClonePen(Pen pen)
		{
			return (Pen)pen.Clone();
		}

		public static bool IsSolidPen(Pen pen)
		{
			return pen.DashStyle == DashStyle.Solid;
		}

		/// <summary>True when the system draws flat (themed) controls.</summary>
		public static bool IsFlatStyle()
		{
			return Application.RenderWithVisualStyles;
		}

		/// <summary>True on displays of 256 colours or fewer, where dithering must be used.</summary>
		public static bool IsSmoothingForced()
		{
			return Screen.PrimaryScreen != null && Screen.PrimaryScreen.BitsPerPixel <= 8;
		}

		#endregion Colors and pens

		#region Fonts and UI

		/// <summary>A new font of the default chart font (Arial 8), owned by the caller.</summary>
		public static Font CreateDefaultFont()
		{
			return new Font("Arial", 8f);
		}

		/// <summary>Releases a font reference, disposing the font when dispose is true.</summary>
		public static void DisposeFont(ref Font font, bool dispose)
		{
			if (dispose && font != null)
				font.Dispose();
			font = null;
		}

		/// <summary>Lets the user pick a font; on cancel the font is kept and changed is cleared.</summary>
		public static Font HandleFontDialog(Font font, ref bool changed)
		{
			using (FontDialog dialog = new FontDialog())
			{
				if (font != null)
					dialog.Font = font;
				if (dialog.ShowDialog() == DialogResult.OK)
					return dialog.Font;
			}
			changed = false;
			return font;
		}

		/// <summary>Fills a combo box with the numbers from first to last.</summary>
		public static void Fill(ComboBox comboBox, int first, int last)
		{
			comboBox.Items.Clear();
			for (int i = first; i <= last; i++)
				comboBox.Items.Add(i);
		}

		/// <summary>Fills a combo box with the values of an enum, in value order.</summary>
		public static void FillWithEnum(ComboBox comboBox, Type enumType)
		{
			comboBox.Items.Clear();
			foreach (object value in Enum.GetValues(enumType))
				comboBox.Items.Add(value);
		}

		/// <summary>Fills a combo box with count table strings whose keys are keyFormat with 0, 1, ...</summary>
		public static void FillWithStrings(ComboBox comboBox, IAmbient ambient, string keyFormat, int count)
		{
			comboBox.Items.Clear();
			for (int i = 0; i < count; i++)
				comboBox.Items.Add(ambient.GetStringFromTable(string.Format(CultureInfo.InvariantCulture, keyFormat, i)));
		}

		/// <summary>Draws a combo box frame with its drop-down button and returns the edit area.</summary>
		public static Rectangle DrawComboFrame(Graphics g, Rectangle r, bool enabled)
		{
			int w = SystemInformation.VerticalScrollBarWidth;
			ControlPaint.DrawBorder3D(g, r, Border3DStyle.Sunken);
			ControlPaint.DrawComboButton(g, new Rectangle(r.Right - w - 2, r.Y + 2, w, r.Height - 4), enabled ? ButtonState.Normal : ButtonState.Inactive);
			return new Rectangle(r.X, r.Y, r.Width - w - 2, r.Height);
		}

		/// <summary>Draws a palette list item: its first 8 series colours as swatches filling the item.</summary>
		public static void DrawPaletteItem(Graphics g, Rectangle r, string paletteName, bool selected)
		{
			g.FillRectangle(selected ? SystemBrushes.Highlight : SystemBrushes.Window, r);
			Palette palette = new Palette(paletteName);
			r.Inflate(-2, -2);
			int cell = Math.Max(r.Width / 8, 2);
			for (int i = 0; i < 8; i++)
			{
				Rectangle box = new Rectangle(r.X + i * cell, r.Y, cell - 1, r.Height - 1);
				using (Brush brush = new SolidBrush(palette.GetSeriesColor(i)))
					g.FillRectangle(brush, box);
				g.DrawRectangle(SystemPens.WindowFrame, box);
			}
		}

		public static DrawItemCmdEventArgs ToCommandArgs(DrawItemEventArgs e, Font font, int index)
		{
			return new DrawItemCmdEventArgs(e.Graphics, font != null ? font : e.Font, e.Bounds, index, (DrawItemCmdState)e.State, e.Index, 0);
		}

		public static MeasureItemCmdEventArgs ToCommandArgs(MeasureItemEventArgs e, Font font, int index, int subIndex)
		{
			return new MeasureItemCmdEventArgs(e.Graphics, font, index, subIndex);
		}

		public static int GetClickCount(MouseEventArgs e)
		{
			return e.Clicks;
		}

		/// <summary>A left click with Ctrl, Shift and Alt held opens the logo overlay.</summary>
		public static bool IsLogoGesture(MouseEventArgs e)
		{
			return e.Button == MouseButtons.Left && Control.ModifierKeys == (Keys.Control | Keys.Shift | Keys.Alt);
		}

		/// <summary>
		/// Scrolls the contents of rect by dx, dy. The area is repainted instead of copied, which
		/// gives the same picture (EditFlags.Invalidate asks for the invalidation).
		/// </summary>
		public static void ScrollRectangle(Control control, int dx, int dy, Rectangle rect, EditFlags flags)
		{
			if ((flags & EditFlags.Invalidate) != 0)
				control.Invalidate(rect);
		}

		/// <summary>
		/// Puts an enhanced metafile handle (format 14, the only one callers pass) on the clipboard
		/// through the managed Clipboard, since user32 does not exist under Mono.
		/// </summary>
		public static void SetClipboardData(Control owner, int format, IntPtr data)
		{
			Clipboard.SetDataObject(new DataObject(DataFormats.EnhancedMetafile, new Metafile(data, true)), true);
		}

		#endregion Fonts and UI

		#region Objects, resources and text

		public static void DisposeObject(object obj)
		{
			IDisposable disposable = obj as IDisposable;
			if (disposable != null)
				disposable.Dispose();
		}

		public static object LoadResource(ResourceSet resourceSet, string name, bool throwOnError)
		{
			return resourceSet.GetObject(name);
		}

		/// <summary>A graphics for measuring: the control's when it has a window, else a bitmap's.</summary>
		public static IGraphicsEx CreateGraphics(IAmbient ambient)
		{
			Control control = ambient as Control;
			IGraphicsEx gx = new GraphicsEx(control != null && control.IsHandleCreated ? control.CreateGraphics() : null);
			if (ambient != null)
				ambient.PrepareGraphics(gx);
			return gx;
		}

		public static Version GetVersion()
		{
			return typeof(AdornmentPainter).Assembly.GetName().Version;
		}

		public static bool IsNullOrEmpty(string s)
		{
			return string.IsNullOrEmpty(s);
		}

		public static bool IsRightToLeft(CultureInfo culture)
		{
			return culture.TextInfo.IsRightToLeft;
		}

		/// <summary>Encodes text for HTML output as the flags ask.</summary>
		public static string FormatText(CultureInfo culture, string text, GetInfoStringFlag flags)
		{
			StringBuilder sb = new StringBuilder(text);
			if ((flags & GetInfoStringFlag.EncodeTag) != 0)
				sb.Replace("<", "&lt;").Replace(">", "&gt;");
			if ((flags & GetInfoStringFlag.EncodeNewLine) != 0)
				sb.Replace("\n", "<BR>");
			if ((flags & GetInfoStringFlag.EncodeWhite) != 0)
				sb.Replace(" ", "%20");
			return sb.ToString();
		}

		/// <summary>Reads a stored bool: "True"/"False" in any case, or 1.</summary>
		public static void ParseBool(string s, out bool value)
		{
			value = s == "1" || string.Compare(s, bool.TrueString, StringComparison.OrdinalIgnoreCase) == 0;
		}

		/// <summary>Reads a colour written as a name or as #RRGGBB / #AARRGGBB; throws XmlException when invalid.</summary>
		public static Color ParseColor(string s)
		{
			if (s.StartsWith("#"))
			{
				int argb;
				if (!int.TryParse(s.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out argb))
					throw new System.Xml.XmlException(s);
				return s.Length <= 7 ? Color.FromArgb(255, Color.FromArgb(argb)) : Color.FromArgb(argb);
			}
			Color color = Color.FromName(s);
			if (!color.IsKnownColor)
				throw new System.Xml.XmlException(s);
			return color;
		}

		/// <summary>Reads a point written as "{X=1,Y=2}" (or "1,2").</summary>
		public static Point ParsePoint(string s)
		{
			string[] parts = s.Trim('{', '}').Split(',');
			return new Point(int.Parse(parts[0].Substring(parts[0].IndexOf('=') + 1), CultureInfo.InvariantCulture),
				int.Parse(parts[1].Substring(parts[1].IndexOf('=') + 1), CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Reads or writes one flag bit as a named bool. bitMeansTrue false stores the bit
		/// inverted (e.g. Hide as Visible). Returns flags with the bit as read.
		/// </summary>
		public static uint SerializeFlag(IPersistBase persist, string name, uint flags, uint mask, bool defaultValue, bool bitMeansTrue)
		{
			bool value = ((flags & mask) != 0) == bitMeansTrue;
			persist.Serialize(name, ref value, defaultValue);
			return value == bitMeansTrue ? flags | mask : flags & ~mask;
		}

		#endregion Objects, resources and text

		#region Adornments

		/// <summary>Paints a background: through the adornment when there is one, else with the colour.</summary>
		public static void PaintAdornment(ref PaintInfo paintInfo, ref Rectangle r, IAdornment adornment, Color color)
		{
			if (adornment != null)
			{
				paintInfo.adornmentInfo.clrBack = color;
				adornment.Draw(AdornmentItem.Background, paintInfo.gx, ref r, ref paintInfo.adornmentInfo, ref paintInfo);
			}
			else
			{
				using (Brush brush = new SolidBrush(color))
					paintInfo.gx.FillRectangle(brush, r);
			}
		}

		public static void PaintAdornment(IGraphicsEx gx, ref Rectangle r, IAdornment adornment, Color color)
		{
			PaintInfo paintInfo = new PaintInfo();
			paintInfo.gx = gx;
			PaintAdornment(ref paintInfo, ref r, adornment, color);
		}

		/// <summary>Draws an image with the given opacity; pixels of backColor are left out.</summary>
		public static void DrawImage(IGraphicsEx gx, ref Rectangle r, Image image, DrawMode2 mode, Color backColor, float alpha)
		{
			Rectangle dest = new Rectangle(r.X + (r.Width - image.Width) / 2, r.Y + (r.Height - image.Height) / 2, image.Width, image.Height);
			using (ImageAttributes attributes = new ImageAttributes())
			{
				ColorMatrix matrix = new ColorMatrix();
				matrix.Matrix33 = alpha;
				attributes.SetColorMatrix(matrix);
				attributes.SetColorKey(backColor, backColor);
				gx.DrawImage(image, dest, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
			}
		}

		#endregion Adornments
	}
}
