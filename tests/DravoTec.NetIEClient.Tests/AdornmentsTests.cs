/*
 * Checks that a border colour and a gradient background written to an XML export come back
 * unchanged when a second, fresh chart imports the same bytes.
 */
using System.Drawing;
using System.IO;
using DravoTec.NetIEClient.Adornments;
using Xunit;

namespace DravoTec.NetIEClient.Tests
{
	public class AdornmentsTests
	{
		[Fact]
		public void BorderAndBackgroundAreSavedWithTheChart()
		{
			MemoryStream ms = new MemoryStream();
			using (Chart chart = new Chart())
			{
				chart.Border = new ImageBorder { Color = Color.Red };
				chart.Background = new GradientBackground { ColorFrom = Color.Blue, ColorTo = Color.Lime };
				chart.Export(FileFormat.Xml, ms);
			}
			using (Chart chart = new Chart())
			{
				// A new stream over ms.ToArray() starts at position zero and holds every exported
				// byte, whatever position the export left ms at.
				chart.Import(FileFormat.Xml, new MemoryStream(ms.ToArray()));
				Assert.Equal(Color.Red, ((ImageBorder)chart.Border).Color);
				GradientBackground back = (GradientBackground)chart.Background;
				Assert.Equal(Color.Blue, back.ColorFrom);
				Assert.Equal(Color.Lime, back.ColorTo);
			}
		}
	}
}
