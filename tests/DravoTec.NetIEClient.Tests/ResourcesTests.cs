using System.Collections.Generic;
using System.Drawing;
using DravoTec.NetIEClient.Internal;
using Xunit;

namespace DravoTec.NetIEClient.Tests
{
	public class ResourcesTests
	{
		// The toolbar is built from the command table (Tools.Commands): every button and every
		// sub-command of a selector must be a command of the table, with its text.
		[Fact]
		public void ToolbarCommandsComeFromTheCommandTable()
		{
			using (Chart chart = new Chart())
			{
				ToolBar bar = chart.ToolBar;
				CommandCollection commands = chart.Commands;
				Assert.True(bar.Length > 10);
				Assert.NotNull(commands.Image);
				for (int i = 0; i < bar.Length; i++)
				{
					if (bar[i].CommandId == -1)
						continue; // separator
					Command command = commands[bar[i].CommandId];
					Assert.False(string.IsNullOrEmpty(command.Text));
					if ((command.Style & CommandStyles.VirtualList) == 0)
						foreach (int id in command.SubCommands)
							Assert.True(id == -1 || commands[id] != null, command.Text + " lacks " + id);
				}
				Assert.Equal("Gallery", commands[CommandId.Gallery].Text);
				Assert.True(bar.FindCommand(CommandId.Gallery) >= 0);
			}
		}

		// Each palette the chart offers loads under its own name (a missing one falls back to
		// Default) with colours of its own.
		[Fact]
		public void EveryNamedPaletteCanBeChosen()
		{
			using (Chart chart = new Chart())
			{
				string[] names = ((IContainerX)chart).PaletteNames;
				HashSet<string> colours = new HashSet<string>();
				foreach (string name in names)
				{
					chart.Palette = name;
					Assert.Equal(name, chart.Palette);
					string set = "";
					for (int s = 0; s < 16; s++)
						set += ((IAmbient)chart).GetDefaultSeriesColor(s).ToArgb() + " ";
					colours.Add(set);
				}
				Assert.True(names.Length > 1);
				Assert.Equal(names.Length, colours.Count);
			}
		}

		[Fact]
		public void UnknownPaletteFallsBackToDefault()
		{
			using (Chart chart = new Chart())
			{
				Color first = chart.Series[0].Color;
				chart.Palette = "Schemes.Earth";
				chart.Palette = "NoSuchPalette";
				Assert.Equal("Default", chart.Palette);
				Assert.Equal(first.ToArgb(), chart.Series[0].Color.ToArgb());
			}
		}
	}
}
