// The example host: a Form with a Chart docked in it, filled from the command line.
//   ChartHost.exe                 the chart's own sample data (RandomData)
//   ChartHost.exe data.csv|.txt   a text data file, read by DataProviders.TextProvider
//   ChartHost.exe chart.xml|.bin  a saved chart, through Chart.Import
//   ChartHost.exe http://...      data downloaded by the chart itself, through Chart.DataPath
using System;
using System.IO;
using System.Windows.Forms;
using DravoTec.NetIEClient;
using DravoTec.NetIEClient.DataProviders;

static class ChartHost
{
	[STAThread]
	static void Main(string[] args)
	{
		Application.EnableVisualStyles();
		Form form = new Form { Text = "ChartHost", Width = 800, Height = 600, StartPosition = FormStartPosition.Manual };
		Chart chart = new Chart { Dock = DockStyle.Fill };
		form.Controls.Add(chart);
		if (args.Length > 0)
		{
			string source = args[0];
			try
			{
				string ext = Path.GetExtension(source).ToLowerInvariant();
				if (source.Contains("://"))
					chart.DataPath = source;
				else if (ext == ".xml")
					chart.Import(FileFormat.Xml, source);
				else if (ext == ".bin")
					chart.Import(FileFormat.Binary, source);
				else
					chart.DataSource = new TextProvider(source);
			}
			catch (Exception e)
			{
				// Reported as the chart's own Open command reports a file it cannot read.
				string text = ((DravoTec.NetIEClient.Internal.IAmbient)chart).GetStringFromTable("ErrRead");
				Console.Error.WriteLine(text + " " + e.Message);
				MessageBox.Show(text + Environment.NewLine + e.Message, form.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}
		// After loading, since a saved chart brings its own bar layout.
		chart.ToolBar.Visible = true;
		chart.LegendBox.Visible = true;
		chart.DataGrid.Visible = true;
		chart.DataGrid.ReadOnly = false; // so that a cell can be edited (DataChangedByUser)
		Application.Run(form);
	}
}
