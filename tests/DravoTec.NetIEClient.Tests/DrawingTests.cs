/*
 * Checks GraphicsEx output by drawing on a white bitmap and measuring the pixels: the ink bounds
 * of text turned by an angle, and the count of grey pixels on a line.
 */
using System.Drawing;
using DravoTec.NetIEClient.Internal;
using Xunit;

namespace DravoTec.NetIEClient.Tests
{
	public class DrawingTests
	{
		// Bounds of the pixels that are not white.
		static Rectangle Ink(Bitmap b)
		{
			// Bounds start inverted; with no ink, the 200×200 bitmap gives FromLTRB(200, 200, 0,
			// 0), a rectangle of width -200.
			int l = b.Width, t = b.Height, r = -1, btm = -1;
			for (int y = 0; y < b.Height; y++)
				for (int x = 0; x < b.Width; x++)
					if (b.GetPixel(x, y).ToArgb() != Color.White.ToArgb())
					{
						l = System.Math.Min(l, x); r = System.Math.Max(r, x);
						t = System.Math.Min(t, y); btm = System.Math.Max(btm, y);
					}
			// r and btm are the last inked indices, and FromLTRB's right and bottom are exclusive,
			// hence + 1.
			return Rectangle.FromLTRB(l, t, r + 1, btm + 1);
		}

		static Rectangle DrawTurned(float angle)
		{
			using (Bitmap b = new Bitmap(200, 200))
			using (Graphics g = Graphics.FromImage(b))
			using (GraphicsEx gx = new GraphicsEx(g, false))
			using (Font font = new Font(FontFamily.GenericSansSerif, 12))
			using (StringFormat f = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
			{
				g.Clear(Color.White);
				// The rectangle (60, 20, 80, 160) is centred on (100, 100), and the string is
				// wider than tall when flat.
				gx.DrawStringAngle("WWWWWWW", font, Brushes.Black, new Rectangle(60, 20, 80, 160), f, angle);
				return Ink(b);
			}
		}

		// Axis and title text turned about the centre of its rectangle stays centred there.
		[Fact]
		public void DrawStringAngleTurnsTextAboutItsRectangle()
		{
			Rectangle flat = DrawTurned(0), turned = DrawTurned(90);
			Assert.True(flat.Width > flat.Height);
			Assert.True(turned.Height > turned.Width);
			// Turned by 90 degrees, the text's height should match its flat width within 3 pixels.
			Assert.InRange(turned.Height, flat.Width - 3, flat.Width + 3);
			Assert.InRange(turned.X + turned.Width / 2, 95, 105);
			Assert.InRange(turned.Y + turned.Height / 2, 95, 105);
		}

		static int GreyPixels(SmoothFlags smooth)
		{
			using (Bitmap b = new Bitmap(60, 60))
			using (Graphics g = Graphics.FromImage(b))
			using (GraphicsEx gx = new GraphicsEx(g, false))
			{
				g.Clear(Color.White);
				gx.Smooth = smooth;
				gx.DrawLine(Pens.Black, 5, 5, 55, 30);
				int n = 0;
				for (int y = 0; y < 60; y++)
					for (int x = 0; x < 60; x++)
					{
						Color c = b.GetPixel(x, y);
						// Only shades strictly between black and white count, so an aliased black
						// line gives 0.
						if (c.R > 0 && c.R < 255)
							n++;
					}
				return n;
			}
		}

		[Fact]
		public void SmoothAntialiasesOnlyWhenAsked()
		{
			Assert.Equal(0, GreyPixels(SmoothFlags.None));
			Assert.True(GreyPixels(SmoothFlags.Graphics) > 10);
		}
	}
}
