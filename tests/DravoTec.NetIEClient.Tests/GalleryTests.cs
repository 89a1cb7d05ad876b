using System;
using System.Drawing;
using System.Threading.Tasks;
using DravoTec.NetIEClient.Internal;
using Xunit;

namespace DravoTec.NetIEClient.Tests
{
	// The galleries paint only behind the licence check; PlotPainter runs that step.
	public class GalleryTests
	{
		internal static Chart TwoSeries(Gallery gallery, int series = 2)
		{
			Chart chart = new Chart();
			chart.Data.Series = series;
			chart.Data.Points = 6;
			for (int s = 0; s < series; s++)
				for (int p = 0; p < 6; p++)
					chart.Data[s, p] = 10 + s * 5 + p * 3;
			chart.Series[0].Color = Color.Blue;
			if (series > 1)
				chart.Series[1].Color = Color.Red;
			chart.Gallery = gallery;
			chart.AxisY.Min = 0;
			chart.AxisY.Max = 40;
			return chart;
		}

		// Pixels in r of the hue of c, in any shade.
		internal static int Hue(Bitmap b, Color c, Rectangle r)
		{
			int n = 0;
			for (int y = r.Top; y < r.Bottom; y++)
				for (int x = r.Left; x < r.Right; x++)
				{
					Color p = b.GetPixel(x, y);
					if (p.GetSaturation() > 0.3 && Math.Abs(p.GetHue() - c.GetHue()) < 10)
						n++;
				}
			return n;
		}

		static Rectangle Column(int x) { return new Rectangle(x, 0, 1, 300); }

		static int Ink(Bitmap b, Rectangle r)
		{
			return r.Width * r.Height - PlotPainter.Count(b, Color.White, r);
		}

		// First row (from the top) with the hue of c between x0 and x1.
		static int Top(Bitmap b, Color c, int x0, int x1)
		{
			for (int y = 0; y < b.Height; y++)
				if (Hue(b, c, new Rectangle(x0, y, x1 - x0, 1)) > 0)
					return y;
			return b.Height;
		}

		[Theory]
		[InlineData(Gallery.Lines, false)]
		[InlineData(Gallery.Step, false)]
		[InlineData(Gallery.Curve, false)]
		[InlineData(Gallery.Scatter, false)]
		[InlineData(Gallery.Cube, false)]
		[InlineData(Gallery.Bar, true)]
		[InlineData(Gallery.Area, true)]
		[InlineData(Gallery.CurveArea, true)]
		public void AxisGalleryDrawsEachSeriesAtItsValues(Gallery gallery, bool filled)
		{
			using (Chart chart = TwoSeries(gallery))
			using (Bitmap b = PlotPainter.Paint(chart))
			{
				Rectangle all = new Rectangle(0, 0, 400, 300);
				Assert.True(Hue(b, Color.Red, all) > 0);
				Assert.Equal(filled, Hue(b, Color.Blue, all) > 4000);
				Assert.True(Top(b, Color.Blue, 300, 400) < Top(b, Color.Blue, 0, 100) - 40);
			}
		}

		// A curve drawn pixel by pixel joins each interval's own ends, also where the X values
		// fall, so no column holds a jump from one end's height to the other's.
		[Fact]
		public void PixelCurveOnFallingXValuesHasNoJumps()
		{
			using (Chart chart = TwoSeries(Gallery.Curve, 1))
			{
				((Galleries.Curve)chart.Series[0].GalleryType).Native = false;
				for (int p = 0; p < 6; p++)
				{
					chart.Data[0, p] = p % 2 == 0 ? 10 : 30;
					chart.Data.X[0, p] = 10 - p;
				}
				using (Bitmap b = PlotPainter.Paint(chart))
					for (int x = 0; x < 400; x++)
						Assert.InRange(Hue(b, Color.Blue, Column(x)), 0, 60);
			}
		}

		// An area of a single point is still painted, as a thin area from its value down to 0.
		[Fact]
		public void AreaOfOnePointIsPainted()
		{
			using (Chart chart = TwoSeries(Gallery.Area, 1))
			{
				chart.Data.Points = 1;
				using (Bitmap b = PlotPainter.Paint(chart))
					Assert.True(Ink(b, new Rectangle(0, 0, 400, 300)) >= chart.AxisY.ValueToPixel(0) - chart.AxisY.ValueToPixel(10));
			}
		}

