using System.IO;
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
