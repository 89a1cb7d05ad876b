using System.Drawing;
using Xunit;

namespace DravoTec.NetIEClient.Tests
{
	public class OrganizerTests
	{
		// Whether grey (label text) pixels lie above and below y within columns x-10..x+10.
		static void Ink(Bitmap b, int x, int y, out bool above, out bool below)
		{
			above = below = false;
			for (int py = 0; py < b.Height; py++)
				for (int px = x - 10; px <= x + 10; px++)
				{
					Color c = b.GetPixel(px, py);
					if (c.R == c.G && c.G == c.B && c.R < 160)
					{
						above |= py < y - 4;
						below |= py > y + 4;
					}
				}
		}

		// Two line series with the same values put their labels on the same spot. The organizer
		// moves the second one, and for lines it may go to the other side of the point.
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void OrganizerMovesOverlappingLabels(bool enabled)
		{
			using (Chart chart = new Chart())
			{
				chart.Data.Series = 2;
				chart.Data.Points = 3;
				for (int p = 0; p < 3; p++)
					chart.Data[0, p] = chart.Data[1, p] = 10 + p;
				chart.AxisY.Min = 0;
				chart.AxisY.Max = 20;
				chart.AllSeries.PointLabels.Visible = true;
				chart.AllSeries.PointLabelOrganizer.Enabled = enabled;
				using (Bitmap b = PlotPainter.Paint(chart))
				{
					bool above, below;
					Ink(b, chart.AxisX.ValueToPixel(2), chart.AxisY.ValueToPixel(11), out above, out below);
					Assert.True(above);
					Assert.Equal(enabled, below);
				}
			}
		}

		// Open-high-low-close: a line from low to high, the open mark on the left and the close mark
		// on the right of the point.
		[Fact]
		public void HighLowPaintsLineAndOpenCloseMarks()
		{
			using (Chart chart = new Chart())
			{
				chart.Data.Series = 4;
				chart.Data.Points = 2;
				double[] v = { 10, 12, 17, 20 }; // low, open, close, high
				for (int s = 0; s < 4; s++)
					chart.Data[s, 0] = chart.Data[s, 1] = v[s];
				chart.Gallery = Gallery.OpenHighLowClose;
				chart.AxisY.Min = 0;
				chart.AxisY.Max = 30;
				using (Bitmap b = PlotPainter.Paint(chart))
				{
					int x = chart.AxisX.ValueToPixel(1);
					System.Func<int, double, bool> at = (px, value) => b.GetPixel(px, chart.AxisY.ValueToPixel(value)).ToArgb() != Color.White.ToArgb();
					Assert.True(at(x, 11) && at(x, 19));
					Assert.False(at(x, 8) || at(x, 22));
					Assert.True(at(x - 8, 12) && at(x + 8, 17));
					Assert.False(at(x + 8, 12) || at(x - 8, 17));
				}
			}
		}

		// A candle is filled when the close is below the open and hollow when it rises.
		[Theory]
		[InlineData(12, 17, true)]
		[InlineData(17, 12, false)]
		public void CandlestickIsHollowWhenRising(double open, double close, bool hollow)
		{
			using (Chart chart = new Chart())
			{
				chart.Data.Series = 4;
				chart.Data.Points = 2;
				double[] v = { 10, open, close, 20 };
				for (int s = 0; s < 4; s++)
					chart.Data[s, 0] = chart.Data[s, 1] = v[s];
				chart.Gallery = Gallery.Candlestick;
				chart.AxisY.Min = 0;
				chart.AxisY.Max = 30;
				using (Bitmap b = PlotPainter.Paint(chart))
				{
					Color inside = b.GetPixel(chart.AxisX.ValueToPixel(1) + 8, chart.AxisY.ValueToPixel(14.5));
					Assert.Equal(hollow, inside.ToArgb() == Color.White.ToArgb());
				}
			}
		}
	}
}
