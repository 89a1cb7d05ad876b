/*
 * Round-trips charts through Chart.Export and Chart.Import in the Binary, Xml and BinaryTemplate
 * formats, and checks Reset and the refusal of foreign or newer files. Most tests fill a chart
 * with TwoSeriesPie, export it to a temp file or a MemoryStream, and import it into a new chart or
 * one already changed, then compare the settings. A stream written by Export is rewound, or its
 * bytes are copied into a new MemoryStream, before Import reads it. PlainBackground, declared
 * outside the namespace, feeds the binary test of a background type with no namespace.
 */
using System;
using System.Drawing;
using System.IO;
using System.Xml;
using DravoTec.NetIEClient.Internal;
using Xunit;

namespace DravoTec.NetIEClient.Tests
{
	public class FileTests
	{
		/// <summary>
		/// Built from ARGB values, and loaded colours are compared with ToArgb, because Color
		/// equality also compares the name and known-colour state.
		/// </summary>
		static readonly Color Navy = Color.FromArgb(255, 10, 20, 30);

		/// <summary>
		/// Data values are 10 * s + p + 0.5, so series 1, point 2 holds 10 + 2 + 0.5 = 12.5, the
		/// value the load tests check.
		/// </summary>
		static Chart TwoSeriesPie()
		{
			Chart chart = new Chart();
			chart.Data.Series = 2;
			chart.Data.Points = 3;
			for (int s = 0; s < 2; s++)
				for (int p = 0; p < 3; p++)
					chart.Data[s, p] = 10 * s + p + 0.5;
			chart.Titles.Add(new TitleDockable("Sales"));
			chart.Gallery = Gallery.Pie;
			chart.AxisY.Min = -5;
			chart.AxisY.Max = 50;
			chart.Series[1].Color = Navy;
			chart.Series[0].Stacked = true;
			return chart;
		}

		// XML crosses XmlPersistWriter/XmlPersistReader, Binary BinarySerializer/BinaryPersister.
		[Theory]
		[InlineData(FileFormat.Xml)]
		[InlineData(FileFormat.Binary)]
		public void SavedChartLoadsIntoNewChart(FileFormat format)
		{
			// Export and Import take the path here; the finally block deletes the file even when
			// an assertion throws.
			string file = Path.GetTempFileName();
			try
			{
				using (Chart chart = TwoSeriesPie())
					chart.Export(format, file);
				using (Chart chart = new Chart())
				{
					chart.Import(format, file);
					Assert.Equal(2, chart.Data.Series);
					Assert.Equal(3, chart.Data.Points);
					Assert.Equal(12.5, chart.Data[1, 2]);
					Assert.Equal(Gallery.Pie, chart.Gallery);
					Assert.Equal("Sales", chart.Titles[0].Text);
					Assert.Equal(-5.0, chart.AxisY.Min);
					Assert.Equal(50.0, chart.AxisY.Max);
					Assert.Equal(Navy.ToArgb(), chart.Series[1].Color.ToArgb());
					Assert.True(chart.Series[0].Stacked);
					chart.Gallery = Gallery.Gantt; // the loaded gallery cache has a slot for each gallery
				}
			}
			finally
			{
				File.Delete(file);
			}
		}

		// The margins' type name has to resolve, or the rest of a binary stream is read out of step.
		[Fact]
		public void PrinterSettingsLoadBackFromBinary()
		{
			MemoryStream stream = new MemoryStream();
			using (Chart chart = TwoSeriesPie())
			{
				chart.Printer.Orientation = PageOrientation.Landscape;
				// Margins takes left, right, top and bottom, so four different values make a field
				// read back into the wrong place fail the comparison.
				chart.Printer.Margins = new System.Drawing.Printing.Margins(10, 20, 30, 40);
				chart.Export(FileFormat.Binary, stream);
			}
			// Export leaves the position at the end of what it wrote, and Import reads from the
			// current position.
			stream.Position = 0;
			using (Chart chart = new Chart())
			{
				chart.Import(FileFormat.Binary, stream);
				Assert.Equal(PageOrientation.Landscape, chart.Printer.Orientation);
				Assert.Equal(new System.Drawing.Printing.Margins(10, 20, 30, 40), chart.Printer.Margins);
			}
		}

