/*
 * Drives chart interaction through the entry points the control itself uses: key and wheel
 * handlers, the draw window's mouse-track interface, hit tests, and the docked legend and
 * data-grid bars. Sample builds a ten-point, two-series chart. Host docks it in a shown form so it
 * has a handle and a real size. View lays out and paints the axes before it reads the X axis's
 * scroll view. FindInBar scans a docked bar for a pixel that HitTest maps to a given item, and the
 * hover, click and edit tests feed that point to the bar's mouse interface. Highlight results are
 * read back through IHighlightManager.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Internal.Highlight;
using Xunit;

namespace DravoTec.NetIEClient.Tests
{
	// Series and axes in the plot are painted and hit-tested only behind the licence check: these
	// tests run the guarded steps through PlotPainter (PaintFrame's axis pass, HitTest's body).
	public class InteractionTests
	{
		/// <summary>
		/// Exposes the protected OnKeyDown and OnMouseWheel so tests can send keys and wheel
		/// notches directly.
		/// </summary>
		class KeyChart : Chart
		{
			public void Key(Keys key) { OnKeyDown(new KeyEventArgs(key)); }
			public void Wheel(int delta) { OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 0, 0, delta)); }
		}

		/// <summary>
		/// Series 0 rises from 20 to 65 and series 1 falls from 70 to 43; their solid red and blue
		/// let pixel counts tell the two series apart in a painted bitmap.
		/// </summary>
		static T Sample<T>() where T : Chart, new()
		{
			T chart = new T();
			chart.Size = new Size(400, 300);
			chart.Data.Series = 2;
			chart.Data.Points = 10;
			for (int p = 0; p < 10; p++)
			{
				chart.Data[0, p] = 20 + p * 5;
				chart.Data[1, p] = 70 - p * 3;
			}
			chart.Series[0].Color = Color.Red;
			chart.Series[1].Color = Color.Blue;
			return chart;
		}

		// The axis view after a paint: layout, then the axes.
		static string View(Chart chart, Axis axis)
		{
			chart.UpdateSizeNow();
			PlotPainter.PaintAxes(chart, chart.Width, chart.Height).Dispose();
			double min, max;
			axis.GetScrollView(out min, out max);
			// Gives, for example, "3..8" for a view from 3 to 8, so asserts compare both ends in
			// one string.
			return min + ".." + max;
		}

		static Form Host(Chart chart)
		{
			Form form = new Form { Width = 600, Height = 400 };
			chart.Dock = DockStyle.Fill;
			form.Controls.Add(chart);
			form.Show();
			// Lets the form handle its pending show and layout messages, so the docked chart has
			// its handle and final size before the test starts.
			Application.DoEvents();
			return form;
		}

		// Absolute point over a docked bar where the chart's HitTest finds the given series.
		static Point FindInBar(Chart chart, Control bar, HitType type, int series, int point)
		{
			// The bar's bounds are scanned in steps of 3 pixels across and 2 down; the returned
			// point is in chart coordinates, which callers convert before passing it to the bar.
			for (int y = bar.Top; y < bar.Bottom; y += 2)
				for (int x = bar.Left; x < bar.Right; x += 3)
				{
					HitTestEventArgs h = chart.HitTest(x, y, true);
					if (h.HitType == type && h.Series == series && h.Point == point)
						return new Point(x, y);
				}
			throw new InvalidOperationException("not found");
		}

		// Puts the mouse over the given series in a docked bar and hovers there for as long as
		// the highlight takes to come on.
		static void HoverUntilHighlighted(Chart chart, IDockableBarMouse bar, Control control, HitType type, int series, int point)
		{
			// OnMouseHover takes no coordinates, so the real cursor is moved onto the found point
			// first.
			Cursor.Position = chart.PointToScreen(FindInBar(chart, control, type, series, point));
			for (int i = 0; i < (int)chart.Highlight.Speed; i++)
				bar.OnMouseHover();
		}

		[Fact]
		public void ZoomTo200PercentThenKeysScrollTheViewAndZoomOffRestoresIt()
		{
			KeyChart chart = Sample<KeyChart>();
			using (Host(chart))
			{
				List<Axis> scrolled = new List<Axis>();
				chart.UserScroll += (s, e) => scrolled.Add(e.Axis);
				// At 200% the ten points, shown as 1..10, narrow to the view 3..8.
				chart.ZoomToPercentage(200);
				Assert.Equal("3..8", View(chart, chart.AxisX));
				// Each Right press moves the view one unit, Keys.Next ends at 5..10, and one wheel
				// notch of 120 moves it back one unit; each of these three scrolls raises
				// UserScroll for AxisX.
				chart.Key(Keys.Right);
				Assert.Equal("4..9", View(chart, chart.AxisX));
				chart.Key(Keys.Next);
				Assert.Equal("5..10", View(chart, chart.AxisX));
				chart.Wheel(120);
				Assert.Equal("4..9", View(chart, chart.AxisX));
				Assert.Equal(new[] { chart.AxisX, chart.AxisX, chart.AxisX }, scrolled);
				chart.Zoom = false;
				Assert.Equal("1..10", View(chart, chart.AxisX));
			}
		}

		[Fact]
		public void ChartTakesTheArrowKeysAsInput()
		{
			Chart chart = Sample<Chart>();
			using (Host(chart))
			{
				// 0x100 is the Win32 WM_KEYDOWN message; MessageNeeded means the chart keeps the
				// arrow key instead of letting the form use it for focus navigation.
				Message m = Message.Create(chart.Handle, 0x100, (IntPtr)Keys.Right, IntPtr.Zero);
				Assert.Equal(PreProcessControlState.MessageNeeded, chart.PreProcessControlMessage(ref m));
			}
		}

		[Fact]
		public void DraggedZoomRectangleZoomsUnlessUserZoomingCancelsIt()
		{
			Chart chart = Sample<Chart>();
			using (Host(chart))
			{
				int zooms = 0;
				// The first drag runs with cancel true, so UserZooming marks it handled; the loop
				// then clears cancel and repeats the same drag.
				bool cancel = true;
				chart.UserZoom += (s, e) => zooms++;
				chart.UserZooming += (s, e) => e.Handled = cancel;
				chart.Zoom = true;
				View(chart, chart.AxisX);
				Rectangle r = ((IAmbient)chart).ScaleInfo.m_rcChart;
				IUIObjectTrack surface = chart.DrawWindow;
				// The drag runs from the centre of the plot rectangle to a point a quarter of its
				// width and height further right and down.
				Point c = new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
				for (int i = 0; i < 2; i++)
				{
					// MouseTrack must accept the start point; Begin, Tracking and End then replay
					// a drag as the UI runs it.
					Assert.True(((IUIObject)surface).MouseTrack(c.X, c.Y));
					surface.BeginMouseTrack(c.X, c.Y);
					surface.MouseTracking(c.X + r.Width / 4, c.Y + r.Height / 4);
					surface.EndMouseTrack(c.X + r.Width / 4, c.Y + r.Height / 4);
					// A cancelled drag leaves the full 1..10 view and raises no UserZoom; the
					// uncancelled one gives 3..8 and one UserZoom.
					Assert.Equal(cancel ? "1..10" : "3..8", View(chart, chart.AxisX));
					Assert.Equal(cancel ? 0 : 1, zooms);
					cancel = false;
				}
			}
		}

		[Fact]
		public void DraggingTheEmbeddedScrollBarScrollsTheAxis()
		{
			Chart chart = Sample<Chart>();
			using (Host(chart))
			{
				Axis scrolled = null;
				chart.UserScroll += (s, e) => scrolled = e.Axis;
				chart.ZoomToPercentage(200);
				View(chart, chart.AxisX);
				Rectangle r = ((IAmbient)chart).ScaleInfo.m_rcChart;
				// The search starts at the middle of the plot's bottom edge and walks down one
				// pixel at a time, failing beyond 20 pixels.
				int x = r.X + r.Width / 2, y = r.Bottom;
				// The axis area around the bar hits the axis too; the bar reports its own hit type.
				while (!(PlotPainter.HitPlot(chart, x, y) is IHitTestElement hit && hit.HitType == HitType.IsAxisScrollBar))
					Assert.True(++y < r.Bottom + 20);
				IUIObjectTrack bar = (IUIObjectTrack)PlotPainter.HitPlot(chart, x, y);
				Assert.True(bar.MouseTrack(x, y));
				Assert.Equal(UITrackDirection.Horizontal, bar.BeginMouseTrack(x, y));
				// Dragging the thumb half the plot width moves the zoomed view from 3..8 to 5..10.
				bar.MouseTracking(x + r.Width / 2, y);
				bar.EndMouseTrack(x + r.Width / 2, y);
				Assert.Same(chart.AxisX, scrolled);
				Assert.Equal("5..10", View(chart, chart.AxisX));
			}
		}

		[Fact]
		public void HighlightItemDimsTheOtherSeriesUntilCleared()
		{
			using (Chart chart = Sample<Chart>())
			{
				chart.Gallery = Gallery.Bar;
				// This first paint lays the chart out before any highlight is set.
				PlotPainter.Paint(chart).Dispose();
				List<object> raised = new List<object>();
				chart.Highlighting += (s, e) => raised.Add(e.Object);
				// Highlighting series 1 dims series 0, so no pure red pixel is left while the blue
				// bars still paint.
				chart.Highlight.HighlightItem(chart.Series[1]);
				using (Bitmap b = PlotPainter.Paint(chart))
				{
					Assert.Equal(0, PlotPainter.Count(b, Color.Red));
					Assert.True(PlotPainter.Count(b, Color.Blue) > 100);
				}
				chart.Highlight.ClearHighlight(null);
				using (Bitmap b = PlotPainter.Paint(chart))
					Assert.True(PlotPainter.Count(b, Color.Red) > 100);
				CustomGridLine line = new CustomGridLine(50, "limit");
				chart.AxisY.CustomGridLines.Add(line);
				chart.Highlight.HighlightItem(line);
				Assert.Equal(HighlightState.Highlighted, ((IHighlightManager)chart.Highlight).GetState(HighlightType.CustomGridLine, line));
				// Three Highlighting events in order: the series highlight, which arrives as a
				// PointInteraction; the clear, with a null object; and the grid line itself.
				Assert.Equal(new object[] { raised[0], null, line }, raised);
				Assert.IsType<PointInteraction>(raised[0]);
				// With one series the highlight goes by point.
				chart.Data.Series = 1;
				// Repainting lays the chart out again for the single series before it is
				// highlighted.
				PlotPainter.Paint(chart).Dispose();
				chart.Highlight.HighlightItem(chart.Series[0]);
				Assert.IsType<PointInteraction>(raised[raised.Count - 1]);
			}
		}

		// A Binary load makes a new HighlightAttributes, which needs the chart handed to it again.
		[Fact]
		public void HighlightWorksAfterABinaryImport()
		{
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			using (Chart chart = Sample<Chart>())
				chart.Export(FileFormat.Binary, stream);
			// The stream is rewound after writing so the import reads from the start.
			stream.Position = 0;
			using (Chart chart = new Chart())
			{
				chart.Import(FileFormat.Binary, stream);
				chart.Highlight.HighlightItem(chart.Series[1]);
				// Point -1 asks for the state of the whole series; series 0 dimmed shows the
				// loaded chart's highlight acts on its own series.
				Assert.Equal(HighlightState.Dimmed, ((IHighlightManager)chart.Highlight).GetState(HighlightType.Series, new SeriesPointInfo { Series = 0, Point = -1 }));
			}
		}

		[Fact]
		public void HoveringALegendEntryHighlightsItsSeries()
		{
			Chart chart = Sample<Chart>();
			chart.LegendBox.Visible = true;
			using (Host(chart))
			{
				IDockableBarMouse legend = chart.LegendBox;
				// A legend entry's hit reports point 0, so the search is for series 1, point 0.
				HoverUntilHighlighted(chart, legend, chart.LegendBox.Control, HitType.LegendBox, 1, 0);
				IHighlightManager manager = chart.Highlight;
				Assert.Equal(HighlightState.Highlighted, manager.GetState(HighlightType.Series, new SeriesPointInfo { Series = 1, Point = -1 }));
				Assert.Equal(HighlightState.Dimmed, manager.GetState(HighlightType.Series, new SeriesPointInfo { Series = 0, Point = -1 }));
				legend.OnMouseLeave();
				// After the pointer leaves, the manager holds no Resolver, the same state a code
				// clear leaves.
				Assert.Null(manager.Resolver);
			}
		}

		[Fact]
		public void ClickingALegendEntryWithALinkRaisesProcessUrl()
		{
			Chart chart = Sample<Chart>();
			chart.LegendBox.Visible = true;
			// Only series 1 has a link: moving over its entry sets the hand cursor, and releasing
			// the left button raises ProcessUrl with that Url.
			chart.Series[1].Link.Url = "s.htm";
			string url = null;
			chart.ProcessUrl += (s, e) => url = e.Url;
			using (Host(chart))
			{
				Control bar = chart.LegendBox.Control;
				// The chart-relative point goes through screen coordinates into the bar's client
				// coordinates, which the bar's own mouse handlers take.
				Point p = bar.PointToClient(chart.PointToScreen(FindInBar(chart, bar, HitType.LegendBox, 1, 0)));
				IDockableBarMouse legend = chart.LegendBox;
				legend.OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0));
				Assert.Same(Cursors.Hand, bar.Cursor);
				legend.OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
				Assert.Equal("s.htm", url);
			}
		}

		[Fact]
		public void LeavingTheDataGridClearsItsHoverHighlight()
		{
			Chart chart = Sample<Chart>();
			chart.DataGrid.Visible = true;
			using (Host(chart))
			{
				IDockableBarMouse grid = chart.DataGrid;
				// Hovers the grid cell of series 1, point 2.
				HoverUntilHighlighted(chart, grid, chart.DataGrid.Control, HitType.DataGrid, 1, 2);
				IHighlightManager manager = chart.Highlight;
				Assert.NotNull(manager.Resolver);
				grid.OnMouseLeave();
				Assert.Null(manager.Resolver);
			}
		}

		// Highlighting is turned off for the mouse, but code may still highlight and clear.
		[Fact]
		public void ClearHighlightClearsACodeHighlightWhileHighlightingIsDisabled()
		{
			using (Chart chart = Sample<Chart>())
			{
				chart.Highlight.Enabled = false;
				chart.Highlight.HighlightItem(chart.Series[1]);
				IHighlightManager manager = chart.Highlight;
				Assert.Equal(HighlightState.Dimmed, manager.GetState(HighlightType.Series, new SeriesPointInfo { Series = 0, Point = -1 }));
				chart.Highlight.ClearHighlight(null);
				Assert.Null(manager.Resolver);
				// Once cleared, series 0 is back to Normal.
				Assert.Equal(HighlightState.Normal, manager.GetState(HighlightType.Series, new SeriesPointInfo { Series = 0, Point = -1 }));
			}
		}

		[Fact]
		public void TipsShowToolTipFormatAndGetTipMayReplaceThem()
		{
			Chart chart = Sample<Chart>();
			using (Host(chart))
			{
				chart.Series[0].Text = "North";
				// Marker (0, 3) is series 0, point 3, with value 20 + 3 × 5 = 35, so the tip reads
				// "North: 35".
				chart.ToolTipFormat = "%s: %v";
				Point marker = chart.MarkerToPixel(0, 3);
				IUIObject hit = PlotPainter.HitPlot(chart, marker.X, marker.Y);
				Assert.Equal("North: 35", hit.GetString(UIString.ToolTip));
				// The handler wraps whatever text it gets in brackets; FormatPoint's "[]" shows it
				// received an empty text there.
				chart.GetTip += (s, e) => e.Text = "[" + e.Text + "]";
				IPointFormatter tips = chart.DrawWindow;
				Assert.True(tips.IsReady());
				Assert.Equal("[]", tips.FormatPoint(marker));
				// Crosshairs: dragging shows the values under the pointer.
				chart.Crosshairs = true;
				// With crosshairs and GetTipDrag, a drag raises GetTip with the values under the
				// pointer; the first handler adds the brackets and the second records the result.
				chart.ExtraStyle |= ChartStyles.GetTipDrag;
				string text = null;
				chart.GetTip += (s, e) => text = e.Text;
				IUIObjectTrack surface = chart.DrawWindow;
				surface.BeginMouseTrack(marker.X, marker.Y);
				surface.MouseTracking(marker.X, marker.Y);
				surface.EndMouseTrack(marker.X, marker.Y);
				// Point index 3 sits at X value 4 because the axis counts points from 1; the Y
				// part may read 34 or 35.
				Assert.Matches(@"^\[4(\.0+)?, 3[45]", text);
			}
		}

		[Fact]
		public void MarkerToPixelHitTestAndPaintMarkerEventsAgree()
		{
			using (Chart chart = Sample<Chart>())
			{
				// Series 1, point 4 has the value 70 − 4 × 3 = 58.
				Point marker = chart.MarkerToPixel(1, 4);
				IUIObject hit = PlotPainter.HitPlot(chart, marker.X, marker.Y);
				SeriesPointIndex index = (SeriesPointIndex)hit.ContextData;
				Assert.Equal(HitType.Point, hit.HitType);
				Assert.Equal(1, index.series);
				Assert.Equal(4, index.point);
				// Unlicensed, the chart's own HitTest finds nothing in the plot.
				Assert.Equal(HitType.Chart, chart.HitTest(marker.X, marker.Y).HitType);

				// With PaintMarker set, painting raises PrePaintMarker and PaintMarker for each
				// marker; marking series 0 handled keeps every red marker off the bitmap.
				chart.ExtraStyle |= ChartStyles.PaintMarker;
				Point painted = Point.Empty;
				int pre = 0, post = 0;
				chart.PrePaint += (s, e) => pre++;
				chart.PostPaint += (s, e) => post++;
				chart.PrePaintMarker += (s, e) => e.Handled = e.Series == 0;
				chart.PaintMarker += (s, e) => { if (e.Series == 1 && e.Point == 4) painted = e.Position; };
				using (Bitmap b = PlotPainter.Paint(chart))
				{
					Assert.Equal(0, PlotPainter.Count(b, Color.Red));
					Assert.True(PlotPainter.Count(b, Color.Blue) > 100);
				}
				Point expected = chart.MarkerToPixel(1, 4);
				// The painted position may lie up to one pixel right of and below MarkerToPixel's.
				Assert.InRange(painted.X - expected.X, 0, 1);
				Assert.InRange(painted.Y - expected.Y, 0, 1);
				// One PlotPainter.Paint raises PrePaint and PostPaint once each.
				Assert.Equal(1, pre);
				Assert.Equal(1, post);
			}
		}

		[Fact]
		public void EditingADataGridCellChangesTheValueAndRaisesDataChangedByUser()
		{
			Chart chart = Sample<Chart>();
			chart.DataGrid.Visible = true;
			chart.DataGrid.ReadOnly = false;
			using (Host(chart))
			{
				Control grid = chart.DataGrid.Control;
				// The cell of series 0, point 2, whose value is 20 + 2 × 5 = 30.
				Point p = FindInBar(chart, grid, HitType.DataGrid, 0, 2);
				List<string> changes = new List<string>();
				bool claim = false;
				chart.DataChangedByUser += (s, e) => { changes.Add(e.Series + "," + e.Point + "=" + e.Text); e.Handled = claim; };
				foreach (string text in new[] { "77", "88" })
				{
					IDockableBarMouse mouse = chart.DataGrid;
					// A double click at grid-client coordinates opens a TextBox editor as the
					// grid's only child control.
					Assert.True(mouse.OnMouseDown(new MouseEventArgs(MouseButtons.Left, 2, p.X - grid.Left, p.Y - grid.Top, 0)));
					TextBox box = (TextBox)grid.Controls[0];
					box.Text = text;
					// TextBox.OnKeyDown is protected, so it is invoked by reflection with Return
					// to commit the edit; DoEvents then lets the editor close.
					typeof(TextBox).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { new KeyEventArgs(Keys.Return) });
					Application.DoEvents();
					Assert.Empty(grid.Controls);
					// A handler that claims the edit keeps the value.
					Assert.Equal(77, chart.Data[0, 2]);
					// On the second pass the handler claims the edit, so 88 is reported but 77
					// stays; both edits still raise DataChangedByUser.
					claim = true;
				}
				Assert.Equal(new[] { "0,2=77", "0,2=88" }, changes);
			}
		}
	}
}
