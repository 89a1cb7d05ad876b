using System;
using System.IO;
using System.Text;
using Xunit;

namespace DravoTec.NetIEClient.Tests
{
	public class PersistenceTests
	{
		// Each format is written by one class and read by another (XmlPersistWriter/XmlPersistReader,
		// BinarySerializer/BinaryPersister), so only a round trip catches a mismatch between them.
		[Theory]
		[InlineData(FileFormat.Xml)]
		[InlineData(FileFormat.Binary)]
		public void ChartComesBackFromItsFile(FileFormat format)
		{
			MemoryStream ms = new MemoryStream();
			using (Chart chart = new Chart())
			{
				chart.Data.Series = 2;
				chart.Data.Points = 4;
				chart.Data[1, 3] = 14;
				chart.Gallery = Gallery.Bar;
				chart.Titles.Add(new TitleDockable("Sales"));
				chart.AxisY.Min = -5;
				chart.Export(format, ms);
			}
			using (Chart chart = new Chart())
			{
				chart.Import(format, new MemoryStream(ms.ToArray()));
				Assert.Equal(2, chart.Data.Series);
				Assert.Equal(4, chart.Data.Points);
				Assert.Equal(14, chart.Data[1, 3]);
				Assert.Equal(Gallery.Bar, chart.Gallery);
				Assert.Equal("Sales", chart.Titles[0].Text);
				Assert.Equal(-5, chart.AxisY.Min);
			}
		}

		[Theory]
		[InlineData(FileFormat.Xml)]
		[InlineData(FileFormat.Binary)]
		public void StreamThatIsNoChartIsRefused(FileFormat format)
		{
			using (Chart chart = new Chart())
			{
				FormatException e = Assert.Throws<FormatException>(() =>
					chart.Import(format, new MemoryStream(Encoding.ASCII.GetBytes("<x>no chart</x>"))));
				Assert.Equal(Chart.GetResourceString("InvalidFileFormat"), e.Message);
			}
		}

		// A template carries the look of a chart (its gallery) but not its data.
		[Fact]
		public void TemplateLeavesTheDataAlone()
		{
			MemoryStream ms = new MemoryStream();
			using (Chart chart = new Chart())
			{
				chart.Data.Series = 1;
				chart.Data.Points = 2;
				chart.Gallery = Gallery.Area;
				chart.Export(FileFormat.BinaryTemplate, ms);
			}
			using (Chart chart = new Chart())
			{
				chart.Data.Series = 3;
				chart.Data.Points = 5;
				chart.Data[2, 4] = 7;
				chart.Import(FileFormat.BinaryTemplate, new MemoryStream(ms.ToArray()));
				Assert.Equal(Gallery.Area, chart.Gallery);
				Assert.Equal(3, chart.Data.Series);
				Assert.Equal(7, chart.Data[2, 4]);
			}
		}
	}
}
