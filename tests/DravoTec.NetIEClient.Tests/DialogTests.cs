/*
 * Tests the chart's modal dialogs by starting a Windows Forms timer before the call that opens
 * one. The timer ticks inside the dialog's own message loop, finds the OptionsDialog, runs the
 * test's action on it and closes it if the action left it open. A failure inside the action is
 * held and rethrown once the opening call has returned. Find searches the control tree depth
 * first, and Press clicks a button by its text.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Internal.UI;
using Xunit;

namespace DravoTec.NetIEClient.Tests
{
	public class DialogTests
	{
		/// <summary>Runs open, which shows the modal dialog, and drives the dialog from a timer inside its loop.</summary>
		static void WhenShown(Action open, Action<OptionsDialog> act)
		{
			// The action's exception is stored instead of leaving the Tick handler, then rethrown
			// with its original stack trace after open returns.
			ExceptionDispatchInfo error = null;
			// Stays false if open returns without a dialog ever being found, which makes the final
			// assertion fail.
			bool shown = false;
			using (Timer timer = new Timer { Interval = 50 })
			{
				// Ticks that come before the dialog is open find nothing and return, so the
				// handler waits for a later tick.
				timer.Tick += delegate
				{
					OptionsDialog dialog = null;
					foreach (Form f in Application.OpenForms)
						dialog = f as OptionsDialog ?? dialog;
					if (dialog == null)
						return;
					// Stopped before the action, so the action's own message pumping (Press,
					// DoEvents) cannot run this handler a second time.
					timer.Stop();
					shown = true;
					try { act(dialog); }
					catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
					// The dialog is closed only if the action left it open, for example after
					// Apply or a failed assertion, so that open can return.
					if (dialog.Visible)
						dialog.Close();
				};
				timer.Start();
				open();
			}
			if (error != null)
				error.Throw();
			Assert.True(shown);
		}

		/// <summary>
		/// A control of type T that fails match is still searched below, so nested matches are
		/// found; the first match in Controls order wins, and null comes back if there is none.
		/// </summary>
		static T Find<T>(Control root, Func<T, bool> match) where T : Control
		{
			foreach (Control c in root.Controls)
			{
				T found = c as T;
				if (found == null || !match(found))
					found = Find(c, match);
				if (found != null)
					return found;
			}
			return null;
		}

		static void Press(string button, Form dialog)
		{
			Find<Button>(dialog, b => b.Text == button).PerformClick();
		}

		[Fact]
		public void SeriesPropertiesFromContextMenuShowColourAndOkWritesNewOne()
		{
			using (Form form = new Form())
			using (MenuPicker menus = new MenuPicker().Pick(CommandId.Options).Pick(5))
			{
				Chart chart = CommandTests.ShowChart(form);
				// The palette colour must differ from series 1's current colour, or the final
				// check would pass with nothing written.
				Color before = chart.Series[1].Color, pick = ((IAmbient)chart).GetPaletteColor(5);
				Assert.NotEqual(pick.ToArgb(), before.ToArgb());
				// The context menu is opened for series 1, point 0, so the dialog opens on that
				// series' property page.
				IUIObject series = ((IPaintDCHost)chart).BuildUIObject(new SeriesPointIndex(1, 0));
				WhenShown(() => chart.DrawWindow.ShowContextMenuAt(new Point(200, 200), series, false), dialog =>
				{
					TabPage page = Find<TabControl>(dialog, t => true).SelectedTab;
					Assert.IsType<SeriesPropertyPage>(page);
					CommandDropButton fill = Find<CommandDropButton>(Find<GroupBox>(page, g => g.Text == "Fill"), b => true);
					Assert.Equal(before.ToArgb(), fill.ItemKind);
					// The user presses the colour button and picks palette entry 5 from its drop-down.
					typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
						.Invoke(fill, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 2, 2, 0) });
					// Choosing a colour in the dialog leaves the chart alone; only OK writes it.
					Assert.Equal(before, chart.Series[1].Color);
					Press("OK", dialog);
				});
				Assert.Equal(0, menus.Left);
				Assert.Equal(pick.ToArgb(), chart.Series[1].Color.ToArgb());
			}
		}

		[Fact]
		public void ToolbarOptionsShowViewSettingsApplyWritesAndCancelKeeps()
		{
			using (Form form = new Form())
			{
				Chart chart = CommandTests.ShowChart(form);
				WhenShown(() => CommandTests.ClickBar(chart.ToolBar, CommandId.Options), dialog =>
				{
					CheckBox view3D = Find<CheckBox>(dialog, c => c.Text == "3D");
					Assert.False(view3D.Checked);
					Assert.Equal(chart.Antialiasing, Find<CheckBox>(dialog, c => c.Text == "Smooth edges").Checked);
					view3D.Checked = true;
					// Apply writes the checked 3D setting at once, so the later Cancel must not
					// undo it.
					Press("Apply", dialog);
					Assert.True(chart.View3D.Enabled);
					view3D.Checked = false;
					Press("Cancel", dialog);
				});
				Assert.True(chart.View3D.Enabled);
			}
		}

		[Fact]
		public void PropertiesDialogReturnsTrueOnOkAndFalseOnCancel()
		{
			using (Form form = new Form())
			{
				Chart chart = CommandTests.ShowChart(form);
				foreach (string button in new[] { "OK", "Cancel" })
				{
					bool result = false;
					// Each button gets its own dialog run, and result is reset before each run.
					WhenShown(() => result = chart.ShowPropertiesDialog(null, 0), dialog => Press(button, dialog));
					Assert.Equal(button == "OK", result);
				}
			}
		}

		// Built on a shown dialog, a page's lists repaint while it fills them (Mono paints on Enabled).
		[Fact]
		public void EachTabOfToolbarOptionsOpensWithoutError()
		{
			using (Form form = new Form())
			{
				Chart chart = CommandTests.ShowChart(form);
				Exception error = null;
				// Exceptions raised while a page paints reach Application.ThreadException rather
				// than the test, so they are recorded here.
				System.Threading.ThreadExceptionEventHandler record = (s, e) => error = e.Exception;
				Application.ThreadException += record;
				try
				{
					WhenShown(() => CommandTests.ClickBar(chart.ToolBar, CommandId.Options), dialog =>
					{
						TabControl tabs = Find<TabControl>(dialog, t => true);
						// Starts at 1 because the first tab is already shown; DoEvents lets each
						// page build and paint before the next one is selected.
						for (int i = 1; i < tabs.TabCount; i++)
						{
							tabs.SelectedIndex = i;
							Application.DoEvents();
						}
					});
				}
				finally
				{
					// Removed in finally so the handler never stays attached to the application
					// after the test.
					Application.ThreadException -= record;
				}
				Assert.Null(error);
			}
		}

		[Fact]
		public void AxesDialogFromToolbarWritesScaleAndOkClosesUnlessApplyIsHandled()
		{
			using (Form form = new Form())
			using (MenuPicker menus = new MenuPicker().Pick(CommandId.AxesOptionsDialog))
			{
				Chart chart = CommandTests.ShowChart(form);
				// While this handler marks Apply as handled, OK leaves the dialog open and writes
				// nothing; once it is removed, OK writes the scale and closes.
				CommandUIEventHandler handle = (s, e) => e.Handled = e.CommandId == (int)CommandId.Apply;
				chart.InternalCommand += handle;
				int changes = 0;
				chart.ChangedByUser += (s, e) => changes++;
				WhenShown(() => CommandTests.ClickBar(chart.ToolBar, CommandId.AxesSettings), dialog =>
				{
					TabPage page = Find<TabControl>(dialog, t => true).SelectedTab;
					Assert.IsType<AxisPropertiesPanel>(page);
					Label min = Find<Label>(page, l => l.Text == "Minimum:");
					// The Minimum box is the text box in the label's parent whose top lies within
					// 5 pixels of the label's top.
					Find<TextBox>(page, t => t.Parent == min.Parent && Math.Abs(t.Top - min.Top) < 5).Text = "10";
					Press("OK", dialog);
					Assert.True(dialog.Visible);
					Assert.Equal(0, changes);
					chart.InternalCommand -= handle;
					Press("OK", dialog);
					Assert.False(dialog.Visible);
				});
				Assert.Equal(10, chart.AxisY.Min);
				Assert.NotEqual(0, changes);
			}
		}
	}
}
