/*
 * Tests the legend box, data grid, border and background by painting a two-series chart into a
 * 400x300 bitmap and counting pixels in fixed regions. TwoSeries builds the chart, Paint lays it
 * out and draws it, and Near counts pixels close to a colour's hue. The live-bar test instead
 * docks the chart in a shown form and pumps messages so that each bar exists as its own control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.NetIEClient.Adornments;
using DravoTec.NetIEClient.Internal;
using Xunit;

namespace DravoTec.NetIEClient.Tests
{
	// The docked bars, the border and the background are painted by the chart's own paint path.
	public class LegendGridTests
	{
		/// <summary>
		/// Each value is 10 + s*5 + p*3, so series 0 holds 10, 13, ... 25 and series 1 holds 15,
		/// 18, ... 30. Red and blue give each series a hue that Near can find.
		/// </summary>
		static Chart TwoSeries()
		{
			Chart chart = new Chart();
			chart.Size = new Size(400, 300);
			chart.Data.Series = 2;
			chart.Data.Points = 6;
			for (int s = 0; s < 2; s++)
				for (int p = 0; p < 6; p++)
					chart.Data[s, p] = 10 + s * 5 + p * 3;
			chart.Series[0].Color = Color.Red;
			chart.Series[1].Color = Color.Blue;
			return chart;
		}

		static Bitmap Paint(Chart chart)
		{
			// The target rectangle matches the 400x300 Size set in TwoSeries. The caller owns and
			// disposes the returned bitmap.
			Bitmap bitmap = new Bitmap(400, 300);
			using (Graphics g = Graphics.FromImage(bitmap))
				chart.Paint(g, new Rectangle(0, 0, 400, 300), PaintStyles.Background | PaintStyles.Border);
			return bitmap;
		}

		// Pixels inside r of the hue of c (markers and text are shaded or smoothed).
		static int Near(Bitmap bitmap, Color c, Rectangle r)
		{
			int n = 0;
			for (int y = r.Top; y < r.Bottom; y++)
				for (int x = r.Left; x < r.Right; x++)
				{
					Color p = bitmap.GetPixel(x, y);
					// Hue wraps at 360, so 355 and 5 give a difference of 350 and min(350, 10) =
					// 10, which counts. The saturation and brightness limits leave out grey, white
					// and near-black pixels, whose hue is meaningless.
					float hue = Math.Abs(p.GetHue() - c.GetHue());
					if (Math.Min(hue, 360 - hue) < 15 && p.GetSaturation() > 0.4f && p.GetBrightness() > 0.2f)
						n++;
				}
			return n;
		}

		[Fact]
		public void LegendBoxShowsSeriesAndCustomItems()
		{
			using (Chart chart = TwoSeries())
			{
				chart.LegendBox.Visible = true;
				chart.LegendBox.CustomItems.Add(new CustomLegendItem { Text = "Target", Color = Color.Lime });
				using (Bitmap b = Paint(chart))
				{
					// The legend is expected in the rightmost 100 columns. None of the three
					// colours may show up in the other 300.
					Rectangle legend = new Rectangle(300, 0, 100, 300), rest = new Rectangle(0, 0, 300, 300);
					foreach (Color c in new[] { Color.Red, Color.Blue, Color.Lime })
					{
						Assert.True(Near(b, c, legend) > 5, c.Name);
						Assert.Equal(0, Near(b, c, rest));
					}
				}
				// Attributes set for the custom-item collection are the only entry, so copying
				// into a one-element array must give back that same instance.
				LegendItemAttributes shown = new LegendItemAttributes();
				chart.LegendBox.ItemAttributes[chart.LegendBox.CustomItems] = shown;
				LegendItemAttributes[] copy = new LegendItemAttributes[1];
				chart.LegendBox.ItemAttributes.CopyTo(copy, 0);
				Assert.Same(shown, copy[0]);
			}
		}

		// Series with no text have no legend entry, whichever end of the series they are at. The
		// chart is laid out once before the legend is shown.
		[Fact]
		public void LegendCountsTheVisibleSeriesThatHaveText()
		{
			using (Chart chart = TwoSeries())
			{
				// Series 0 and 2 get no text and series 3 is hidden, so only "South" should count.
				chart.Data.Series = 4;
				string[] texts = { "", "South", "", "West" };
				for (int s = 0; s < 4; s++)
					chart.Series[s].Text = texts[s];
				chart.Series[3].Visible = false;
				chart.LegendBox.Visible = true;
				ILegendItemCollection items = chart.Series;
				// Painting lays the chart out before CountVisible is read. Once series 0 to 2 are
				// also hidden, no entry is left.
				Paint(chart).Dispose();
				Assert.Equal(1, items.CountVisible());
				for (int s = 0; s < 3; s++)
					chart.Series[s].Visible = false;
				Paint(chart).Dispose();
				Assert.Equal(0, items.CountVisible());
			}
		}

		[Fact]
		public void SizeToFitShrinksTheLegendToItsItems()
		{
			using (Form form = new Form { ClientSize = new Size(400, 300) })
			using (Chart chart = TwoSeries())
			{
				chart.LegendBox.Visible = true;
				// With AutoSize off, the width stays at 300 until SizeToFit is called. The range
				// 20..120 checks that it shrank to fit two items.
				chart.LegendBox.AutoSize = false;
				chart.LegendBox.Width = 300;
				chart.Dock = DockStyle.Fill;
				form.Controls.Add(chart);
				form.Show();
				// DoEvents lets the form lay out the docked chart; the second call applies the
				// width that SizeToFit chose.
				Application.DoEvents();
				chart.LegendBox.SizeToFit();
				Application.DoEvents();
				Assert.InRange(chart.LegendBox.Width, 20, 120);
			}
		}

		[Fact]
		public void DataGridShowsTheValuesUnderTheChart()
		{
			using (Chart chart = TwoSeries())
			{
				chart.DataGrid.Visible = true;
				chart.DataGrid.TextColorData = Color.Lime;
				// The grid is expected in the bottom 60 rows. The assertion after it checks that
				// lime text never appears in the top 200.
				Rectangle grid = new Rectangle(0, 240, 400, 60);
				int narrow, wide;
				using (Bitmap b = Paint(chart))
				{
					narrow = Near(b, Color.Lime, grid);
					Assert.True(Near(b, Color.Red, grid) > 5 && Near(b, Color.Blue, grid) > 5);
					Assert.Equal(0, Near(b, Color.Lime, new Rectangle(0, 0, 400, 200)));
				}
				// 12345 has more digits than 10, so its lime data text covers more pixels, and
				// wide must exceed narrow.
				chart.Data[0, 0] = 12345;
				using (Bitmap b = Paint(chart))
					wide = Near(b, Color.Lime, grid);
				Assert.True(wide > narrow);
			}
		}

		// On screen each bar is its own control: it paints the chart's background behind it, and
		// a grid sized to fit its rows shows them all (Mono's DrawToBitmap skips child controls).
		[Fact]
		public void LiveBarsPaintTheBackgroundAndEveryRow()
		{
			using (Form form = new Form { ClientSize = new Size(400, 300) })
			using (Chart chart = TwoSeries())
			{
				chart.Data.Series = 3;
				for (int p = 0; p < 6; p++)
					chart.Data[2, p] = 30 + p;
				chart.Series[2].Color = Color.Lime;
				chart.Background = new GradientBackground { ColorFrom = Color.Yellow, ColorTo = Color.Yellow };
				chart.LegendBox.Visible = chart.DataGrid.Visible = true;
				chart.Dock = DockStyle.Fill;
				form.Controls.Add(chart);
				form.Show();
				Application.DoEvents();
				foreach (Control bar in new[] { chart.LegendBox.Control, chart.DataGrid.Control })
					using (Bitmap b = new Bitmap(bar.Width, bar.Height))
					{
						bar.DrawToBitmap(b, new Rectangle(Point.Empty, b.Size));
						Assert.True(Near(b, Color.Lime, new Rectangle(Point.Empty, b.Size)) > 5);
						// A gradient from yellow to yellow is plain yellow, so the corner pixel
						// shows the chart background behind the bar.
						Assert.Equal(Color.Yellow.ToArgb(), b.GetPixel(1, 1).ToArgb());
					}
			}
		}

		[Fact]
		public void BorderAndBackgroundFillTheControl()
		{
			using (Chart chart = TwoSeries())
			{
				chart.Border = new SimpleBorder { Color = Color.Red };
				chart.Background = new GradientBackground { ColorFrom = Color.Yellow, ColorTo = Color.Blue };
				using (Bitmap b = Paint(chart))
				{
					// A one-pixel border around 400x300 has 2*(400+300) pixels less the 4 corners
					// counted twice, which is 1396 red pixels.
					Assert.Equal(2 * (400 + 300) - 4, PlotPainter.Count(b, Color.Red));
					Assert.Equal(Color.Red.ToArgb(), b.GetPixel(0, 150).ToArgb());
					Assert.Equal(Color.Red.ToArgb(), b.GetPixel(399, 299).ToArgb());
					// Five-column strips just inside the left and right edges show yellow at the
					// left and blue at the right. At least 5*290 of their 5*298 pixels must match.
					Assert.True(Near(b, Color.Yellow, new Rectangle(1, 1, 5, 298)) > 5 * 290);
					Assert.True(Near(b, Color.Blue, new Rectangle(394, 1, 5, 298)) > 5 * 290);
				}
			}
		}
	}
}
