using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoTec.NetIEClient.Internal;
using Xunit;

namespace DravoTec.NetIEClient.Tests
{
	public class StylingTests
	{
		static readonly Rectangle All = new Rectangle(0, 0, 400, 300);

		// The distinct colours other than white.
		static int Colours(Bitmap b)
		{
			HashSet<int> set = new HashSet<int>();
			for (int y = 0; y < b.Height; y++)
				for (int x = 0; x < b.Width; x++)
					set.Add(b.GetPixel(x, y).ToArgb());
			set.Remove(Color.White.ToArgb());
			return set.Count;
		}

		// A point's own colour overrides its series colour; the palette gives the default colours.
		[Fact]
		public void PointColourAndPaletteColourTheBars()
		{
			using (Chart chart = GalleryTests.TwoSeries(Gallery.Bar))
			{
				chart.Points[0, 5].Color = Color.Lime;
				chart.Series[1].Color = Color.Empty;
				Color light = chart.Series[1].Color;
				chart.Palette = "Schemes.Earth";
				Color earth = chart.Series[1].Color;
				Assert.NotEqual(light.ToArgb(), earth.ToArgb());
				using (Bitmap b = PlotPainter.Paint(chart))
				{
					Assert.True(PlotPainter.Count(b, Color.Lime, new Rectangle(300, 0, 100, 300)) > 500);
					Assert.Equal(0, PlotPainter.Count(b, Color.Lime, new Rectangle(0, 0, 300, 300)));
					Assert.True(PlotPainter.Count(b, earth) > 4000);
				}
			}
		}

		// Solid fills one colour, a pattern mixes the colour with the alternate one, a gradient
		// blends many shades.
		[Theory]
		[InlineData(FillMode.Solid, 1, 1)]
		[InlineData(FillMode.Pattern, 2, 2)]
		[InlineData(FillMode.Gradient, 20, 1000)]
		public void FillModeChoosesHowBarsAreFilled(FillMode mode, int min, int max)
		{
			using (Chart chart = GalleryTests.TwoSeries(Gallery.Bar, 1))
			{
				chart.AllSeries.FillMode = mode;
				chart.AllSeries.Pattern = System.Drawing.Drawing2D.HatchStyle.Cross;
				chart.Series[0].AlternateColor = Color.Red;
				chart.AllSeries.Border.Visible = false;
				using (Bitmap b = PlotPainter.Paint(chart))
					Assert.InRange(Colours(b), min, max);
			}
		}

		// A pattern set on all series reads back through each series, and the value read from
		// the shared attributes can be set on them again.
		[Fact]
		public void SharedPatternReadsBackThroughEachSeries()
		{
			using (Chart chart = GalleryTests.TwoSeries(Gallery.Bar))
			{
				chart.AllSeries.Pattern = HatchStyle.Cross;
				Assert.Equal(HatchStyle.Cross, chart.Series[0].Pattern);
				chart.AllSeries.SetAttribute(AttributeCode.Pattern, chart.AllSeries.GetAttribute(AttributeCode.Pattern, false));
				Assert.Equal(HatchStyle.Cross, chart.Series[1].Pattern);
			}
		}

		// Markers of the set shape and size sit on the line's points.
		[Fact]
		public void MarkerShapeAndSizeAreDrawn()
		{
			using (Chart chart = GalleryTests.TwoSeries(Gallery.Lines, 1))
			{
				chart.AllSeries.MarkerShape = MarkerShape.None;
				int bare;
				using (Bitmap b = PlotPainter.Paint(chart))
					bare = GalleryTests.Hue(b, Color.Blue, All);
				chart.AllSeries.MarkerShape = MarkerShape.Rect;
				chart.AllSeries.MarkerSize = 10;
				using (Bitmap b = PlotPainter.Paint(chart))
					Assert.True(GalleryTests.Hue(b, Color.Blue, All) > bare + 6 * 100);
			}
		}

		// The points whose value falls in the condition's range take its colour, in every series
		// or in the one series it names.
		[Theory]
		[InlineData(-1, 4)]
		[InlineData(1, 2)]
		public void ConditionalAttributesColourThePointsInRange(int series, int bars)
		{
			using (Chart chart = GalleryTests.TwoSeries(Gallery.Bar))
			{
				// Series 0 has 10, 13, ... 25 and series 1 has 15, 18, ... 30: 18 to 22 takes
				// 19 and 22 of series 0 and 18 and 21 of series 1.
				ConditionalAttributes condition = new ConditionalAttributes(18, 22, Color.Lime);
				condition.Series = series;
				chart.ConditionalAttributes.Add(condition);
				using (Bitmap b = PlotPainter.Paint(chart))
				{
					int columns = 0;
					for (int x = 1; x < 400; x++)
						if (PlotPainter.Count(b, Color.Lime, new Rectangle(x, 0, 1, 300)) > 0 && PlotPainter.Count(b, Color.Lime, new Rectangle(x - 1, 0, 1, 300)) == 0)
							columns++;
					Assert.Equal(bars, columns);
				}
				// Removing the only condition, by index or by reference, takes its colour away.
				if (series < 0)
					chart.ConditionalAttributes.RemoveAt(0);
				else
					chart.ConditionalAttributes.Remove(condition);
				using (Bitmap b = PlotPainter.Paint(chart))
					Assert.Equal(0, PlotPainter.Count(b, Color.Lime));
			}
		}

