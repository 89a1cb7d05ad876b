using System.Drawing;
using System.IO;
using DravoTec.NetIEClient.Adornments;
using Xunit;

namespace DravoTec.NetIEClient.Tests
{
	public class AdornmentsTests
	{
		static Chart MakeChart()
		{
			Chart chart = new Chart();
			chart.Size = new Size(200, 100);
			chart.Border = new ImageBorder { Color = Color.Red };
			chart.Background = new GradientBackground { ColorFrom = Color.Blue, ColorTo = Color.Lime };
			return chart;
		}

		// The chart's frame draws its border line in the border's colour and fills the inside with
		// the background's gradient, from ColorFrom on the left to ColorTo on the right.
		[Fact]
		public void BorderAndBackgroundPaintWhatTheyHold()
		{
			using (Chart chart = MakeChart())
			using (Bitmap b = new Bitmap(200, 100))
			{
				using (Graphics g = Graphics.FromImage(b))
					chart.Paint(g, new Rectangle(0, 0, 200, 100), PaintStyles.Background | PaintStyles.Border);
				Assert.Equal(Color.Red.ToArgb(), b.GetPixel(0, 50).ToArgb());
				Assert.Equal(Color.Red.ToArgb(), b.GetPixel(199, 0).ToArgb());
				Color left = b.GetPixel(3, 10), right = b.GetPixel(196, 10);
				Assert.True(left.B > 200 && left.G < 40, left.ToString());
				Assert.True(right.G > 200 && right.B < 40, right.ToString());
			}
		}

		[Fact]
		public void BorderAndBackgroundAreSavedWithTheChart()
		{
			MemoryStream ms = new MemoryStream();
			using (Chart chart = MakeChart())
				chart.Export(FileFormat.Xml, ms);
			using (Chart chart = new Chart())
			{
				chart.Import(FileFormat.Xml, new MemoryStream(ms.ToArray()));
				Assert.Equal(Color.Red, ((ImageBorder)chart.Border).Color);
				GradientBackground back = (GradientBackground)chart.Background;
				Assert.Equal(Color.Blue, back.ColorFrom);
				Assert.Equal(Color.Lime, back.ColorTo);
			}
		}
	}
}
