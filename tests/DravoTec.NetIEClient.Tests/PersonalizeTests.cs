using System;
using System.IO;
using System.Windows.Forms;
using DravoTec.NetIEClient.Internal;
using Xunit;

namespace DravoTec.NetIEClient.Tests
{
	// Personalized settings go to the user's isolated storage, in a file named after Personalize.Name.
	// Under Mono the store lies under XDG_CONFIG_HOME, pointed here at a temporary folder.
	public class PersonalizeTests
	{
		static readonly string Store = Path.Combine(Path.GetTempPath(), "chart-personalize-tests");

		static string NewName()
		{
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Store);
			return "test" + Guid.NewGuid().ToString("N");
		}

		static void Delete(string name)
		{
			if (Directory.Exists(Store))
				foreach (string file in Directory.GetFiles(Store, name + ".chf", SearchOption.AllDirectories))
					File.Delete(file);
		}

		[Fact]
		public void SaveLoadSetAsDefaultAndRestoreDefaultRoundTrip()
		{
			string name = NewName();
			try
			{
				using (Chart chart = new Chart())
				{
					chart.Personalize.Name = name;
					Assert.False(chart.Personalize.Load());
					// A chart with its commands set up, as the toolbar and menus have it.
					Assert.NotNull(chart.Commands);
					chart.Gallery = Gallery.Lines;
					Assert.True(chart.Personalize.Save());
					chart.Gallery = Gallery.Bar;
					Assert.True(chart.Personalize.Load());
					Assert.Equal(Gallery.Lines, chart.Gallery);

					chart.Personalize.SetAsDefault();
					chart.Gallery = Gallery.Area;
					chart.AxisY.Title.Text = "changed";
					Assert.True(chart.Personalize.CanRestore);
					chart.Personalize.RestoreDefault();
					Assert.Equal(Gallery.Lines, chart.Gallery);
					Assert.NotEqual("changed", chart.AxisY.Title.Text);
					Assert.False(chart.Personalize.CanRestore);
				}
			}
			finally
			{
				Delete(name);
			}
		}

		[Fact]
		public void UserChangeIsAutoSavedWhenHiddenAndAutoLoadedByTheNextChart()
		{
			string name = NewName();
			try
			{
				using (Form form = new Form())
				{
					Chart chart = new Chart { Dock = DockStyle.Fill };
					form.Controls.Add(chart);
					form.Show();
					chart.Personalize.Name = name;
					chart.Personalize.AutoSave = true;
					int changes = 0;
					chart.ChangedByUser += (s, e) => changes++;
					// The user turns the legend on from a menu.
					chart.Commands.RaiseCommandEvent(new CommandsEventArgs((int)CommandId.LegendBox, 0));
					Assert.True(chart.LegendBox.Visible);
					Assert.Equal(1, changes);
					chart.Visible = false;
				}
				using (Chart next = new Chart())
				{
					next.Personalize.Name = name;
					next.Personalize.AutoLoad = true;
					Assert.False(next.LegendBox.Visible);
					next.UpdateSizeNow();
					Assert.True(next.LegendBox.Visible);
					// The load reads into the settings object: the saved file had AutoLoad off, and
					// the snapshot taken before the load remains.
					Assert.True(next.Personalize.AutoLoad);
					Assert.True(next.Personalize.CanRestore);
					next.Personalize.RestoreDefault();
					Assert.False(next.LegendBox.Visible);
				}
			}
			finally
			{
				Delete(name);
			}
		}
	}
}