		// Gantt is a bar turned on its side: the values run along X.
		[Fact]
		public void GanttDrawsHorizontalBars()
		{
			using (Chart chart = TwoSeries(Gallery.Gantt))
			using (Bitmap b = PlotPainter.Paint(chart))
			{
				int row = 0, column = 0;
				for (int i = 0; i < 300; i++)
					row = Math.Max(row, Hue(b, Color.Blue, new Rectangle(0, i, 400, 1)));
				for (int i = 0; i < 400; i++)
					column = Math.Max(column, Hue(b, Color.Blue, Column(i)));
				Assert.True(row > 150 && column < 100);
			}
		}

		// Stacked bars of one point share a column; side-by-side bars do not, and 100% stacks all
		// end at the same height.
		[Theory]
		[InlineData(Stacked.No)]
		[InlineData(Stacked.Normal)]
		[InlineData(Stacked.Stacked100)]
		public void StackingPutsTheSeriesOfAPointInOneColumn(Stacked stacked)
		{
			using (Chart chart = TwoSeries(Gallery.Bar))
			{
				chart.AxisY.Max = 100;
				chart.AllSeries.Stacked = stacked;
				using (Bitmap b = PlotPainter.Paint(chart))
				{
					int shared = 0;
					for (int x = 0; x < 400; x++)
						if (Hue(b, Color.Blue, Column(x)) > 0 && Hue(b, Color.Red, Column(x)) > 0)
							shared++;
					Assert.Equal(stacked != Stacked.No, shared > 10);
					int first = Top(b, Color.Red, 0, 100), last = Top(b, Color.Red, 300, 400);
					Assert.Equal(stacked == Stacked.Stacked100, Math.Abs(first - last) < 3);
				}
			}
		}

		// A gallery set on one series mixes with the chart's: bars for series 0, a line for series 1.
		[Fact]
		public void PerSeriesGalleryMixesWithTheChartGallery()
		{
			using (Chart chart = TwoSeries(Gallery.Bar))
			{
				chart.Series[1].Gallery = Gallery.Lines;
				using (Bitmap b = PlotPainter.Paint(chart))
				{
					Rectangle all = new Rectangle(0, 0, 400, 300);
					Assert.True(Hue(b, Color.Blue, all) > 4000);
					Assert.InRange(Hue(b, Color.Red, all), 1, 1500);
				}
			}
		}

		// A slice takes the share of its value; the doughnut leaves the centre empty.
		[Theory]
		[InlineData(Gallery.Pie)]
		[InlineData(Gallery.Doughnut)]
		public void PieSlicesFollowTheValues(Gallery gallery)
		{
			using (Chart chart = new Chart())
			{
				chart.Data.Series = 1;
				chart.Data.Points = 3;
				Color[] colors = { Color.Blue, Color.Red, Color.Lime };
				for (int p = 0; p < 3; p++)
				{
					chart.Data[0, p] = p == 2 ? 2 : 1;
					chart.Points[0, p].Color = colors[p];
				}
				chart.Gallery = gallery;
				using (Bitmap b = PlotPainter.Paint(chart))
				{
					Rectangle all = new Rectangle(0, 0, 400, 300);
					int blue = Hue(b, Color.Blue, all), red = Hue(b, Color.Red, all);
					Assert.InRange(red, blue * 9 / 10, blue * 11 / 10);
					Assert.InRange(Hue(b, Color.Lime, all), blue * 18 / 10, blue * 22 / 10);
					Assert.Equal(gallery == Gallery.Doughnut, Hue(b, Color.Blue, new Rectangle(195, 145, 10, 10)) + Hue(b, Color.Lime, new Rectangle(195, 145, 10, 10)) == 0);
				}
			}
		}
	
		// Pareto adds the running total as a line that ends at the top of the plot.
		[Fact]
		public void ParetoLineClimbsToTheTotal()
		{
			using (Chart chart = TwoSeries(Gallery.Pareto, 1))
			using (Bitmap b = PlotPainter.Paint(chart))
				Assert.True(Top(b, Color.Blue, 300, 400) < 60 && Top(b, Color.Blue, 0, 100) > 150);
		}

