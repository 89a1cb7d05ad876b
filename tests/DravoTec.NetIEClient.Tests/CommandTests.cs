/*
 * Drives the chart's commands as a user would, but without a real popup. MenuPicker replaces the
 * shared command UI: for each popup request it builds the chart's own menu and clicks the queued
 * pick. ClickBar feeds a synthetic move, press and release to a bar button. Each test shows a
 * chart, queues the picks it expects, triggers a toolbar button, menu bar entry or context menu,
 * then checks the gallery, bar visibility, legend, raised events or series order. A MenuPicker
 * must be disposed so the previous command UI is put back for later tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.NetIEClient.Internal;
using Xunit;

namespace DravoTec.NetIEClient.Tests
{
	/// <summary>
	/// Stands in for the popup only (Mono's menu loop waits for a real pointer): builds the chart's
	/// own menu items and clicks one. Each pick is a path of command ids; under a virtual list the
	/// last step is the item's index.
	/// </summary>
	internal sealed class MenuPicker : ICommandUI, IDisposable
	{
		/// <summary>
		/// The command UI installed before this picker; Dispose puts it back.
		/// </summary>
		readonly ICommandUI saved;
		/// <summary>
		/// ShowMenu dequeues one path per popup, so Left counts picks whose popup never opened, and
		/// a popup with an empty queue makes Dequeue throw.
		/// </summary>
		readonly Queue<int[]> picks = new Queue<int[]>();

		public MenuPicker()
		{
			GalleryCommandHelper.EnsureCommandUI();
			saved = CommandCollection.CmdUI;
			// CmdUI is a static slot on CommandCollection, so from here until Dispose every menu
			// the chart's commands show comes to ShowMenu below.
			CommandCollection.CmdUI = this;
		}

		public void Dispose() { CommandCollection.CmdUI = saved; }
		/// <summary>
		/// Steps are taken as objects so CommandId values and plain ints can be mixed;
		/// Convert.ToInt32 turns each into its numeric id. Returning this lets a picker be built
		/// and loaded in one expression.
		/// </summary>
		public MenuPicker Pick(params object[] path) { picks.Enqueue(Array.ConvertAll(path, Convert.ToInt32)); return this; }
		public int Left { get { return picks.Count; } }

		void ICommandUI.ShowMenu(object source, Point pt, ICommandCollection commands, ICommand command, CommandEventHandler handler, CommandMenuFlags flags, CommandEventHandler setup, IUIObject ui)
		{
			Menu menu = new ContextMenu();
			CommandMenuItem2.BuildMenu(commands, command, menu, handler, (flags & CommandMenuFlags.ExternalHandler) != 0, setup, ui);
			// Each step descends one menu level. Under a virtual list the step is already the item
			// index; otherwise the step is an id, located by its position in the current command's
			// sub-command list. Pick(ContextMenuBar, LegendBox), for example, first finds
			// ContextMenuBar among the root's sub-commands, then LegendBox inside that submenu.
			foreach (int step in picks.Dequeue())
			{
				int i = (command.Style & CommandStyles.VirtualList) != 0 ? step : command.SubCommands.IndexOf(step);
				menu = menu.MenuItems[i];
				// When the step was looked up as an id, its index differs from it, and command
				// moves down to that sub-command so the next step searches its list.
				if (i != step)
					command = commands.GetCommandFromIndex(commands.GetCommandIndexFromID(step));
			}
			((MenuItem)menu).PerformClick();
		}

		/// <summary>
		/// Item sizes are measured with the system menu font and check size, as a real Windows
		/// Forms menu would be.
		/// </summary>
		Font ICommandUI.MenuFont { get { return SystemInformation.MenuFont; } }
		Size ICommandUI.MenuCheckSize { get { return SystemInformation.MenuCheckSize; } }
		bool ICommandUI.IsClient { get { return true; } }
	}

	public class CommandTests
	{
		/// <summary>
		/// Pumps messages once so the chart, toolbar and legend exist and are laid out before a
		/// test clicks them. The form owns the chart and disposes it with itself.
		/// </summary>
		internal static Chart ShowChart(Form form)
		{
			Chart chart = new Chart { Dock = DockStyle.Fill };
			chart.ToolBar.Visible = true;
			chart.LegendBox.Visible = true;
			form.ClientSize = new Size(800, 500);
			form.Controls.Add(chart);
			form.Show();
			Application.DoEvents();
			return chart;
		}

		/// <summary>Clicks a toolbar or menu bar button as the mouse does.</summary>
		internal static void ClickBar(ToolBar bar, CommandId id)
		{
			// Items are scanned from index 0 with no bound check, so the id must be on the bar.
			int i = 0;
			while (bar[i].CommandId != (int)id)
				i++;
			Rectangle r = bar[i].bounds;
			// The press lands 4 pixels inside the item's top-left corner. The move comes before
			// down and up, as a real pointer reaches the button before pressing it.
			MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, r.X + 4, r.Y + 4, 0);
			IDockableBarMouse mouse = bar;
			mouse.OnMouseMove(e);
			mouse.OnMouseDown(e);
			mouse.OnMouseUp(e);
		}

		[Fact]
		public void ToolbarGalleryDropDownSwitchesBarToLines()
		{
			using (Form form = new Form())
			using (MenuPicker menus = new MenuPicker().Pick(CommandId.Line))
			{
				Chart chart = ShowChart(form);
				// Starting from Bar, the single Line pick must both change the gallery and raise
				// exactly one InternalCommand carrying the Line id.
				chart.Gallery = Gallery.Bar;
				List<int> seen = new List<int>();
				chart.InternalCommand += (s, e) => seen.Add(e.CommandId);
				ClickBar(chart.ToolBar, CommandId.Gallery);
				Assert.Equal(Gallery.Lines, chart.Gallery);
				Assert.Equal(new[] { (int)CommandId.Line }, seen);
			}
		}

		[Fact]
		public void MenuBarViewMenuTogglesTheDataGrid()
		{
			using (Form form = new Form())
			using (MenuPicker menus = new MenuPicker().Pick(CommandId.DataGrid))
			{
				Chart chart = ShowChart(form);
				chart.MenuBar.Visible = true;
				Application.DoEvents();
				Assert.False(chart.DataGrid.Visible);
				// Clicking View opens its drop-down through the picker, which then clicks DataGrid
				// inside it.
				ClickBar(chart.MenuBar, CommandId.View);
				Assert.True(chart.DataGrid.Visible);
			}
		}

		[Fact]
		public void BackgroundContextMenuHidesTheLegendUnlessHandledOrTurnedOff()
		{
			using (Form form = new Form())
			using (MenuPicker menus = new MenuPicker())
			{
				Chart chart = ShowChart(form);
				CommandUIEventHandler handle = (s, e) => e.Handled = true;
				chart.InternalCommand += handle;
				// This first pick is marked handled by the InternalCommand handler, so the legend
				// stays visible; once the handler is removed, the same path hides it.
				menus.Pick(CommandId.ContextMenuBar, CommandId.LegendBox);
				chart.DrawWindow.ShowContextMenuAt(new Point(200, 200), null, false);
				Assert.True(chart.LegendBox.Visible);

				chart.InternalCommand -= handle;
				menus.Pick(CommandId.ContextMenuBar, CommandId.LegendBox);
				chart.DrawWindow.ShowContextMenuAt(new Point(200, 200), null, false);
				Assert.False(chart.LegendBox.Visible);

				// With context menus turned off the picker is never asked, so this third pick
				// stays queued and Left reads 1.
				chart.ContextMenus = false;
				menus.Pick(CommandId.ContextMenuBar, CommandId.LegendBox);
				chart.DrawWindow.ShowContextMenuAt(new Point(200, 200), null, false);
				Assert.Equal(1, menus.Left);
				Assert.False(chart.LegendBox.Visible);
			}
		}

		// The toggle's check follows the legend hidden in code and shown by the button.
		[Fact]
		public void LegendButtonCheckFollowsTheLegend()
		{
			using (Form form = new Form())
			{
				Chart chart = ShowChart(form);
				chart.LegendBox.Visible = false;
				Assert.False(chart.Commands[CommandId.LegendBox].Checked);
				ClickBar(chart.ToolBar, CommandId.LegendBox);
				Assert.True(chart.LegendBox.Visible);
				Assert.True(chart.Commands[CommandId.LegendBox].Checked);
			}
		}

		// A bar's docking menu checks the side the bar sits on.
		[Fact]
		public void BarDockingMenuChecksTheBarsSide()
		{
			using (Chart chart = new Chart())
				foreach (IUIObject bar in new IUIObject[] { chart.LegendBox, chart.DataGrid })
				{
					((DockableBar)bar).Dock = DockArea.Left;
					// Each Dock change is followed by building the bar's command menu again, and
					// the check is read only afterwards.
					bar.GetCommandMenu();
					Assert.True(chart.Commands[CommandId.ToolLeft].Checked);
					((DockableBar)bar).Dock = DockArea.Bottom;
					bar.GetCommandMenu();
					Assert.True(chart.Commands[CommandId.ToolBottom].Checked);
				}
		}

		// A palette drop-down item is the chart's 90x20 swatch strip of that palette's own series
		// colours (Mono adds no check mark width), with no command text.
		[Fact]
		public void PaletteDropDownItemIsAStripOfThePalettesColours()
		{
			using (Chart chart = new Chart())
			using (Bitmap bmp = new Bitmap(100, 30))
			using (Graphics g = Graphics.FromImage(bmp))
			{
				GalleryCommandHelper.EnsureCommandUI();
				ICommandCollection commands = chart.Commands;
				Command palette = chart.Commands[CommandId.PaletteSelector];
				CommandMenuItem list = new CommandMenuItem(commands, palette, null, false, null, null);
				CommandMenuItem2.SyncSystemPainter(commands, list.Style);
				MeasureItemCmdEventArgs m = new MeasureItemCmdEventArgs(g, null, palette.ID, 0);
				commands.Painter.OnMeasureItem(commands, m, list.PaintFlags, palette, palette.ID);
				Assert.Equal(new Size(ScaleInfoBase.LogicalToScreen(90) - 4, ScaleInfoBase.LogicalToScreen(20)), new Size(m.ItemWidth, m.ItemHeight));

				// The item for index 1 is drawn, and the strip's middle row must contain all eight
				// series colours of the chart's second palette name.
				commands.Painter.OnDrawItem(commands, new DrawItemCmdEventArgs(g, null, new Rectangle(0, 0, m.ItemWidth, m.ItemHeight), 1, DrawItemCmdState.None, 1, 0), list.PaintFlags, palette, 1);
				HashSet<int> row = new HashSet<int>();
				for (int x = 0; x < m.ItemWidth; x++)
					row.Add(bmp.GetPixel(x, m.ItemHeight / 2).ToArgb());
				Palette colours = new Palette(((IContainerX)chart).PaletteNames[1]);
				for (int i = 0; i < 8; i++)
					Assert.Contains(colours.GetSeriesColor(i).ToArgb(), row);
			}
		}

		[Fact]
		public void CustomCommandRaisesUserCommandOnly()
		{
			using (Form form = new Form())
			using (MenuPicker menus = new MenuPicker().Pick(100))
			{
				Chart chart = ShowChart(form);
				// Command 100 is added to the chart and listed under the background context menu,
				// so picking 100 there must reach UserCommand and never InternalCommand.
				chart.Commands.Add(new Command(100) { Text = "Mine" });
				chart.Commands[CommandId.ContextMenuBack].SubCommands.Add(100);
				int user = 0, internalCount = 0;
				chart.UserCommand += (s, e) => user = e.CommandId;
				chart.InternalCommand += (s, e) => internalCount++;
				chart.DrawWindow.ShowContextMenuAt(new Point(200, 200), null, false);
				Assert.Equal(100, user);
				Assert.Equal(0, internalCount);
			}
		}

		[Fact]
		public void SeriesCommandActsOnTheClickedSeriesAndDoesNothingWithoutOne()
		{
			using (Form form = new Form())
			using (MenuPicker menus = new MenuPicker())
			{
				Chart chart = ShowChart(form);
				ICommandCollection commands = chart.Commands;
				Command toBack = chart.Commands[CommandId.SendSeriesToBack];
				SeriesAttributes second = chart.Series[1];
				int last = chart.Series.Count - 1;

				// With no series under the pointer the command has no target.
				commands.PushCommand(null, commands.GetCommandIndexFromID(toBack.ID), toBack, true, null);
				Assert.Same(second, chart.Series[1]);

				// The UI object for series 1, point 0 stands as the clicked series; sending it to
				// the back moves it to the last index.
				IUIObject series = ((IPaintDCHost)chart).BuildUIObject(new SeriesPointIndex(1, 0));
				menus.Pick(CommandId.SendSeriesToBack);
				chart.DrawWindow.ShowContextMenuAt(new Point(200, 200), series, false);
				Assert.Same(second, chart.Series[last]);
			}
		}
	}
}
