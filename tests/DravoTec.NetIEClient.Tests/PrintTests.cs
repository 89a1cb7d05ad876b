using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DravoTec.NetIEClient.Tests
{
	// Printing needs a printer: .ci/run sets up a cups-pdf queue as the default printer.
	public class PrintTests
	{
		// 40 points at 60 pixels a unit scroll the X axis over four views.
		static Chart Scrolled()
		{
			Chart chart = new Chart { Size = new Size(400, 300) };
			chart.Data.Series = 1;
			chart.Data.Points = 40;
			for (int p = 0; p < 40; p++)
				chart.Data[0, p] = p;
			chart.AxisX.PixelsPerUnit = 60;
			chart.UpdateSizeNow();
			return chart;
		}

		static PreviewPageInfo[] Preview(Chart chart, Action print)
		{
			PreviewPrintController controller = new PreviewPrintController();
			chart.Printer.Document.PrintController = controller;
			print();
			return controller.GetPreviewPageInfo();
		}

		[Fact]
		public void PrintsOnePageAView()
		{
			using (Chart chart = Scrolled())
			{
				Assert.Equal(4, Preview(chart, () => chart.Printer.Print()).Length);
				Assert.Equal(0, chart.AxisX.ScrollPosition);
				Assert.Equal(2, Preview(chart, () => chart.Printer.Print(2, 3)).Length);
				Assert.Single(Preview(chart, () => chart.Printer.Print(-1, -1)));
				chart.Printer.Orientation = PageOrientation.Landscape;
				chart.Printer.Compress = true;
				Rectangle page = Rectangle.Empty;
				chart.Printer.Document.PrintPage += (s, e) => page = e.MarginBounds;
				Assert.Single(Preview(chart, () => chart.Printer.Print()));
				Assert.True(page.Width > page.Height);
			}
		}

		// The preview dialog prints the pages through the printer's own document.
		[Fact]
		public void PrintPreviewShowsEveryPage()
		{
			using (Chart chart = Scrolled())
			{
				int pages = 0;
				chart.Printer.Document.PrintPage += (s, e) => pages++;
				int ticks = 0;
				Timer timer = new Timer { Interval = 50 };
				// Closes the dialog once it has printed, or after five seconds.
				timer.Tick += (s, e) =>
				{
					if (pages > 0 || ++ticks > 100)
						foreach (Form form in Application.OpenForms.OfType<PrintPreviewDialog>().ToArray())
							form.Close();
				};
				timer.Start();
				chart.Printer.PrintPreview();
				timer.Dispose();
				Assert.Equal(4, pages);
			}
		}
	}
}