		// A bar that a PrePaintMarker handler skips leaves its slot empty: the percentage line
		// goes on from the right edge of that slot, and the next bars are painted.
		[Fact]
		public void ParetoLineGoesOnAfterASkippedBar()
		{
			using (Chart chart = TwoSeries(Gallery.Pareto, 1))
			{
				chart.ExtraStyle |= ChartStyles.PaintMarker;
				chart.PrePaintMarker += (s, e) => e.Handled = e.Point == 2;
				using (Bitmap b = PlotPainter.Paint(chart))
				{
					// The X axis counts the points from 1.
					int x = chart.AxisX.ValueToPixel(3), next = chart.AxisX.ValueToPixel(4);
					Assert.Equal(0, Ink(b, new Rectangle(x - 10, 0, 20, 300)));
					Assert.True(Hue(b, Color.Blue, Column(next)) > 50);
				}
			}
		}

		// Point 0 sits on the top spoke of the radar.
		[Fact]
		public void RadarPutsTheValuesOnSpokes()
		{
			using (Chart chart = TwoSeries(Gallery.Radar, 1))
			{
				for (int p = 0; p < 6; p++)
					chart.Data[0, p] = p == 0 ? 40 : 10;
				using (Bitmap b = PlotPainter.Paint(chart))
					Assert.True(Hue(b, Color.Blue, new Rectangle(0, 0, 400, 120)) > 2 * Hue(b, Color.Blue, new Rectangle(0, 180, 400, 120)));
			}
		}

