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
	}
}
