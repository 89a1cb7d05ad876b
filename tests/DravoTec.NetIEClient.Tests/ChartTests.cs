using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace DravoTec.NetIEClient.Tests
{
	public class ChartTests
	{
		// The chart on a form paints its plot surface through its own OnPaint, and Chart.Paint into
		// any Graphics. Unlicensed, that is the background gradient with the LicMissing caption in
		// the middle, and no series.
		[Fact]
		public void ChartOnAFormPaintsBackgroundAndLicenceCaption()
		{
			using (Form form = new Form { ClientSize = new Size(400, 300) })
			using (Chart chart = new Chart { Dock = DockStyle.Fill })
			{
				chart.Data.Series = 2;
				chart.Data.Points = 4;
				for (int p = 0; p < 4; p++)
					chart.Data[0, p] = chart.Data[1, p] = 10 * p;
				form.Controls.Add(chart);
				form.Show();
				Application.DoEvents();
				Control surface = chart.DrawWindow;
				using (Bitmap b = new Bitmap(surface.Width, surface.Height))
				{
					surface.DrawToBitmap(b, new Rectangle(Point.Empty, surface.Size));
					int w = b.Width, h = b.Height;
					Color left = b.GetPixel(10, 10), right = b.GetPixel(w - 10, 10);
					Assert.Equal(255, left.A);
					Assert.True(left.R > right.R + 20, left + " " + right);
					int caption = 0, top = 0, series = 0;
					Color red = ((Internal.IAmbient)chart).GetDefaultSeriesColor(0);
					for (int y = 0; y < h; y++)
						for (int x = 0; x < w; x++)
						{
							Color c = b.GetPixel(x, y);
							if (c.R < 100)
							{
								if (y > h / 2 - 25 && y < h / 2 + 25)
									caption++;
								else if (y < h / 3)
									top++;
							}
							if (c.ToArgb() == red.ToArgb())
								series++;
						}
					Assert.True(caption > 100, "caption pixels: " + caption);
					Assert.Equal(0, top);
					Assert.Equal(0, series);
				}
				// Chart.Paint fills the rectangle it is given and nothing outside it.
				using (Bitmap b = new Bitmap(400, 300))
				{
					using (Graphics g = Graphics.FromImage(b))
					{
						g.Clear(Color.Lime);
						chart.Paint(g, new Rectangle(50, 50, 300, 200), PaintStyles.Background | PaintStyles.Border);
					}
					Assert.Equal(400 * 300 - 300 * 200, PlotPainter.Count(b, Color.Lime));
				}
			}
		}
	}
}
