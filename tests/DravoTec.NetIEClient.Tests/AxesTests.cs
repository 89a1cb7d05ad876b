/*
 * Each test builds a two-series, six-point chart, sets axis, section, pane or title properties,
 * paints the axis pass through PlotPainter.PaintAxes and checks the result. Checks use two kinds
 * of evidence: label texts collected from GetAxisLabel, and pixels of a distinct colour counted in
 * the bitmap. Labels must be attached before painting, because its list fills only while the chart
 * paints. Rows finds horizontal lines by colour, and most pixel positions are compared with
 * ValueToPixel of the same axis, with a tolerance of one or two pixels for rounding.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using DravoTec.NetIEClient.Internal;
using Xunit;

namespace DravoTec.NetIEClient.Tests
{
	// Axes, sections, grid lines, panes and titles are painted only behind the licence check:
	// these tests run PaintFrame's axis pass through PlotPainter.PaintAxes.
	public class AxesTests
	{
		/// <summary>
		/// Series s, point p holds 10 + 5s + 3p, so series 0 runs 10, 13 … 25 and series 1 runs 15,
		/// 18 … 30.
		/// </summary>
		static Chart TwoSeries()
		{
			Chart chart = new Chart();
			chart.Data.Series = 2;
			chart.Data.Points = 6;
			for (int s = 0; s < 2; s++)
				for (int p = 0; p < 6; p++)
					chart.Data[s, p] = 10 + s * 5 + p * 3;
			return chart;
		}

		// Rows where more than a quarter of the width has the colour c (horizontal lines, bands).
		static List<int> Rows(Bitmap bitmap, Color c)
		{
			// A row counts only when its matches exceed width / 4; for a 400-pixel bitmap that is
			// more than 100 pixels, so text and markers of the same colour are not taken for
			// lines.
			List<int> rows = new List<int>();
			for (int y = 0; y < bitmap.Height; y++)
				if (PlotPainter.Count(bitmap, c, new Rectangle(0, y, bitmap.Width, 1)) > bitmap.Width / 4)
					rows.Add(y);
			return rows;
		}

		static List<string> Labels(Chart chart, Axis axis)
		{
			// Notify is set on the axis before subscribing, and only texts for this axis are kept;
			// the list is returned empty and fills as PaintAxes runs.
			List<string> texts = new List<string>();
			axis.Style |= AxisStyles.Notify;
			chart.GetAxisLabel += (s, e) => { if (e.Axis == axis) texts.Add(e.Text); };
			return texts;
		}

		[Fact]
		public void MinMaxStepAndFormatGiveTheGridAndTheLabels()
		{
			using (Chart chart = TwoSeries())
			{
				chart.AxisY.Min = 0;
				chart.AxisY.Max = 100;
				chart.AxisY.Step = 25;
				chart.AxisY.LabelsFormat.Decimals = 1;
				chart.AxisY.Grids.Major.Color = Color.Red;
				List<string> labels = Labels(chart, chart.AxisY);
				using (Bitmap b = PlotPainter.PaintAxes(chart))
				{
					// Min 0, Max 100 and Step 25 give five labels, and Decimals = 1 adds the ".0".
					Assert.Equal(new[] { "0.0", "25.0", "50.0", "75.0", "100.0" }, labels);
					List<int> rows = Rows(b, Color.Red);
					Assert.Equal(5, rows.Count);
					// Each gap between grid rows must be within one pixel of a quarter of the span
					// from the first to the last row, so the five lines are evenly spaced.
					for (int i = 1; i < 5; i++)
						Assert.InRange(rows[i] - rows[i - 1], (rows[4] - rows[0]) / 4 - 1, (rows[4] - rows[0]) / 4 + 1);
				}
			}
		}

		// The data grid edits a value in the standard pattern of Format, without the custom
		// pattern, even when that one has a second section after ';'.
		[Fact]
		public void StandardFormatIgnoresTheCustomDatePattern()
		{
			using (Chart chart = TwoSeries())
			{
				ValueFormat format = chart.AxisY.LabelsFormat;
				format.Format = AxisFormat.Date;
				format.CustomFormat = "dd.MM.yyyy;x";
				format.Culture = CultureInfo.InvariantCulture;
				// The date is passed as an OLE Automation number, the form FormatNumber takes.
				double value = new DateTime(2024, 3, 15).ToOADate();
				// The custom pattern's first section formats the value, and the part after ';' is
				// not used for it.
				Assert.Equal("15.03.2024", format.FormatNumber(value));
				// The standard Date format of the invariant culture gives month/day/year.
				Assert.Equal("03/15/2024", format.FormatNumberWithFormat(value));
			}
		}

		// AdjustScale of an inverted axis rounds its limits outwards as on a normal axis; an
		// inverted X axis mirrors the points, the first one drawn where the last one was.
		[Fact]
		public void InvertedAxesKeepTheirRangeAndMirrorThePoints()
		{
			using (Chart chart = TwoSeries())
			{
				chart.AxisY.Inverted = true;
				chart.AxisY.Min = 0;
				chart.AxisY.Max = 95;
				// With Min 0 and Max 95, AdjustScale keeps 0 and may only raise Max, up to 150 at
				// most.
				chart.AxisY.AdjustScale();
				Assert.Equal(0, chart.AxisY.Min);
				Assert.InRange(chart.AxisY.Max, 95, 150);

				// A size is set so that MarkerToPixel has a plot area to map into.
				chart.Size = new Size(400, 300);
				int[] x = new int[6];
				for (int p = 0; p < 6; p++)
					x[p] = chart.MarkerToPixel(0, p).X;
				chart.AxisX.Inverted = true;
				// With the X axis inverted, point p must land within one pixel of where point 5 -
				// p was drawn before.
				for (int p = 0; p < 6; p++)
					Assert.InRange(chart.MarkerToPixel(0, p).X, x[5 - p] - 1, x[5 - p] + 1);
				// Confirms that the uninverted axis ran left to right, so the mirror check above
				// is not trivially met.
				Assert.True(x[0] < x[5]);
			}
		}

		[Fact]
		public void XAxisLabelsStartAtTheFirstPoint()
		{
			using (Chart chart = TwoSeries())
			{
				string[] months = { "Jan", "Feb", "Mar", "Apr", "May", "Jun" };
				for (int p = 0; p < 6; p++)
					chart.AxisX.Labels[p] = months[p];
				List<string> labels = Labels(chart, chart.AxisX);
				// The X labels must come out in order from point 0, with none skipped or shifted.
				using (PlotPainter.PaintAxes(chart))
					Assert.Equal(months, labels);
			}
		}

		[Fact]
		public void LogScalePutsDecadesAtEqualDistances()
		{
			using (Chart chart = TwoSeries())
			{
				for (int p = 0; p < 6; p++)
					chart.Data[0, p] = new[] { 1, 10, 100, 1000, 10, 1 }[p];
				chart.AxisY.LogBase = 10;
				chart.AxisY.Grids.Major.Color = Color.Red;
				List<string> labels = Labels(chart, chart.AxisY);
				using (Bitmap b = PlotPainter.PaintAxes(chart))
				{
					Assert.Equal(new[] { "1", "10", "100", "1000" }, labels);
					List<int> rows = Rows(b, Color.Red);
					// Rows are in top-to-bottom order, so the first is the 1000 line and the last
					// the 1 line. For example, top 20 and bottom 230 give decade 70, and lines are
					// expected near 160 and 90.
					int top = rows[0], bottom = rows[rows.Count - 1], decade = (bottom - top) / 3;
					Assert.Contains(rows, y => System.Math.Abs(y - (bottom - decade)) <= 1);
					Assert.Contains(rows, y => System.Math.Abs(y - (bottom - 2 * decade)) <= 1);
				}
			}
		}

		[Fact]
		public void SecondaryAxisScalesItsOwnSeries()
		{
			using (Chart chart = TwoSeries())
			{
				// Moving series 1 to AxisY2 leaves the primary axis scaled by series 0 alone (10
				// to 25) and the secondary by series 1 (15 to 30).
				chart.Series[1].AxisY = chart.AxisY2;
				chart.AxisY2.Visible = true;
				List<string> primary = Labels(chart, chart.AxisY);
				List<string> secondary = Labels(chart, chart.AxisY2);
				using (Bitmap b = PlotPainter.PaintAxes(chart))
				{
					Assert.Equal("24", primary[primary.Count - 1]);
					Assert.Equal("30", secondary[secondary.Count - 1]);
					// Value 25 on the primary axis and 30 on the secondary must map to the same
					// pixel row.
					Assert.Equal(chart.AxisY.ValueToPixel(25), chart.AxisY2.ValueToPixel(30));
					int dark = 0;
					// The rightmost 25 columns are searched for dark pixels as evidence that the
					// secondary axis was drawn there.
					for (int y = 0; y < 300; y++)
						for (int x = 375; x < 400; x++)
							if (b.GetPixel(x, y).GetBrightness() < 0.3f)
								dark++;
					Assert.True(dark > 20);
				}
			}
		}

		[Fact]
		public void SectionFillsOnlyItsRange()
		{
			using (Chart chart = TwoSeries())
			{
				chart.AxisY.Sections.Add(new AxisSection(10, 20, Color.Blue));
				using (Bitmap b = PlotPainter.PaintAxes(chart))
				{
					List<int> rows = Rows(b, Color.Blue);
					// Y pixels grow downwards, so the section's upper value 20 gives the smaller
					// row.
					int from = chart.AxisY.ValueToPixel(20), to = chart.AxisY.ValueToPixel(10);
					Assert.InRange(rows[0], from - 1, from + 1);
					Assert.InRange(rows[rows.Count - 1], to - 2, to);
					// The number of blue rows must match the pixel height of the 10 to 20 range,
					// allowing for rounding at either edge.
					Assert.InRange(rows.Count, to - from - 2, to - from + 1);
				}
			}
		}

		[Fact]
		public void CustomGridLineIsDrawnAtItsValueWithItsText()
		{
			using (Chart chart = TwoSeries())
			{
				CustomGridLine line = new CustomGridLine(15, "limit");
				line.Color = Color.Lime;
				line.TextColor = Color.Blue;
				chart.AxisY.CustomGridLines.Add(line);
				// The empty-text line at 25 is inserted first to check that both lines are drawn
				// whatever their collection order.
				chart.AxisY.CustomGridLines.Insert(0, new CustomGridLine(25, "") { Color = Color.Lime });
				using (Bitmap b = PlotPainter.PaintAxes(chart))
				{
					int y = chart.AxisY.ValueToPixel(15);
					// Rows lists lines from the top, so value 25 comes before 15.
					Assert.Equal(new List<int> { chart.AxisY.ValueToPixel(25), y }, Rows(b, Color.Lime));
					// The blue label text must appear in the 15 pixels just above the line at 15.
					Assert.True(PlotPainter.Count(b, Color.Blue, new Rectangle(0, y - 15, 400, 15)) > 0);
				}
			}
		}

		// Text given to a line or a section after it was added gives it a legend entry.
		[Fact]
		public void TextGivenAfterAddingALineOrSectionGetsALegendEntry()
		{
			using (Chart chart = TwoSeries())
			{
				CustomGridLine line = new CustomGridLine(20, "");
				AxisSection section = new AxisSection();
				chart.AxisY.CustomGridLines.Add(line);
				chart.AxisY.Sections.Add(section);
				ILegendItemCollection lines = chart.AxisY.CustomGridLines, sections = chart.AxisY.Sections;
				// A line or section with empty text counts as no visible legend entry.
				Assert.Equal(0, lines.CountVisible());
				Assert.Equal(0, sections.CountVisible());
				line.Text = "Goal";
				section.Text = "Target";
				// Setting Text after the item was already in its collection is enough for it to be
				// counted.
				Assert.Equal(1, lines.CountVisible());
				Assert.Equal(1, sections.CountVisible());
			}
		}

		[Fact]
		public void EachPaneHasItsOwnAxisAndArea()
		{
			using (Chart chart = TwoSeries())
			{
				Pane pane = new Pane();
				chart.Panes.Add(pane);
				// Moving series 1 to the new pane gives it its own Y axis and plot area below the
				// first pane.
				chart.Series[1].Pane = pane;
				chart.AxisY.Grids.Major.Color = Color.Red;
				pane.AxisY.Grids.Major.Color = Color.Blue;
				using (Bitmap b = PlotPainter.PaintAxes(chart))
				{
					List<int> upper = Rows(b, Color.Red), lower = Rows(b, Color.Blue);
					Assert.True(upper.Count > 2 && lower.Count > 2);
					// Every red grid row of the first pane must lie above every blue row of the
					// added pane.
					Assert.True(upper[upper.Count - 1] < lower[0]);
					// The lowest blue row must be the added pane's zero line.
					Assert.Equal(pane.AxisY.ValueToPixel(0), lower[lower.Count - 1]);
				}
			}
		}

		// The plot area is filled with PlotAreaColor, not with the chart's BackColor.
		[Fact]
		public void PlotAreaIsFilledWithPlotAreaColor()
		{
			using (Chart chart = TwoSeries())
			{
				chart.BackColor = Color.Blue;
				chart.PlotAreaColor = Color.Yellow;
				using (Bitmap b = PlotPainter.PaintAxes(chart))
				{
					// The plot rectangle runs from point 0 to point 5 across and from AxisY.Max
					// down to 0.
					Rectangle plot = Rectangle.FromLTRB(chart.AxisX.ValueToPixel(0), chart.AxisY.ValueToPixel(chart.AxisY.Max), chart.AxisX.ValueToPixel(5), chart.AxisY.ValueToPixel(0));
					Assert.True(PlotPainter.Count(b, Color.Yellow, plot) > plot.Width * plot.Height / 2);
					// No pixel anywhere may carry the chart's BackColor.
					Assert.Equal(0, PlotPainter.Count(b, Color.Blue));
				}
			}
		}

		[Fact]
		public void TitlesDockAtTheOuterEdges()
		{
			using (Chart chart = TwoSeries())
			{
				Font font = new Font(FontFamily.GenericSansSerif, 16, FontStyle.Bold);
				TitleDockable top = new TitleDockable("Sales") { TextColor = Color.Red, Font = font };
				TitleDockable bottom = new TitleDockable("Months") { TextColor = Color.Blue, Font = font, Dock = DockArea.Bottom };
				chart.Titles.Add(top);
				chart.Titles.Add(bottom);
				using (Bitmap b = PlotPainter.PaintAxes(chart))
				{
					int plotTop = chart.AxisY.ValueToPixel(chart.AxisY.Max), plotBottom = chart.AxisY.ValueToPixel(0);
					// The red top title must appear only above the plot area's top edge.
					Assert.True(PlotPainter.Count(b, Color.Red, new Rectangle(0, 0, 400, plotTop)) > 50);
					Assert.Equal(0, PlotPainter.Count(b, Color.Red, new Rectangle(0, plotTop, 400, 300)));
					// The bottom title sits below the X axis labels, not over them.
					Assert.True(PlotPainter.Count(b, Color.Blue, new Rectangle(0, 285, 400, 15)) > 50);
					// No blue may appear anywhere from the top down to 15 pixels below the plot's
					// bottom edge.
					Assert.Equal(0, PlotPainter.Count(b, Color.Blue, new Rectangle(0, 0, 400, plotBottom + 15)));
				}
			}
		}

		[Fact]
		public void AxisTitlesSitOutsideTheirLabels()
		{
			using (Chart chart = TwoSeries())
			{
				Font font = new Font(FontFamily.GenericSansSerif, 16, FontStyle.Bold);
				chart.AxisY.Title.Text = "Sales";
				chart.AxisX.Title.Text = "Months";
				chart.AxisY.Title.Font = chart.AxisX.Title.Font = font;
				chart.AxisY.Title.TextColor = Color.Red;
				chart.AxisX.Title.TextColor = Color.Blue;
				using (Bitmap b = PlotPainter.PaintAxes(chart))
				{
					int plotTop = chart.AxisY.ValueToPixel(chart.AxisY.Max), plotBottom = chart.AxisY.ValueToPixel(0);
					int red = PlotPainter.Count(b, Color.Red), blue = PlotPainter.Count(b, Color.Blue);
					Assert.True(red > 50 && blue > 50);
					// Every red pixel of the Y axis title lies in the 30 leftmost columns, between
					// the plot's top and bottom.
					Assert.Equal(red, PlotPainter.Count(b, Color.Red, new Rectangle(0, plotTop, 30, plotBottom - plotTop)));
					// Every blue pixel of the X axis title lies at least 15 pixels below the
					// plot's bottom edge.
					Assert.Equal(blue, PlotPainter.Count(b, Color.Blue, new Rectangle(0, plotBottom + 15, 400, 300)));
				}
			}
		}

		[Fact]
		public void TitlesKeepToThePlotAreaAndAboveTheirPane()
		{
			using (Chart chart = TwoSeries())
			{
				Font font = new Font(FontFamily.GenericSansSerif, 16, FontStyle.Bold);
				chart.Titles.Add(new TitleDockable("Sales") { TextColor = Color.Red, Font = font, Alignment = StringAlignment.Near });
				Pane pane = new Pane();
				chart.Panes.Add(pane);
				chart.Series[1].Pane = pane;
				pane.Title.Text = "Second pane";
				pane.Title.TextColor = Color.Blue;
				pane.Title.Font = font;
				using (Bitmap b = PlotPainter.PaintAxes(chart))
				{
					// PlotAreaOnly (the default) starts the title at the plot, right of the Y labels.
					Assert.True(PlotPainter.Count(b, Color.Red) > 50);
					// With Near alignment the title still starts right of the 30-pixel label
					// strip.
					Assert.Equal(0, PlotPainter.Count(b, Color.Red, new Rectangle(0, 0, 30, 300)));
					// The pane title lies across the band between the panes.
					int upperBottom = chart.AxisY.ValueToPixel(0), lowerTop = pane.AxisY.ValueToPixel(pane.AxisY.Max);
					// The band between the upper pane's zero line and the lower pane's top must
					// hold more than 400 blue pixels of the pane title.
					Assert.True(PlotPainter.Count(b, Color.Blue, new Rectangle(0, upperBottom, 400, lowerTop - upperBottom)) > 400);
				}
			}
		}
	}
}
