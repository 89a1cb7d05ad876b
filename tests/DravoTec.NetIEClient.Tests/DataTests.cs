/*
 * Exercises the chart's data store from code. It covers writing values and labels, growing the
 * data by writing past the end, removing series and clearing. It compacts points with each
 * built-in formula while keeping the full data for undo. It runs the real-time buffer in append,
 * loop and insert modes. A compacted chart shows its reduced copy through IDualData while Data
 * keeps every point. Real-time writes are bracketed by BeginAddData and EndAddData, with the
 * block's values written from index 0. The errors for a source of the wrong type and for an
 * unreadable number in a text file are checked too.
 */
using System;
using System.IO;
using DravoTec.NetIEClient;
using DravoTec.NetIEClient.DataProviders;
using DravoTec.NetIEClient.Internal;
using Xunit;

namespace DravoTec.NetIEClient.Tests
{
	public class DataTests
	{
		[Fact]
		public void DataFromCodeDrivesScaleLabelsAndSeries()
		{
			using (Chart chart = new Chart())
			{
				chart.Data.Series = 2;
				chart.Data.Points = 3;
				for (int p = 0; p < 3; p++)
				{
					chart.Data[0, p] = 10 * (p + 1);
					chart.Data[1, p] = 5;
				}
				// The Hidden mark sits at point 2 of series 1. Once series 0 is removed, that
				// series becomes series 0 and the mark moves with it.
				chart.Data[1, 2] = DataValues.Hidden;
				chart.AxisX.Labels[1] = "Feb";
				chart.AxisX.KeyLabels[1] = "F";
				chart.Data.CommitChanges();
				// Max is 30 because series 0 reads 10, 20 and 30, while series 1 holds 5 and one
				// hidden point.
				Assert.Equal(30, chart.AxisY.Max);
				Assert.Equal("Feb", chart.Data.Labels[1]);
				Assert.Equal("F", chart.AxisX.KeyLabels[1]);
				// Writing past the end grows the data and the scale follows the new value.
				chart.Data[0, 4] = 500;
				chart.Data.CommitChanges();
				Assert.Equal(5, chart.Data.Points);
				Assert.Equal(500, chart.AxisY.Max);
				chart.Data.RemoveSeries(0);
				Assert.Equal(1, chart.Data.Series);
				Assert.Equal(DataValues.Hidden, chart.Data[0, 2]);
				chart.Data.Clear();
				Assert.Equal(0, chart.Data.Points);
			}
		}

		/// <summary>
		/// Series s holds 100s + p for p from 0 to 11. Groups of 4 give 3 points, and point 1
		/// covers p 4 to 7, so Min gives 104 for series 1 and Average gives (104+105+106+107)/4 =
		/// 105.5.
		/// </summary>
		[Theory]
		[InlineData("Min", 4, 104, 204, 304)]
		[InlineData("Max", 7, 107, 207, 307)]
		[InlineData("Average", 5.5, 105.5, 205.5, 305.5)]
		[InlineData("First", 4, 104, 204, 304)]
		[InlineData("Last", 7, 107, 207, 307)]
		[InlineData("HiLowClose", 4, 107, 207, 307)]
		[InlineData("OpenHiLowClose", 4, 104, 207, 307)]
		public void CompactAppliesFormulaPerSeriesAndUndoRestores(string formula, double s0, double s1, double s2, double s3)
		{
			using (Chart chart = new Chart())
			{
				for (int s = 0; s < 4; s++)
					for (int p = 0; p < 12; p++)
						chart.Data[s, p] = 100 * s + p;
				// The formula is read by name from the static CompactFormulas property that the
				// theory row names.
				chart.Data.Y.CompactFormula = (CompactFormulaHandler)typeof(CompactFormulas).GetProperty(formula).GetValue(null, null);
				chart.Data.Compact(4);
				IDataEx shown = ((IDualData)chart).Data;
				Assert.True(chart.Data.Compacted);
				Assert.Equal(3, shown.Points);
				Assert.Equal(new[] { s0, s1, s2, s3 }, new[] { shown.Y[0, 1], shown.Y[1, 1], shown.Y[2, 1], shown.Y[3, 1] });
				// Compact leaves all 12 source points in chart.Data; only the shown copy is
				// reduced.
				Assert.Equal(12, chart.Data.Points);
				chart.Data.UndoCompact();
				Assert.False(chart.Data.Compacted);
				Assert.Same(chart.Data, ((IDualData)chart).Data);
			}
		}

		[Fact]
		public void CompactKeepsTheTrailingPoints()
		{
			using (Chart chart = new Chart())
			{
				// Ten points in groups of 3 give three full groups and one trailing point, 10,
				// which stays a fourth point of its own.
				for (int p = 0; p < 10; p++)
					chart.Data[0, p] = p + 1;
				chart.Data.Y.CompactFormula = CompactFormulas.Average;
				chart.Data.Compact(3);
				IDataEx shown = ((IDualData)chart).Data;
				Assert.Equal(4, shown.Points);
				Assert.Equal(10, shown.Y[0, 3]);
			}
		}

