using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace DravoTec.NetIEClient.Tests
{
	public class HelpersTests
	{
		// XML also stores each style bit of a grid line as a named bool, ShowText inverted from
		// HideText. With the packed FLAGS entry removed the named values alone must bring the bits
		// back, and a value left at its default is not written at all.
		[Fact]
		public void FlagsComeBackFromTheirNamedValues()
		{
			MemoryStream ms = new MemoryStream();
			using (Chart chart = new Chart())
			{
				chart.AxisY.CustomGridLines.Add(new CustomGridLine(5, "x") { ShowText = false, OutsideText = true });
				chart.Export(FileFormat.Xml, ms);
			}
			string xml = Encoding.UTF8.GetString(ms.ToArray());
			Assert.Contains("<SHOWTEXT>False</SHOWTEXT>", xml);
			Assert.Contains("<OUTSIDETEXT>True</OUTSIDETEXT>", xml);
			Assert.DoesNotContain("<SHOWLINE>", xml);
			xml = Regex.Replace(xml, @"<FLAGS>[^<]*HideText[^<]*</FLAGS>", "");
			using (Chart chart = new Chart())
			{
				chart.Import(FileFormat.Xml, new MemoryStream(Encoding.UTF8.GetBytes(xml)));
				CustomGridLine line = chart.AxisY.CustomGridLines[0];
				Assert.False(line.ShowText);
				Assert.True(line.OutsideText);
				Assert.True(line.ShowLine);
			}
		}

		// Date values are OLE Automation dates: the axis label format turns one into a date text
		// and parses the text back to the same value.
		[Fact]
		public void DateLabelsConvertBothWays()
		{
			using (Chart chart = new Chart())
			{
				ValueFormat format = chart.AxisX.LabelsFormat;
				format.Format = AxisFormat.Date;
				format.Culture = CultureInfo.InvariantCulture;
				double value = new DateTime(2024, 3, 15).ToOADate();
				Assert.Equal("03/15/2024", format.FormatNumber(value));
				Assert.Equal(value, format.Parse("03/15/2024"));
			}
		}
	}
}