		// XML leaves default values out; a chart in use that loads the file gets the defaults back.
		[Fact]
		public void XmlImportResetsWhatTheFileLeavesOut()
		{
			MemoryStream stream = new MemoryStream();
			using (Chart chart = TwoSeriesPie())
			{
				chart.LegendBox.Visible = true;
				chart.Export(FileFormat.Xml, stream);
			}
			// The receiving chart is changed first, so the asserts can tell the defaults restored
			// by Import from values that were simply kept.
			using (Chart chart = TwoSeriesPie())
			{
				chart.BackColor = Color.Red;
				chart.AxisY.Grids.Major.Visible = false;
				chart.AxisY.Title.Text = "Y";
				chart.Series[0].Color = Color.Lime;
				chart.LegendBox.Visible = false;
				// ToArray copies the written bytes into a new stream positioned at 0.
				chart.Import(FileFormat.Xml, new MemoryStream(stream.ToArray()));
				Assert.NotEqual(Color.Red.ToArgb(), chart.BackColor.ToArgb());
				Assert.True(chart.AxisY.Grids.Major.Visible);
				// Null, not "Y": the file has no axis title, so the text set before the import is
				// cleared.
				Assert.Null(chart.AxisY.Title.Text);
				Assert.NotEqual(Color.Lime.ToArgb(), chart.Series[0].Color.ToArgb());
				// True comes from the file and overrides the false set on this chart.
				Assert.True(chart.LegendBox.Visible);
			}
		}

		// The frame's docked bars come back from XML as the chart's own bars, where they were docked.
		[Fact]
		public void DockedBarsComeBackFromXml()
		{
			MemoryStream stream = new MemoryStream();
			using (Chart chart = TwoSeriesPie())
			{
				chart.LegendBox.Visible = true;
				chart.LegendBox.Dock = DockArea.Bottom;
				chart.Export(FileFormat.Xml, stream);
			}
			using (Chart chart = new Chart())
			using (Bitmap b = new Bitmap(400, 300))
			{
				// The chart needs a size for Paint to lay out its docked bars.
				chart.Size = b.Size;
				chart.Import(FileFormat.Xml, new MemoryStream(stream.ToArray()));
				using (Graphics g = Graphics.FromImage(b))
					chart.Paint(g, new Rectangle(0, 0, 400, 300), PaintStyles.Background);
				Assert.Same(chart, chart.LegendBox.Ambient);
				Assert.Equal(DockArea.Bottom, chart.LegendBox.Dock);
				// In a 300-pixel-high chart, a legend whose top lies below 200 sits in the bottom
				// area.
				Assert.True(chart.LegendBox.Visible && chart.LegendBox.DisplayRectangleWithBorders.Top > 200, chart.LegendBox.DisplayRectangleWithBorders.ToString());
			}
		}

		/// <summary>
		/// A chart that already holds its own data takes the gallery from a template but keeps its
		/// series, points and values, and gets no titles, because Titles was taken out of
		/// TemplateContents.
		/// </summary>
		[Fact]
		public void TemplateCarriesTemplateContentsOnly()
		{
			MemoryStream stream = new MemoryStream();
			using (Chart chart = TwoSeriesPie())
			{
				// Clears only the Titles flag and keeps the other flags of the Template set.
				chart.TemplateContents = FileContents.Template & ~FileContents.Titles;
				chart.Export(FileFormat.BinaryTemplate, stream);
			}
			stream.Position = 0;
			using (Chart chart = new Chart())
			{
				chart.Data.Series = 1;
				chart.Data.Points = 4;
				chart.Data[0, 3] = 7;
				chart.Import(FileFormat.BinaryTemplate, stream);
				Assert.Equal(Gallery.Pie, chart.Gallery);
				Assert.Equal(1, chart.Data.Series);
				Assert.Equal(4, chart.Data.Points);
				Assert.Equal(7, chart.Data[0, 3]);
				Assert.Empty(chart.Titles);
			}
		}

		/// <summary>
		/// After Reset the chart has the Lines gallery, no titles, unstacked series and a line
		/// width of 2.
		/// </summary>
		[Fact]
		public void ResetRestoresDefaults()
		{
			using (Chart chart = TwoSeriesPie())
			{
				chart.Reset();
				Assert.Equal(Gallery.Lines, chart.Gallery);
				Assert.Empty(chart.Titles);
				Assert.False(chart.Series[0].Stacked);
				Assert.Equal(2, chart.AllSeries.Line.Width);
			}
		}

		// XML that does not parse, XML with another root, and a binary stream without the header.
		[Theory]
		[InlineData(FileFormat.Xml, "ABCDEFGH")]
		[InlineData(FileFormat.Xml, "<x>no chart</x>")]
		[InlineData(FileFormat.Binary, "ABCDEFGH")]
		public void NonChartFileIsRejected(FileFormat format, string content)
		{
			using (Chart chart = new Chart())
			{
				// The FormatException carries the chart's own InvalidFileFormat message text.
				Exception e = Assert.Throws<FormatException>(() => chart.Import(format, new MemoryStream(System.Text.Encoding.ASCII.GetBytes(content))));
				Assert.Equal(chart.GetMessageText("InvalidFileFormat"), e.Message);
			}
		}

