/*
 * Builds a chart of two series and three points and exports it as text or bitmap, to a stream or
 * the clipboard. Text export is read back as UTF-16, with its byte order mark trimmed and carriage
 * returns removed, so lines compare as "\n".
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace DravoTec.NetIEClient.Tests
{
	public class ExportTests
	{
		static Chart TwoSeries()
		{
			Chart chart = new Chart { Size = new Size(300, 200) };
			chart.Data.Series = 2;
			chart.Data.Points = 3;
			for (int p = 0; p < 3; p++)
			{
				// Series 0 holds 1, 2, 3 and series 1 holds 11, 12, 13, so point p's line reads
				// "p+1\tp+11".
				chart.Data[0, p] = p + 1;
				chart.Data[1, p] = p + 11;
			}
			return chart;
		}

		static string Text(Chart chart)
		{
			MemoryStream stream = new MemoryStream();
			chart.Export(FileFormat.Text, stream);
			return Encoding.Unicode.GetString(stream.ToArray()).TrimStart('\uFEFF').Replace("\r", "");
		}

		// A header line, then one line a point; with ExportXValues each Y follows its X.
		[Fact]
		public void TextHasOneLineAPoint()
		{
			using (Chart chart = TwoSeries())
			{
				Assert.Equal("\t\n1\t11\n2\t12\n3\t13\n", Text(chart));
				for (int p = 0; p < 3; p++)
					chart.Data.X[0, p] = 100 + p;
				chart.ExtraStyle |= ChartStyles.ExportXValues;
				// X values are set only for series 0, yet the expected text puts them before both
				// series' Y values, giving four columns and a header of three tabs.
				Assert.Equal("\t\t\t\n100\t1\t100\t11\n101\t2\t101\t12\n102\t3\t102\t13\n", Text(chart));
			}
		}

		[Fact]
		public void BitmapHasTheExportImageSize()
		{
			using (Chart chart = TwoSeries())
			{
				chart.ExportImageSize = new Size(123, 45);
				MemoryStream stream = new MemoryStream();
				chart.Export(FileFormat.Bitmap, stream);
				// The stream is rewound so that Bitmap reads from its start.
				stream.Position = 0;
				using (Bitmap bitmap = new Bitmap(stream))
				{
					Assert.Equal(new Size(123, 45), bitmap.Size);
					// The format is compared by Guid against ImageFormat.Bmp.
					Assert.Equal(ImageFormat.Bmp.Guid, bitmap.RawFormat.Guid);
				}
			}
		}

		// Mono's X11 clipboard hands text back and offers images, but cannot convert them back.
		[Fact]
		public void ClipboardGetsTextAndBitmap()
		{
			using (Chart chart = TwoSeries())
			{
				chart.ExportToClipboard(FileFormat.Text);
				Assert.Equal("\t\n1\t11\n2\t12\n3\t13\n", Clipboard.GetText().Replace("\r", ""));
				chart.ExportToClipboard(FileFormat.Bitmap);
				Assert.True(Clipboard.ContainsImage());
				// Cleared so the exported bitmap does not stay on the clipboard.
				Clipboard.Clear();
			}
		}
	}
}
