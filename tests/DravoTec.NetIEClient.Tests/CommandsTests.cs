using System.IO;
using System.Linq;
using DravoTec.NetIEClient.Internal;
using Xunit;

namespace DravoTec.NetIEClient.Tests
{
	public class CommandsTests
	{
		// A gallery button is a member of a group under the Gallery selector: pressing it releases
		// the pressed member, moves the selector, and the chart gets the group's head id with the
		// member's offset, which it turns into the gallery.
		[Fact]
		public void PushedGalleryMemberReleasesTheOtherAndSetsTheGallery()
		{
			using (Chart chart = new Chart())
			{
				chart.Data.Series = 2;
				chart.Data.Points = 3;
				Command line = chart.Commands[CommandId.Line], pie = chart.Commands[CommandId.Pie];
				Assert.True(line.Checked);

				((ICommandCollection)chart.Commands).PushCommand(null, ((ICommand)pie).Position, pie, false, null);

				Assert.Equal(Gallery.Pie, chart.Gallery);
				Assert.True(pie.Checked);
				Assert.False(line.Checked);
				SubCommandCollection selector = chart.Commands[CommandId.Gallery].SubCommands;
				Assert.Equal(selector.IndexOf(pie.ID), selector.SelectedIndex);
			}
		}

		// A button taken from one chart's toolbar onto another's keeps its command there.
		[Fact]
		public void ToolBarItemsMovedToAnotherToolBarKeepTheirCommands()
		{
			using (Chart a = new Chart())
			using (Chart b = new Chart())
			{
				ToolBarItem legend = a.ToolBar[a.ToolBar.FindCommand(CommandId.LegendBox)];
				ToolBarItem grid = a.ToolBar[a.ToolBar.FindCommand(CommandId.DataGrid)];
				b.ToolBar.Insert(0, legend);
				b.ToolBar[1] = grid;
				Assert.Equal((int)CommandId.LegendBox, b.ToolBar[0].CommandId);
				Assert.Equal((int)CommandId.DataGrid, b.ToolBar[1].CommandId);
			}
		}

		// A new command may list its sub-commands before it is added to the chart.
		[Fact]
		public void SubCommandsListedBeforeTheCommandIsAddedAreKept()
		{
			using (Chart chart = new Chart())
			{
				Command menu = new Command(100) { Text = "Mine" };
				menu.SubCommands.AddRange(new[] { (int)CommandId.Pie, (int)CommandId.Bar });
				chart.Commands.Add(menu);
				Assert.Equal(new[] { (int)CommandId.Pie, (int)CommandId.Bar }, chart.Commands[100].SubCommands.Cast<int>());
				Command[] all = new Command[chart.Commands.Count];
				chart.Commands.CopyTo(all, 0);
				Assert.DoesNotContain(null, all);
				Assert.Same(menu, all[all.Length - 1]);
			}
		}

		// Only commands changed from their resource definition are saved; they come back with the chart.
		[Theory]
		[InlineData(FileFormat.Binary)]
		[InlineData(FileFormat.Xml)]
		public void ChangedCommandIsSavedWithTheChart(FileFormat format)
		{
			MemoryStream ms = new MemoryStream();
			using (Chart chart = new Chart())
			{
				chart.Commands[CommandId.Pie].Text = "Round";
				chart.Export(format, ms);
			}
			using (Chart chart = new Chart())
			{
				chart.Import(format, new MemoryStream(ms.ToArray()));
				Assert.Equal("Round", chart.Commands[CommandId.Pie].Text);
				Assert.Equal("Bar", chart.Commands[CommandId.Bar].Text);
			}
		}
	}
}