		// A manual step of 60 degrees gives six spokes, each with its label; the first spoke is
		// drawn with the value axis line.
		[Fact]
		public void RadarStepGivesTheSpokesAndTheirLabels()
		{
			using (Chart chart = TwoSeries(Gallery.Radar, 1))
			{
				chart.AxisX.Step = 60;
				chart.AxisX.Style |= AxisStyles.Notify;
				chart.AxisY.Line.Color = Color.Lime;
				int labels = 0;
				chart.GetAxisLabel += (s, e) => { if (e.Axis == chart.AxisX) labels++; };
				using (Bitmap b = PlotPainter.Paint(chart))
				{
					Assert.Equal(6, labels);
					Assert.True(PlotPainter.Count(b, Color.Lime) > 20);
				}
			}
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void PyramidWidensTowardsItsBase(bool inverted)
		{
			using (Chart chart = TwoSeries(Gallery.Pyramid, 1))
			{
				chart.GalleryAttributes = new Galleries.Pyramid { Inverted = inverted };
				using (Bitmap b = PlotPainter.Paint(chart))
				{
					int top = Ink(b, new Rectangle(0, 0, 400, 150)), bottom = Ink(b, new Rectangle(0, 150, 400, 150));
					Assert.True(inverted ? top > 2 * bottom : bottom > 2 * top);
				}
			}
		}

		// The colour bands follow the values, which rise from left to right.
		[Theory]
		[InlineData(Gallery.Surface)]
		[InlineData(Gallery.Contour)]
		public void SurfaceColoursTheValueBands(Gallery gallery)
		{
			using (Chart chart = TwoSeries(gallery))
			using (Bitmap b = PlotPainter.Paint(chart))
			{
				Assert.True(Ink(b, new Rectangle(0, 0, 400, 300)) > 5000);
				Assert.True(Red(b, 0) + 20 < Red(b, 270));
			}
		}

		// Mean red component of the ink in the 130 columns from x.
		static int Red(Bitmap b, int x)
		{
			int sum = 0, n = 0;
			for (int y = 0; y < 300; y++)
				for (int i = x; i < x + 130; i++)
				{
					Color p = b.GetPixel(i, y);
					if (p.ToArgb() != Color.White.ToArgb())
					{
						sum += p.R;
						n++;
					}
				}
			return sum / Math.Max(n, 1);
		}

		// The second series gives the bubble sizes.
		[Fact]
		public void BubbleSizesComeFromTheSecondSeries()
		{
			using (Chart chart = TwoSeries(Gallery.Bubble))
			{
				for (int p = 0; p < 6; p++)
					chart.Data[1, p] = 1 + p;
				using (Bitmap b = PlotPainter.Paint(chart))
					Assert.True(Ink(b, new Rectangle(270, 0, 130, 300)) > 4 * Ink(b, new Rectangle(0, 0, 130, 300)));
			}
		}

		// A gallery given fewer series than its groups need is marked inconsistent (PaintFrame then
		// shows GalleryInconsistency) and paints nothing, rather than throwing.
		[Theory]
		[InlineData(Gallery.HighLowClose, 2, false)]
		[InlineData(Gallery.Candlestick, 3, false)]
		[InlineData(Gallery.Bubble, 1, false)]
		[InlineData(Gallery.OpenHighLowClose, 2, true)]
		public void TooFewSeriesMakeTheGalleryInconsistent(Gallery gallery, int series, bool perSeries)
		{
			using (Chart chart = TwoSeries(perSeries ? Gallery.Lines : gallery, series))
			{
				if (perSeries)
					chart.Series[0].Gallery = gallery;
				using (Bitmap b = PlotPainter.Paint(chart))
				{
					Assert.NotEqual(0, (int)(((IAmbient)chart).ScaleInfo.m_flags & ScaleFlags.InvalidGallery));
					Assert.Equal(0, Ink(b, new Rectangle(0, 0, 400, 300)));
				}
			}
		}
	
		// Radar and Pyramid (which paint a whole series in one call) and Surface set on one series
		// of a 3D line chart paint and return.
		[Theory]
		[InlineData(Gallery.Radar)]
		[InlineData(Gallery.Pyramid)]
		[InlineData(Gallery.Surface)]
		public void WholeSeriesGalleryOnOneSeriesPaintsAndReturns(Gallery gallery)
		{
			using (Chart chart = TwoSeries(Gallery.Lines))
			{
				chart.View3D.Enabled = true;
				chart.Series[1].Gallery = gallery;
				Task<Bitmap> paint = Task.Run(() => PlotPainter.Paint(chart));
				Assert.True(paint.Wait(20000));
				Assert.True(Ink(paint.Result, new Rectangle(0, 0, 400, 300)) > 1000);
			}
		}

		// A pyramid on one series of a 3D bar chart uses up one value a call like any other
		// gallery, so the bars of the other series reach the last point.
		[Fact]
		public void PyramidOnOneSeriesLeavesTheOtherSeriesWhole()
		{
			using (Chart chart = TwoSeries(Gallery.Bar, 3))
			{
				chart.View3D.Enabled = true;
				chart.Series[0].Gallery = Gallery.Pyramid;
				((Galleries.Pyramid)chart.Series[0].GalleryType).Inverted = true;
				using (Bitmap b = PlotPainter.Paint(chart))
					Assert.True(Hue(b, Color.Red, new Rectangle(300, 0, 100, 200)) > 500);
			}
		}

		// Two points of the same low 10, open, close and high 20 (one series each) on a 0..30 scale.
		static Chart LowOpenCloseHigh(Gallery gallery, double open, double close)
		{
			Chart chart = new Chart();
			chart.Data.Series = 4;
			chart.Data.Points = 2;
			double[] v = { 10, open, close, 20 };
			for (int s = 0; s < 4; s++)
				chart.Data[s, 0] = chart.Data[s, 1] = v[s];
			chart.Gallery = gallery;
			chart.AxisY.Min = 0;
			chart.AxisY.Max = 30;
			return chart;
		}
		// Open-high-low-close: a line from low to high, the open mark on the left and the close mark
		// on the right of the point.
		[Fact]
		public void HighLowPaintsLineAndOpenCloseMarks()
		{
			using (Chart chart = LowOpenCloseHigh(Gallery.OpenHighLowClose, 12, 17))
			using (Bitmap b = PlotPainter.Paint(chart))
			{
				int x = chart.AxisX.ValueToPixel(1);
				Func<int, double, bool> at = (px, value) => b.GetPixel(px, chart.AxisY.ValueToPixel(value)).ToArgb() != Color.White.ToArgb();
				Assert.True(at(x, 11) && at(x, 19));
				Assert.False(at(x, 8) || at(x, 22));
				Assert.True(at(x - 8, 12) && at(x + 8, 17));
				Assert.False(at(x + 8, 12) || at(x - 8, 17));
			}
		}

		// A candle is filled when the close is below the open and hollow when it rises.
		[Theory]
		[InlineData(12, 17, true)]
		[InlineData(17, 12, false)]
		public void CandlestickIsHollowWhenRising(double open, double close, bool hollow)
		{
			using (Chart chart = LowOpenCloseHigh(Gallery.Candlestick, open, close))
			using (Bitmap b = PlotPainter.Paint(chart))
			{
				Color inside = b.GetPixel(chart.AxisX.ValueToPixel(1) + 8, chart.AxisY.ValueToPixel(14.5));
				Assert.Equal(hollow, inside.ToArgb() == Color.White.ToArgb());
			}
		}
	}
}
