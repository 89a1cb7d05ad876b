/*
 * Checks how Chart.Culture formats values in ExpandMacros and reloads command texts, and how
 * message texts and values survive Binary and XML export and import. SalesChart builds two series
 * of three points, names series 0 and point 1, and gives series 1 a value only at point 1. Each
 * test builds its own charts and disposes of them.
 */
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using DravoTec.NetIEClient.Internal;
using Xunit;

namespace DravoTec.NetIEClient.Tests
{
	public class LocalizationTests
	{
		static Chart SalesChart()
		{
			Chart chart = new Chart();
			chart.Data.Series = 2;
			chart.Data.Points = 3;
			chart.Data[0, 0] = 1000;
			chart.Data[0, 1] = 1234.5;
			chart.Data[0, 2] = 765.5;
			chart.Data[1, 1] = 5;
			chart.Series[0].Text = "North";
			chart.Points[0, 1].Text = "Mid";
			return chart;
		}

		[Fact]
		public void CultureFormatsNumbersAndDatesAndReloadsCommandTexts()
		{
			using (Chart chart = SalesChart())
			{
				chart.AxisY.LabelsFormat.Decimals = 2;
				chart.Commands[CommandId.Zoom].Text = "Changed";
				chart.Culture = new CultureInfo("de-DE");
				// Under de-DE with two decimals, 1234.5 becomes "1234,50": a comma as decimal
				// separator and no group separator.
				Assert.Equal("1234,50", chart.ExpandMacros("%v", 0, 1, true));
				// Changing the culture reloads the command texts, replacing the custom "Changed".
				Assert.Equal("Zoom", chart.Commands[CommandId.Zoom].Text);
				chart.AxisY.LabelsFormat.Format = AxisFormat.Date;
				chart.Data[0, 1] = new System.DateTime(2024, 3, 5).ToOADate();
				// The OLE date for 5 March 2024 prints as de-DE's "05.03.2024", then as en-US's
				// "3/5/2024".
				Assert.Equal("05.03.2024", chart.ExpandMacros("%v", 0, 1, true));
				chart.Culture = new CultureInfo("en-US");
				Assert.Equal("3/5/2024", chart.ExpandMacros("%v", 0, 1, true));
			}
		}

		[Fact]
		public void MessageTextOverridesStringsAndIsSavedWithTheChart()
		{
			using (Chart chart = new Chart())
			using (Chart loaded = new Chart())
			{
				Assert.Equal("There is no data to display.", chart.GetMessageText("NoData"));
				chart.SetMessageText("NoData", "Nothing yet");
				MemoryStream saved = new MemoryStream();
				chart.Export(FileFormat.Binary, saved);
				saved.Position = 0;
				loaded.Import(FileFormat.Binary, saved);
				Assert.Equal("Nothing yet", loaded.GetMessageText("NoData"));
				// Setting null removes the override, so the built-in text returns.
				chart.SetMessageText("NoData", null);
				Assert.Equal("There is no data to display.", chart.GetMessageText("NoData"));
			}
		}

		// Message texts saved in XML come back, each under its own key.
		[Fact]
		public void MessageTextsComeBackFromXml()
		{
			MemoryStream saved = new MemoryStream();
			using (Chart chart = new Chart())
			{
				chart.SetMessageText("NoData", "Nothing yet");
				chart.SetMessageText("Warning", "Careful");
				chart.Export(FileFormat.Xml, saved);
			}
			using (Chart loaded = new Chart())
			{
				// The import runs on a task with a 20-second wait, so a hanging import fails the
				// test instead of blocking it.
				Assert.True(Task.Run(() => loaded.Import(FileFormat.Xml, new MemoryStream(saved.ToArray()))).Wait(20000));
				Assert.Equal("Nothing yet", loaded.GetMessageText("NoData"));
				Assert.Equal("Careful", loaded.GetMessageText("Warning"));
			}
		}

		// An XML file is read in the culture it was written in, whatever the loading chart's culture.
		[Fact]
		public void XmlFileOfAnotherCultureLoads()
		{
			MemoryStream saved = new MemoryStream();
			using (Chart chart = SalesChart())
			{
				chart.Culture = new CultureInfo("de-DE");
				chart.AxisY.Max = 2000.5;
				chart.Export(FileFormat.Xml, saved);
			}
			using (Chart loaded = new Chart())
			{
				loaded.Culture = new CultureInfo("en-US");
				loaded.Import(FileFormat.Xml, new MemoryStream(saved.ToArray()));
				Assert.Equal(1234.5, loaded.Data[0, 1]);
				Assert.Equal(2000.5, loaded.AxisY.Max);
			}
		}

		[Fact]
		public void ExpandMacrosFillsMasks()
		{
			using (Chart chart = SalesChart())
			{
				// Traced at series 0, point 1: %v is 1234.5 rounded to 1235; %t is the series
				// total 1000 + 1234.5 + 765.5 = 3000; %p is 1234.5 / 3000 ≈ 41%; %T is the point
				// total 1234.5 + 5 ≈ 1240; %N and %S give 1 and 0, which match the point and
				// series indices here.
				Assert.Equal("1235|41|3000|North|Mid|1|0|%|1240", chart.ExpandMacros("%v|%p|%t|%s|%L|%N|%S|%%|%T", 0, 1, true));
				// An empty text token drops the separator after it.
				Assert.Equal("1000", chart.ExpandMacros("%L - %v", 0, 0, true));
				// A null mask falls back to the series text and the value on two lines.
				Assert.Equal("North\n1235", chart.ExpandMacros(null, 0, 1, true));
			}
		}
	}
}
