/*
 * Draws strings through an IGraphicsEx wrapper using a fixed StringFormat, brush and rotation, and
 * can read a small tag markup (b, i, s, u, and font with color and face) as rich text. Plain text
 * goes straight to the wrapper's DrawString or DrawStringAngle. Rich text is first parsed by the
 * nested RichTextLayout into fragments, each with its own font, brush and measured width, and the
 * DrawString overloads draw these fragments left to right. The parsed layout is cached in
 * textFragments and shared by GetTextBounds and the drawing methods; drawing releases it
 * afterwards, and a colour change drops it.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using System.Xml;
using System.Globalization;

namespace DravoTec.NetIEClient.Internal
{
	public class DrawText : IDisposable
	{
		StringFormat sf = null;
		SolidBrush brush;
		/// <summary>
		/// Rotation in degrees as handed to DrawStringAngle and Matrix.Rotate; zero selects the
		/// unrotated drawing calls.
		/// </summary>
		float angle = 0F;
		/// <summary>
		/// When set, rotated rectangle drawing pivots on the rectangle's centre instead of using
		/// the DrawStringAngle overload without a pivot.
		/// </summary>
		bool rotateCenter = false;

		bool usesRichText = false;
		/// <summary>
		/// Cached parse of the last rich text; SetText reuses it only while the source string is
		/// unchanged.
		/// </summary>
		RichTextLayout textFragments = null;

		/// <summary>
		/// Copies the settings of another instance but uses a new colour. The StringFormat is
		/// cloned, so later temporary alignment changes here leave the reference untouched; no
		/// cached layout is copied.
		/// </summary>
		public DrawText(DrawText reference, Color clr)
		{
			this.angle = reference.angle;
			this.rotateCenter = reference.rotateCenter;
			this.sf = (StringFormat)reference.sf.Clone();
			this.brush = new SolidBrush(clr);
			this.usesRichText = reference.usesRichText;
		}

		public DrawText(Color color, StringAlignment alignment, StringAlignment lineAlignment, DrawTextStyles styles, int angle)
		{
			// The angle argument is in tenths of a degree with its sign flipped, so 450 becomes
			// -45 degrees.
			this.angle = (float)(-angle/10.0);
			this.usesRichText = (styles & DrawTextStyles.RichText) != 0;
			// The typographic format is used only for far-aligned, unrotated text when the caller
			// requests it, and three of its flags are then cleared.
			if (alignment == StringAlignment.Far && (styles & DrawTextStyles.RightAlignBug) != 0 && this.angle == 0)
			{
				// bug fix for .NET Framework version 1.0 and 1.1
				sf = new StringFormat(StringFormat.GenericTypographic);
				sf.FormatFlags &= ~(StringFormatFlags.LineLimit | StringFormatFlags.NoClip | StringFormatFlags.FitBlackBox);
			}
			else
				sf = new StringFormat();
			sf.Alignment = alignment;
			sf.Trimming = StringTrimming.None;
			if ((styles & DrawTextStyles.NoClipping) != 0)
			{
				sf.FormatFlags |= StringFormatFlags.NoClip;
			}
			// Wrapping is allowed only when SingleLine is absent and WordBreak is present; every
			// other combination sets NoWrap.
			if ((styles & DrawTextStyles.SingleLine) != 0)
			{
				sf.FormatFlags |= StringFormatFlags.NoWrap;
			}
			else
			{
				if ((styles & DrawTextStyles.WordBreak) == 0)
					sf.FormatFlags |= StringFormatFlags.NoWrap;
			}
			sf.LineAlignment = lineAlignment;
			this.brush = new SolidBrush(color);
		}

		public DrawText(Color color, StringAlignment alignment, StringAlignment lineAlignment) : this(color, alignment, lineAlignment, DrawTextStyles.SingleLine, 0)
		{
		}

		public DrawText(Color color, StringAlignment alignment, StringAlignment lineAlignment, DrawTextStyles styles) : this(color, alignment, lineAlignment, styles, 0)
		{
		}

		public DrawText(Color color, StringAlignment alignment, StringAlignment lineAlignment, DrawTextStyles style, int angle, bool rotateCenter) : this(color, alignment, lineAlignment, style, angle)
		{
			this.rotateCenter = rotateCenter;
		}

		/// <summary>
		/// Releases the format, the brush and any fonts held by a cached rich-text layout.
		/// </summary>
		public void Dispose()
		{
			if (sf != null)
				sf.Dispose();
			if (brush != null)
				brush.Dispose();
			if (textFragments != null)
				textFragments.ReleaseFonts();
		}

		/// <summary>
		/// An empty clrText keeps the configured brush. Otherwise a temporary brush is swapped in
		/// for one call, disposed, and the original is restored.
		/// </summary>
		public void DrawString(IGraphicsEx gx, Font font, string s, ref Rectangle r, Color clrText)
		{
			if (!clrText.IsEmpty)
			{
				SolidBrush clr = brush;
				brush = new SolidBrush(clrText);
				DrawString(gx, font, s, ref r);
				brush.Dispose();
				brush = clr;
			}
			else
			{
				DrawString(gx, font, s, ref r);
			}
		}

		/// <summary>
		/// Overrides the vertical alignment for one call and restores it, so the instance's
		/// configured value is unchanged afterwards.
		/// </summary>
		public void DrawString(IGraphicsEx gx, Font font, string s, ref Rectangle r, StringAlignment newlineAlignment)
		{
			StringAlignment al = sf.LineAlignment;
			sf.LineAlignment = newlineAlignment;
			DrawString(gx, font, s, ref r);
			sf.LineAlignment = al;
		}

		public void DrawString(IGraphicsEx gx, Font font, string s, Point p, StringAlignment newlineAlignment)
		{
			StringAlignment al = sf.LineAlignment;
			sf.LineAlignment = newlineAlignment;
			DrawString(gx, font, s, p);
			sf.LineAlignment = al;
		}

		/// <summary>
		/// Rich text is laid out, and its whole-line rectangle is placed around pt from the current
		/// alignments. Fragments are then drawn side by side from that rectangle's left edge with
		/// Near alignment, each rotated around pt. Empty strings take the plain path.
		/// </summary>
		public void DrawString(IGraphicsEx gx, Font font, string text, Point pt)
		{
			if (usesRichText && text.Length > 0)
			{
				SetText(text, font, gx);
				Rectangle r;
				GetTextBounds(pt, textFragments.GetSize(), out r);
				StringAlignment al = sf.Alignment;
				sf.Alignment = StringAlignment.Near;
				foreach (RichTextLayout.TextFragment sa in textFragments)
				{
					r.Width = sa.width;
					gx.DrawStringAngle(sa.text, sa.font, sa.brush, r, sf, angle, pt);
					r.X += sa.width;
				}
				sf.Alignment = al;
				textFragments.ReleaseFonts();
				textFragments = null;
				return;
			}
			DrawString(gx, font, brush, text, pt);
		}

		/// <summary>
		/// The rich line is positioned inside r by hand: with r.X 0, r.Right 200 and a 60-pixel
		/// line, Center puts it at 70, Far at 140, and Near keeps r.X. Alignment is then forced to
		/// Near so each fragment starts where the previous one ended.
		/// </summary>
		public void DrawString(IGraphicsEx gx, Font font, string text, ref Rectangle r)
		{
			if (usesRichText && text.Length > 0)
			{
				SetText(text, font, gx);
				Rectangle rt = r;
				Size bt = textFragments.GetSize();
				rt.Width = bt.Width;
				StringAlignment al = sf.Alignment;
				switch (al)
				{
				case StringAlignment.Center:
					rt.X = (r.X + r.Right - rt.Width) / 2;
					break;
				case StringAlignment.Far:
					rt.X = r.Right - rt.Width;
					break;
				}
				sf.Alignment = StringAlignment.Near;
				Point rotationCenter;
				// Point.Empty marks that each fragment goes through the private overload, which
				// applies the angle itself. Otherwise every fragment pivots on the centre of r, so
				// the line turns as one piece.
				if (angle == 0 || !rotateCenter)
					rotationCenter = Point.Empty;
				else
					rotationCenter = new Point((r.X + r.Right) / 2, (r.Y + r.Bottom) / 2);
				foreach (RichTextLayout.TextFragment sa in textFragments)
				{
					rt.Width = sa.width;
					if (rotationCenter.IsEmpty)
						DrawString(gx, sa.font, sa.brush, sa.text, rt);
					else
						gx.DrawStringAngle(sa.text, sa.font, sa.brush, rt, sf, angle, rotationCenter);
					rt.X += sa.width;
				}
				sf.Alignment = al;
				textFragments.ReleaseFonts();
				textFragments = null;
				return;
			}
			DrawString(gx, font, brush, text, r);
		}

		void DrawString(IGraphicsEx gx, Font font, Brush brush, string text, Rectangle r)
		{
			if (angle == 0)
				gx.DrawString(text, font, brush, r, sf);
			else if (rotateCenter)
			{
				Point pt = new Point((r.X + r.Right) / 2, (r.Y + r.Bottom) / 2);
				gx.DrawStringAngle(text, font, brush, r, sf, angle, pt);
			}
			else
				gx.DrawStringAngle(text, font, brush, r, sf, angle);
		}

		/// <summary>
		/// Point drawing ignores rotateCenter; rotated text uses the DrawStringAngle overload
		/// without a pivot.
		/// </summary>
		void DrawString(IGraphicsEx gx, Font font, Brush brush, string text, Point pt)
		{
			if (angle != 0)
			{
				gx.DrawStringAngle(text, font, brush, pt, sf, angle);
			}
			else
			{
				gx.DrawString(text, font, brush, pt.X, pt.Y, sf);
			}
		}

		/// <summary>
		/// Reparses only when the text differs from the cached source, releasing the old layout's
		/// fonts first. The new layout captures the brush current at this moment.
		/// </summary>
		void SetText(string text, Font font, IGraphicsEx gx)
		{
			if (textFragments != null)
			{
				if (textFragments.GetSourceText() == text)
				{
					return;
				}
				textFragments.ReleaseFonts();
			}
			textFragments = new RichTextLayout(text, brush, font, gx);
		}

		/// <summary>
		/// Measures the size and area of a text fragment
		/// </summary>
		/// <param name="gx">Graphics object</param>
		/// <param name="font">Original font</param>
		/// <param name="text">Text to measure</param>
		/// <param name="pt">Coordinate of the text</param>
		/// <param name="boundingRectangle">Unrotated bounding rectangle of the text</param>
		/// <returns>The rotated corners of the text, or null when the text is not rotated</returns>
		public Point[] GetTextBounds(IGraphicsEx gx, Font font, string text, Point pt, out Rectangle boundingRectangle)
		{
			Size textSize;

			// The rich layout stays cached after measuring, so a following draw of the same text
			// reuses it. Plain text is measured by the wrapper.
			if (usesRichText)
			{
				SetText(text, font, gx);
				textSize = textFragments.GetSize();
			}
			else
			{
				textSize = gx.MeasureString(text, font).ToSize();
			}

			GetTextBounds(pt, textSize, out boundingRectangle);

			if (angle == 0F)
			{
				return null;
			}

			Point[] boundingPoints = new Point[4];
			boundingPoints[0] = new Point(boundingRectangle.Left, boundingRectangle.Top);
			boundingPoints[1] = new Point(boundingRectangle.Right, boundingRectangle.Top);
			boundingPoints[2] = new Point(boundingRectangle.Right, boundingRectangle.Bottom);
			boundingPoints[3] = new Point(boundingRectangle.Left, boundingRectangle.Bottom);

			// Translating, rotating and translating back makes the corners turn around pt rather
			// than around the origin.
			using (Matrix m = new Matrix())
			{
				m.Translate(pt.X, pt.Y);
				m.Rotate(angle);
				m.Translate(-pt.X, -pt.Y);
				m.TransformPoints(boundingPoints);
				return boundingPoints;
			}
		}

		/// <summary>
		/// Gets the location and size of the bounding rectangle of a specific text
		/// </summary>
		/// <param name="textPoint">Coordinates of the text</param>
		/// <param name="textSize">Size of the text</param>
		/// <param name="resultRectangle">Bounding rectangle of the text</param>
		private void GetTextBounds(Point textPoint, Size textSize, out Rectangle resultRectangle)
		{
			// Calculating the graphical bounds of the text
			resultRectangle = new Rectangle(0, 0, textSize.Width, textSize.Height);

			// The alignments anchor the rectangle at textPoint. With point (100, 50), size 40 by
			// 21 and Center on both axes, Y is 50 - 11 = 39 and X is 100 - 20 = 80; adding one
			// before halving rounds odd sizes up. Far, the default case, puts the text above or
			// left of the point.
			switch (sf.LineAlignment)
			{
				case StringAlignment.Near:
					resultRectangle.Y = textPoint.Y;
					break;
				case StringAlignment.Center:
					resultRectangle.Y = textPoint.Y - ((textSize.Height + 1) >> 1);
					break;
				default:
					resultRectangle.Y = textPoint.Y - textSize.Height;
					break;
			}

			switch (sf.Alignment)
			{
				case StringAlignment.Near:
					resultRectangle.X = textPoint.X;
					break;
				case StringAlignment.Center:
					resultRectangle.X = textPoint.X - ((textSize.Width + 1) >> 1);
					break;
				default:
					resultRectangle.X = textPoint.X - textSize.Width;
					break;
			}
		}

        /// <summary>Color of the text</summary>
		public Color Color
		{
			get
			{
				return brush.Color;
			}
			set
			{
				// A changed colour drops the cached layout, whose fragments hold the old brush,
				// before that brush is disposed.
				if (brush == null)
					brush = new SolidBrush(value);
				else if (brush.Color != value)
				{
					if (textFragments != null)
						textFragments.ReleaseFonts();
					textFragments = null;
					brush.Dispose();
					brush = new SolidBrush(value);
				}
			}
		}

		/// <summary>Gets the horizontal alignment of the text</summary>
		public StringAlignment Alignment
		{
			get
			{
				return sf.Alignment;
			}
		}

		/// <summary>Gets the vertical alignment of the text</summary>
		public StringAlignment LineAlignment
		{
			get
			{
				return sf.LineAlignment;
			}
		}

		/// <summary>Gets the formatting flags of the current text</summary>
		public StringFormatFlags FormatFlags
		{
			get
			{
				return sf.FormatFlags;
			}
		}

		/// <summary>Converts rich text to plain text</summary>
		/// <param name="text">Original</param>
		/// <returns>String</returns>
		public static string RichTextToPlainText(string text)
		{
			// Drops everything from each '<' through the next '>', and an unclosed '<' ends the
			// output. For example, "a<b>c</b>d" gives "acd" and "a<b" gives "a"; entities are left
			// as written.
			int textLength = text.Length;
			StringBuilder sb = new StringBuilder(textLength);
			for (int i = 0; i < textLength; ++i)
			{
				char c = text[i];
				if (c == '<')
				{
					i = text.IndexOf('>', i + 1);
					if (i < 0)
						break;
					continue;
				}
				sb.Append(c);
			}
			return sb.ToString();
		}

		/// <summary>Gets or sets the trimming of the text</summary>
		public StringTrimming Trimming
		{
			get
			{
				return sf.Trimming;
			}
			set
			{
				sf.Trimming = value;
			}
		}

		/// <summary>
		/// Parses the markup once into measured fragments and enumerates them in text order. The
		/// total width is the sum of the fragment widths, and the height is that of the tallest
		/// fragment.
		/// </summary>
		private class RichTextLayout : IEnumerable
		{
			public class TextFragment
			{
				public string text;
				public Brush brush;
				public Font font;
				public int width;
			}

			ArrayList textFragments;
			Size size;
			string text;
			/// <summary>
			/// The font passed in. ReleaseFonts skips fragments that use it and disposes the styled
			/// fonts created while parsing.
			/// </summary>
			Font fontBase;

			public RichTextLayout(string str, Brush sbFore, Font fontBase, IGraphicsEx gx)
			{
				// Wrapping the text in one root element lets input with several elements, or none,
				// parse as a single document; external resolution is switched off.
				XmlTextReader xr = new XmlTextReader(new StringReader("<a>" + str + "</a>"));
				xr.XmlResolver = null;
				// Saves the fonts to restore at each closing tag; for font tags, the brush is
				// saved beneath the font.
				Stack fonts = new Stack();
				this.fontBase = fontBase;
				this.text = str;
				this.textFragments = new ArrayList();
				this.size = new Size(0, 0);
				CultureInfo cult = CultureInfo.InvariantCulture;
				try
				{
					bool more = xr.Read();
					while (more)
					{
						xr.MoveToContent();
						// Tag names match case-insensitively. Text nodes have no name and become
						// fragments with the current font and brush.
						string nm = xr.Name.ToLower(cult);
						if (nm.Length == 0)
						{
							TextFragment sa = new TextFragment();
							sa.text = xr.Value;
							sa.font = fontBase;
							sa.brush = sbFore;
							Size s = MeasureString(gx.Graphics, sa.text, fontBase);
							sa.width = s.Width;
							textFragments.Add(sa);
							size.Width += sa.width;
							if (s.Height > size.Height) size.Height = s.Height;
							more = xr.Read();
							continue;
						}
						// Self-closing tags are skipped so they push nothing that no end tag would
						// pop; unknown tags are ignored too.
						if (!xr.IsEmptyElement)
						{
							switch (nm)
							{
								case "b":
									ApplyStyle(xr, fonts, ref fontBase, FontStyle.Bold);
									break;
								case "i":
									ApplyStyle(xr, fonts, ref fontBase, FontStyle.Italic);
									break;
								case "s":
									ApplyStyle(xr, fonts, ref fontBase, FontStyle.Strikeout);
									break;
								case "u":
									ApplyStyle(xr, fonts, ref fontBase, FontStyle.Underline);
									break;
								case "font":
									if (xr.IsStartElement())
									{
										string colorName = xr.GetAttribute("color");
										fonts.Push(sbFore);
										fonts.Push(fontBase);
										if (colorName != null)
											try
											{
												// A colour that fails with XmlException leaves the
												// previous brush in effect.
												Color clr = AdornmentPainter.ParseColor(colorName);
												sbFore = new SolidBrush(clr);
											} catch (XmlException) {}
										string faceName = xr.GetAttribute("face");
										if (faceName != null) fontBase = new Font(faceName, fontBase.SizeInPoints, fontBase.Style);
									}
									else
									{
										fontBase = (Font)fonts.Pop();
										sbFore = (Brush)fonts.Pop();
									}
									break;
							}
						}
						xr.Read();
					}
				} catch (XmlException) {}
				xr.Close();
			}

			/// <summary>
			/// Disposes the styled fonts and drops the fragment list, so later calls do nothing.
			/// </summary>
			public void ReleaseFonts()
			{
				if (textFragments != null)
				{
					foreach (TextFragment sa in textFragments)
					{
						if (sa.font != fontBase)
							sa.font.Dispose();
					}
					textFragments = null;
				}
			}

			private static void ApplyStyle(XmlTextReader xr, Stack fonts, ref Font fontBase, FontStyle fs)
			{
				if (xr.IsStartElement())
				{
					fonts.Push(fontBase);
					fontBase = new Font(fontBase, fontBase.Style|fs);
				}
				else
				{
					fontBase = (Font)fonts.Pop();
				}
			}

			/// <summary>
			/// Measures the string's character range in a 1000 by 1000 box and returns its right
			/// and bottom edges plus one, truncated. An empty string measures as zero.
			/// </summary>
			private static Size MeasureString(Graphics gx, string s, Font font)
			{
				if (s.Length == 0) return Size.Empty;
				StringFormat sf = new StringFormat();
				sf.Trimming = StringTrimming.None;
				RectangleF r = new RectangleF(0f, 0f, 1000f, 1000f);
				CharacterRange[] ranges = new CharacterRange[] {new CharacterRange(0, s.Length)};
				Region[] regions = new Region[1];
				sf.SetMeasurableCharacterRanges(ranges);
				regions = gx.MeasureCharacterRanges(s, font, r, sf);
				r = regions[0].GetBounds(gx);
				return new Size((int)(r.Right + 1), (int)(r.Bottom + 1));
			}

			public Size GetSize()
			{
				return size;
			}

			public string GetSourceText()
			{
				return text;
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return textFragments.GetEnumerator();
			}
		}
	}
}