		// An emptied toolbar is saved without an item list; loading such a file must not fail.
		[Fact]
		public void ChartWithClearedToolBarSavesAndLoads()
		{
			// Both formats run in one test; each one writes to a new stream.
			foreach (FileFormat format in new[] { FileFormat.Xml, FileFormat.Binary })
			{
				MemoryStream stream = new MemoryStream();
				using (Chart chart = TwoSeriesPie())
				{
					chart.ToolBar.Visible = true;
					// The toolbar is made visible first, so the loaded chart shows that its
					// visibility survived the empty item list.
					chart.ToolBar.Clear();
					chart.Export(format, stream);
				}
				using (Chart chart = new Chart())
				{
					chart.Import(format, new MemoryStream(stream.ToArray()));
					Assert.Equal(12.5, chart.Data[1, 2]);
					Assert.True(chart.ToolBar.Visible);
				}
			}
		}

		// Only a series that had its own axis or pane in the file gets one back from XML.
		[Fact]
		public void XmlGivesAxesOnlyToSeriesThatHadThem()
		{
			MemoryStream stream = new MemoryStream();
			using (Chart chart = new Chart())
			{
				chart.Data.Series = 3;
				chart.Data.Points = 4;
				// The added pane is the chart's second one, so it comes back as Panes[1].
				Pane pane = new Pane();
				chart.Panes.Add(pane);
				chart.Series[1].Pane = pane;
				chart.Export(FileFormat.Xml, stream);
			}
			using (Chart chart = new Chart())
			{
				chart.Import(FileFormat.Xml, new MemoryStream(stream.ToArray()));
				Assert.Same(chart.Panes[1], chart.Series[1].Pane);
				foreach (int s in new[] { 0, 2 })
				{
					// Series 0 and 2 never left the default pane, so they come back with no AxisY
					// or AxisX attribute of their own.
					Assert.Null(chart.Series[s].GetAttribute(AttributeCode.AxisY, false));
					Assert.Null(chart.Series[s].GetAttribute(AttributeCode.AxisX, false));
				}
			}
		}

		// A file from a newer version is refused, and the chart goes on laying itself out.
		[Fact]
		public void ChartStillLaysOutAfterRefusingANewerFile()
		{
			MemoryStream stream = new MemoryStream();
			using (Chart chart = new Chart())
				chart.Export(FileFormat.Xml, stream);
			// A valid export is edited, not written by hand: a _BUILD element is put in front of
			// the root's other children, and only that changes.
			XmlDocument doc = new XmlDocument();
			doc.Load(new MemoryStream(stream.ToArray()));
			XmlElement build = doc.CreateElement("_BUILD");
			build.InnerText = "9";
			doc.DocumentElement.PrependChild(build);
			MemoryStream newer = new MemoryStream();
			doc.Save(newer);
			newer.Position = 0;
			using (Chart chart = new Chart())
			using (Bitmap b = new Bitmap(400, 300))
			{
				// The import must fail with InvalidFileVersion rather than with a parse error.
				Exception e = Assert.Throws<FormatException>(() => chart.Import(FileFormat.Xml, newer));
				Assert.Equal(chart.GetMessageText("InvalidFileVersion"), e.Message);
				// The legend is docked only after the failed import, so the paint shows whether
				// the chart still lays out its bars.
				chart.Size = b.Size;
				chart.LegendBox.Visible = true;
				chart.LegendBox.Dock = DockArea.Bottom;
				using (Graphics g = Graphics.FromImage(b))
					chart.Paint(g, new Rectangle(0, 0, 400, 300), PaintStyles.Background);
				Assert.True(chart.LegendBox.DisplayRectangleWithBorders.Top > 200, chart.LegendBox.DisplayRectangleWithBorders.ToString());
			}
		}

		// A background of a class outside any namespace is written with an empty namespace.
		[Fact]
		public void BackgroundOfGlobalClassSavesToBinary()
		{
			MemoryStream stream = new MemoryStream();
			using (Chart chart = TwoSeriesPie())
			{
				// The class lives outside any namespace, so its type name has an empty namespace
				// that the binary writer and reader must both handle.
				chart.Background = new PlainBackground();
				chart.Export(FileFormat.Binary, stream);
			}
			stream.Position = 0;
			using (Chart chart = new Chart())
			{
				chart.Import(FileFormat.Binary, stream);
				Assert.IsType<PlainBackground>(chart.Background);
			}
		}
	}
}

/// <summary>
/// Has no body and inherits everything from GradientBackground; only its global-namespace type
/// matters to the binary test.
/// </summary>
public class PlainBackground : DravoTec.NetIEClient.Adornments.GradientBackground
{
}