		// In 3D the bars get shaded side and top faces; rotating the view moves them.
		[Fact]
		public void View3DShadesTheFacesAndRotates()
		{
			using (Chart chart = GalleryTests.TwoSeries(Gallery.Bar, 1))
			{
				int flat, deep, turned;
				using (Bitmap b = PlotPainter.Paint(chart))
					flat = Colours(b);
				chart.View3D.Enabled = true;
				using (Bitmap b = PlotPainter.Paint(chart))
					deep = Colours(b);
				chart.View3D.Rotated = true;
				chart.View3D.AngleY = 60;
				using (Bitmap b = PlotPainter.Paint(chart))
					turned = GalleryTests.Hue(b, Color.Blue, new Rectangle(0, 0, 200, 300));
				chart.View3D.AngleY = 300;
				using (Bitmap b = PlotPainter.Paint(chart))
					Assert.NotEqual(turned, GalleryTests.Hue(b, Color.Blue, new Rectangle(0, 0, 200, 300)));
				Assert.True(deep > flat + 1);
			}
		}

		// Point labels show the values; with the Notify style the GetPointLabel event can change
		// or suppress them.
		[Theory]
		[InlineData(false, false, 0)]
		[InlineData(true, false, 6)]
		[InlineData(true, true, 6)]
		public void PointLabelsAndTheGetPointLabelEvent(bool notify, bool handled, int calls)
		{
			using (Chart chart = GalleryTests.TwoSeries(Gallery.Bar, 1))
			{
				chart.AllSeries.PointLabels.Visible = true;
				chart.AllSeries.PointLabels.TextColor = Color.Red;
				if (notify)
					chart.AxisY.Style |= AxisStyles.Notify;
				int n = 0;
				chart.GetPointLabel += (s, e) => { n++; e.Handled = handled; };
				using (Bitmap b = PlotPainter.Paint(chart))
				{
					Assert.Equal(calls, n);
					Assert.Equal(!handled, GalleryTests.Hue(b, Color.Red, All) > 20);
				}
			}
		}

		// A label border set on one point is drawn around that point's label only; the labels of
		// the points after it are painted without one.
		[Fact]
		public void LabelBorderOfOnePointFramesOnlyItsLabel()
		{
			using (Chart chart = GalleryTests.TwoSeries(Gallery.Bar, 1))
			{
				chart.AllSeries.PointLabels.Visible = true;
				chart.Points[0, 2].PointLabels.BorderColor = Color.Lime;
				using (Bitmap b = PlotPainter.Paint(chart))
				{
					// The X axis counts the points from 1.
					int x = chart.AxisX.ValueToPixel(3), lime = PlotPainter.Count(b, Color.Lime);
					Assert.True(lime > 20);
					Assert.Equal(lime, PlotPainter.Count(b, Color.Lime, new Rectangle(x - 40, 0, 80, 300)));
				}
			}
		}

		// Series 1 has its borders turned off, series 2 and 0 the same borders. The series are
		// painted from the last one, so series 0 comes after the series without borders and still
		// gets them (its bars are the leftmost of each point).
		[Fact]
		public void BordersTurnedOffInOneSeriesStayOnInTheNext()
		{
			using (Chart chart = GalleryTests.TwoSeries(Gallery.Bar, 3))
			{
				chart.AllSeries.Border.Effect = BorderEffect.None;
				chart.AllSeries.Border.Color = Color.Lime;
				chart.Series[1].Border.Visible = false;
				using (Bitmap b = PlotPainter.Paint(chart))
				{
					int red = 0;
					while (PlotPainter.Count(b, Color.Red, new Rectangle(red, 0, 1, 300)) == 0)
						red++;
					Assert.True(PlotPainter.Count(b, Color.Lime, new Rectangle(0, 0, red, 300)) > 50);
				}
			}
		}

		// Each PaintStyles flag draws its own part, inside the rectangle, from the first call on.
		[Fact]
		public void ChartPaintDrawsOnlyTheAskedParts()
		{
			using (Chart chart = GalleryTests.TwoSeries(Gallery.Bar))
			{
				chart.Size = new Size(400, 300);
				chart.Background = null;
				chart.BackColor = Color.Yellow;
				chart.Border.Color = Color.Red;
				foreach (PaintStyles flags in new[] { PaintStyles.Border, PaintStyles.Background })
					using (Bitmap b = new Bitmap(400, 300))
					{
						using (Graphics g = Graphics.FromImage(b))
							chart.Paint(g, new Rectangle(50, 50, 300, 200), flags);
						Assert.Equal(flags == PaintStyles.Border ? 2 * (300 + 200) - 4 : 0, PlotPainter.Count(b, Color.Red));
						Assert.Equal(flags == PaintStyles.Background, PlotPainter.Count(b, Color.Yellow) > 300 * 200 / 2);
						Assert.Equal(PlotPainter.Count(b, Color.Yellow), PlotPainter.Count(b, Color.Yellow, new Rectangle(50, 50, 300, 200)));
					}
			}
		}
	}
}
