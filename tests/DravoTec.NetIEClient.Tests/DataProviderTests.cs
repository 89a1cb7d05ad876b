/*
 * Checks how the chart fills its data from each kind of source: tables, data sets, readers, data
 * views, bound lists, CSV text and the random sample data. Most tests set DataSource or import a
 * file, then read back the series count, points, values, series names, X labels and the Y scale.
 * AssertSalesAndCost is the shared check for the three-row Month/Sales/Cost data. Other tests
 * cover field maps and transposition, empty or failing input, null heading cells, and reading a
 * bound table from its first row. A chart placed on a form goes through a binding-manager
 * provider, and UpdateSizeNow is called before reading data brought in by a change or by the
 * sample generator.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms;
using DravoTec.NetIEClient;
using DravoTec.NetIEClient.DataProviders;
using Xunit;

namespace DravoTec.NetIEClient.Tests
{
	public class DataProviderTests
	{
		/// <summary>
		/// Holds one text column and two numeric columns of different types, double and int; Sales
		/// peaks at 40 in March.
		/// </summary>
		static DataTable Table()
		{
			DataTable t = new DataTable("T");
			t.Columns.Add("Month", typeof(string));
			t.Columns.Add("Sales", typeof(double));
			t.Columns.Add("Cost", typeof(int));
			t.Rows.Add("Jan", 10.0, 4);
			t.Rows.Add("Feb", 20.0, 8);
			t.Rows.Add("Mar", 40.0, 3);
			return t;
		}

		// Two numeric columns and a label column: two series named after the columns, labels on X.
		static void AssertSalesAndCost(Chart chart, int points)
		{
			Assert.Equal(2, chart.Data.Series);
			Assert.Equal(points, chart.Data.Points);
			Assert.Equal("Sales", chart.Series[0].Text);
			Assert.Equal("Cost", chart.Series[1].Text);
			// Point 1 is the Feb row, with Sales 20 and Cost 8. The Y scale must end at the
			// largest value, 40.
			Assert.Equal(20, chart.Data[0, 1]);
			Assert.Equal(8, chart.Data[1, 1]);
			Assert.Equal("Feb", chart.AxisX.Labels[1]);
			Assert.Equal(40, chart.AxisY.Max);
		}

		[Fact]
		public void TableDataSetAndReaderGiveSeriesAndLabels()
		{
			DataSet set = new DataSet();
			set.Tables.Add(Table());
			// A DataTable can belong to only one DataSet, so the set and the reader each get their
			// own copy of the table.
			foreach (object source in new object[] { Table(), set, new DataReaderProvider(Table().CreateDataReader()) })
				using (Chart chart = new Chart())
				{
					chart.DataSource = source;
					AssertSalesAndCost(chart, 3);
				}
		}

		[Fact]
		public void DataViewFollowsSortAndFilter()
		{
			using (Chart chart = new Chart())
			{
				// The filter Cost > 3 drops Mar (cost 3), and sorting by Sales DESC puts Feb (20)
				// before Jan (10). The points are therefore Feb and Jan, and label 1 is Jan.
				DataView view = new DataView(Table(), "Cost > 3", "Sales DESC", DataViewRowState.CurrentRows);
				chart.DataSource = view;
				Assert.IsType<DataViewProvider>(chart.DataSourceSettings.DataProvider);
				Assert.Equal(2, chart.Data.Points);
				Assert.Equal(new[] { 20.0, 10 }, new[] { chart.Data[0, 0], chart.Data[0, 1] });
				Assert.Equal("Jan", chart.AxisX.Labels[1]);
			}
		}

		public class Sale
		{
			public string Month { get; set; }
			public double Amount { get; set; }
		}

		[Fact]
		public void ChartOnFormFollowsBindingListChanges()
		{
			using (Form form = new Form())
			{
				Chart chart = new Chart();
				form.Controls.Add(chart);
				BindingList<Sale> list = new BindingList<Sale>();
				list.Add(new Sale { Month = "Jan", Amount = 10 });
				chart.DataSource = list;
				Assert.Equal("BindingManagerProvider", chart.DataSourceSettings.DataProvider.GetType().Name);
				// The Feb item is added after binding; it reaches the chart through the binding
				// manager once UpdateSizeNow runs.
				list.Add(new Sale { Month = "Feb", Amount = 70 });
				chart.UpdateSizeNow();
				Assert.Equal(2, chart.Data.Points);
				Assert.Equal(70, chart.Data[0, 1]);
				Assert.Equal("Feb", chart.AxisX.Labels[1]);
				// The Amount property names series 0, and Month supplies the X labels.
				Assert.Equal("Amount", chart.Series[0].Text);
			}
		}

		[Fact]
		public void CsvFileThroughImportAndRandomDataFile()
		{
			string file = Path.GetTempFileName();
			try
			{
				// The CSV holds the same values as Table(), so both the text import and the
				// random-data file must pass AssertSalesAndCost.
				File.WriteAllText(file, "Month,Sales,Cost\nJan,10,4\nFeb,20,8\nMar,40,3\n");
				using (Chart chart = new Chart())
				{
					chart.Import(FileFormat.Text, file);
					AssertSalesAndCost(chart, 3);
				}
				using (Chart chart = new Chart())
				{
					// The file is read through the random-data path, so Update and UpdateSizeNow
					// run before the check.
					chart.RandomData.File = file;
					chart.RandomData.Update();
					chart.UpdateSizeNow();
					AssertSalesAndCost(chart, 3);
				}
			}
			finally
			{
				File.Delete(file);
			}
		}

		// A text reader is read once; a 3D change repaints the data without reloading it.
		[Fact]
		public void TextProviderChartKeepsItsDataWhen3DIsTurnedOn()
		{
			using (Chart chart = new Chart())
			{
				chart.DataSource = new TextProvider(new StringReader("Month,Sales,Cost\nJan,10,4\nFeb,20,8\nMar,40,3\n"));
				chart.View3D.Enabled = true;
				PlotPainter.Paint(chart).Dispose();
				AssertSalesAndCost(chart, 3);
			}
		}

		[Fact]
		public void MissingRandomDataFileLeavesTheChartAsItWas()
		{
			using (Chart chart = new Chart())
			{
				chart.UpdateSizeNow();
				double first = chart.Data[0, 0];
				// The directory does not exist, so no file can be found there, whatever the temp
				// folder holds.
				chart.RandomData.File = Path.Combine(Path.GetTempPath(), "no-such-dir", "none.csv");
				chart.RandomData.Update();
				chart.UpdateSizeNow();
				Assert.Equal(10, chart.Data.Points);
				Assert.Equal(first, chart.Data[0, 0]);
			}
		}

		[Fact]
		public void FieldsChooseColumnsAndTransposeSwapsRowsAndSeries()
		{
			using (Chart chart = new Chart())
			{
				chart.DataSource = Table();
				// Mapping Cost as the only value field and Month as the label gives one series,
				// with Feb's cost 8 at point 1; Sales is not read.
				chart.DataSourceSettings.Fields.Add(new FieldMap("Cost", FieldUsage.Value));
				chart.DataSourceSettings.Fields.Add(new FieldMap("Month", FieldUsage.Label));
				chart.DataSourceSettings.ReloadData();
				Assert.Equal(1, chart.Data.Series);
				Assert.Equal(8, chart.Data[0, 1]);
				// Clearing the maps and filling them from the schema makes the string Month column
				// a label field again.
				chart.DataSourceSettings.Fields.Clear();
				chart.DataSourceSettings.Fields.FillFromSchema();
				Assert.Equal(FieldUsage.Label, chart.DataSourceSettings.Fields[0].Usage);
				// Transposed, the three rows become three series named Jan, Feb and Mar, and the
				// two numeric columns become points labelled Sales and Cost. Data[1,1] is
				// therefore Feb's cost, 8.
				chart.DataSourceSettings.Style |= DataSourceStyles.Transpose;
				chart.DataSourceSettings.ReloadData();
				Assert.Equal(3, chart.Data.Series);
				Assert.Equal(8, chart.Data[1, 1]);
				Assert.Equal("Cost", chart.AxisX.Labels[1]);
				Assert.Equal("Feb", chart.Series[1].Text);
			}
		}

		[Fact]
		public void RandomDataFillsTheChartUntilRealDataArrives()
		{
			using (Chart chart = new Chart())
			{
				chart.UpdateSizeNow();
				Assert.Equal(3, chart.Data.Series);
				Assert.Equal(10, chart.Data.Points);
				// Asking for labels and X values makes the generator add increasing X values and
				// labels counted from 1, so index 0 reads Label 1.
				chart.RandomData.Style = RandomDataStyles.Labels | RandomDataStyles.XValues;
				chart.UpdateSizeNow();
				Assert.True(chart.Data.X.HasData);
				Assert.True(chart.Data.X[0, 0] < chart.Data.X[0, 9]);
				Assert.Equal("Label 1", chart.AxisX.Labels[0]);
				// A value written from code replaces the sample data, and the next size update
				// does not regenerate over it.
				chart.Data[0, 0] = 7;
				chart.UpdateSizeNow();
				Assert.Equal(7, chart.Data[0, 0]);
			}
		}

		[Fact]
		public void GalleryDesignsShapeEverySampleSeries()
		{
			using (Chart chart = new Chart())
			{
				// For the Surface gallery, every sample series must differ between points 1 and 2,
				// so no series is left flat there.
				chart.Gallery = Gallery.Surface;
				chart.UpdateSizeNow();
				for (int s = 0; s < chart.Data.Series; s++)
					Assert.NotEqual(chart.Data[s, 1], chart.Data[s, 2]);
			}
			using (Chart chart = new Chart())
			{
				chart.Gallery = Gallery.Bubble;
				chart.UpdateSizeNow();
				// Four series are two value/size pairs; the second pair's sizes come from the design.
				Assert.Equal(4, chart.Data.Series);
				Assert.True(chart.Data[3, 0] >= 50);
			}
		}

		// A text with no rows, or only the header row, leaves the chart without points.
		[Fact]
		public void EmptyTextOrHeaderOnlyGivesNoPoints()
		{
			foreach (string text in new[] { "", "Month,Sales\n" })
				using (Chart chart = new Chart())
				{
					chart.DataSource = new TextProvider(new StringReader(text));
					Assert.Equal(0, chart.Data.Points);
				}
		}

		// A reload that fails on a bad cell leaves the chart following later changes of the source.
		[Fact]
		public void ChartFollowsChangesAfterAFailedReload()
		{
			DataTable t = new DataTable("T");
			t.Columns.Add("Month", typeof(string));
			// Sales is a string column, so each value comes from converting its cell. The "abc"
			// cell throws FormatException while DataSource is being set.
			t.Columns.Add("Sales", typeof(string));
			t.Rows.Add("Jan", "10");
			t.Rows.Add("Feb", "abc");
			using (Chart chart = new Chart())
			{
				chart.DataSourceSettings.Fields.Add(new FieldMap("Sales", FieldUsage.Value));
				chart.DataSourceSettings.Fields.Add(new FieldMap("Month", FieldUsage.Label));
				Assert.Throws<FormatException>(() => chart.DataSource = t);
				// With the cell fixed, a size update reloads the data: Feb becomes 70 and the Y
				// scale grows to 70.
				t.Rows[1]["Sales"] = "70";
				chart.UpdateSizeNow();
				Assert.Equal(70, chart.Data[0, 1]);
				Assert.Equal(70, chart.AxisY.Max);
			}
		}

		// An empty heading cell leaves the series and point where the row order puts them.
		[Fact]
		public void NullHeadingCellsKeepTheCurrentSlot()
		{
			DataTable t = new DataTable("T");
			t.Columns.Add("Series", typeof(int));
			t.Columns.Add("Point", typeof(int));
			t.Columns.Add("Value", typeof(double));
			// The first row sets series 1 and point 2 explicitly. The second row has null
			// headings, and its 7 lands at series 0, point 3.
			t.Rows.Add(1, 2, 5.0);
			t.Rows.Add(DBNull.Value, DBNull.Value, 7.0);
			using (Chart chart = new Chart())
			{
				chart.DataSourceSettings.Fields.Add(new FieldMap("Series", FieldUsage.ColumnHeading));
				chart.DataSourceSettings.Fields.Add(new FieldMap("Point", FieldUsage.RowHeading));
				chart.DataSourceSettings.Fields.Add(new FieldMap("Value", FieldUsage.Value));
				chart.DataSource = t;
				Assert.Equal(5, chart.Data[1, 2]);
				Assert.Equal(7, chart.Data[0, 3]);
			}
		}

		// Without RewindBeforeReading the chart still reads the list from its first row, wherever
		// the form's currency manager stands.
		[Fact]
		public void BoundTableIsReadFromItsFirstRowWithoutRewind()
		{
			DataTable t = Table();
			using (Form form = new Form())
			{
				Chart chart = new Chart();
				form.Controls.Add(chart);
				// The currency manager is moved to the Mar row and rewinding is switched off, yet
				// point 0 must still be Jan with 10.
				form.BindingContext[t].Position = 2;
				chart.DataSourceSettings.Style = DataSourceStyles.None;
				chart.DataSource = t;
				Assert.Equal("BindingManagerProvider", chart.DataSourceSettings.DataProvider.GetType().Name);
				Assert.Equal(10, chart.Data[0, 0]);
				Assert.Equal("Jan", chart.AxisX.Labels[0]);
				AssertSalesAndCost(chart, 3);
			}
		}
	}
}