		[Fact]
		public void RealTimeBufferScrollsLoopsAndInserts()
		{
			using (Chart chart = new Chart())
			{
				chart.Data.Series = 1;
				chart.RealTime.BufferSize = 3;
				for (int i = 1; i <= 5; i++)
				{
					chart.RealTime.BeginAddData(1, RealTimeAction.Append);
					chart.Data[0, 0] = i;
					chart.AxisX.Labels[0] = "L" + i;
					chart.RealTime.EndAddData(true, true);
					// IsBufferFull turns true only once an append pushes a point out, at the
					// fourth value, not when the third fills the last slot. After five appends the
					// labels have shifted with the values, so index 0 reads L3.
					Assert.Equal(i > 3, chart.RealTime.IsBufferFull);
				}
				Assert.Equal(3, chart.Data.Points);
				Assert.Equal(new[] { 3.0, 4, 5 }, new[] { chart.Data[0, 0], chart.Data[0, 1], chart.Data[0, 2] });
				Assert.Equal("L3", chart.AxisX.Labels[0]);
				// Loop mode writes over the oldest slot in place.
				chart.RealTime.Mode = RealTimeMode.Loop;
				chart.RealTime.BeginAddData(1, RealTimeAction.Append);
				chart.Data[0, 0] = 100;
				chart.RealTime.EndAddData(false, false);
				Assert.Equal(new[] { 4.0, 5, 100 }, new[] { chart.Data[0, 0], chart.Data[0, 1], chart.Data[0, 2] });
				// A second EndAddData without a matching BeginAddData throws.
				Assert.Throws<InvalidOperationException>(() => chart.RealTime.EndAddData(false, false));
			}
			using (Chart chart = new Chart())
			{
				chart.Data.Series = 1;
				chart.RealTime.BufferSize = 3;
				for (int i = 1; i <= 4; i++)
				{
					// Insert puts each new value in front, so after 4 inserts into 3 slots the
					// newest three read 4, 3, 2.
					chart.RealTime.BeginAddData(1, RealTimeAction.Insert);
					chart.Data[0, 0] = i;
					chart.RealTime.EndAddData(false, false);
				}
				Assert.Equal(new[] { 4.0, 3, 2 }, new[] { chart.Data[0, 0], chart.Data[0, 1], chart.Data[0, 2] });
			}
		}

		[Fact]
		public void RealTimeBlocksKeepTheirOrderAndInsertsMoveLabels()
		{
			using (Chart chart = new Chart())
			{
				chart.Data.Series = 1;
				chart.RealTime.BufferSize = 5;
				for (int i = 1; i <= 2; i++)
				{
					chart.RealTime.BeginAddData(1, RealTimeAction.Insert);
					chart.Data[0, 0] = i;
					chart.AxisX.Labels[0] = "t" + i;
					chart.RealTime.EndAddData(false, false);
				}
				// 2 1 take a block of four that overflows the buffer (2 drops out), then a block of two
				// goes in front of the full buffer (5 and 6 drop out).
				chart.RealTime.BeginAddData(4, RealTimeAction.Append);
				// The block's four values 3, 4, 5 and 6 go at indexes 0 to 3 of the block.
				for (int i = 0; i < 4; i++)
					chart.Data[0, i] = i + 3;
				chart.RealTime.EndAddData(false, false);
				Assert.True(chart.RealTime.IsBufferFull);
				// The surviving point 1 keeps its label t1, now at index 0, so labels move with
				// the values.
				Assert.Equal("t1", chart.AxisX.Labels[0]);
				chart.RealTime.BeginAddData(2, RealTimeAction.Insert);
				chart.Data[0, 0] = 7;
				chart.Data[0, 1] = 8;
				chart.RealTime.EndAddData(false, false);
				Assert.Equal(new[] { 7.0, 8, 1, 3, 4 }, new[] { chart.Data[0, 0], chart.Data[0, 1], chart.Data[0, 2], chart.Data[0, 3], chart.Data[0, 4] });
			}
		}

		[Fact]
		public void WrongSourceTypeAndBadNumberEndInTheCodesErrors()
		{
			using (Chart chart = new Chart())
			{
				// An int is no known source, so no provider is chosen, and asking for its schema
				// fails with the ErrNoDataSource resource message.
				chart.DataSource = 42;
				Assert.Null(chart.DataSourceSettings.DataProvider);
				InvalidOperationException e = Assert.Throws<InvalidOperationException>(() => chart.DataSourceSettings.Fields.FillFromSchema());
				Assert.Equal(Chart.GetResourceString("ErrNoDataSource"), e.Message);
			}
			string file = Path.GetTempFileName();
			try
			{
				File.WriteAllText(file, "Month,Sales\nJan,10\nFeb,2x0\n");
				using (Chart chart = new Chart())
				{
					// The text provider hands the cell back as a string, which a double column cannot take.
					Assert.Throws<InvalidCastException>(() => chart.Import(FileFormat.Text, file));
					// After the failed import the chart is left with no data source.
					Assert.Null(chart.DataSource);
				}
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
