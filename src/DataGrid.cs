/*
 * Draws chart data as a dockable grid of cells, with series along the rows and points along the
 * columns, or the reverse when the chart is vertical. LayoutContentArea pulls scale info and data
 * from the ambient chart, measures labels, may align columns with the chart's point spacing, and
 * sizes the scroll bars. The painting methods then read the resulting bounds, dataArea and
 * per-axis CellLayout state. The needsRebuild flag is set by property setters and bar events and
 * cleared when layout runs, so the next paint or size query lays out again. Mouse input drives
 * scroll-bar drags, highlight hit testing and a double-click TextBox editor whose text is parsed
 * back into the data, while highlight changes scroll the grid to the matching cells and invalidate
 * them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Security;
using System.Windows.Forms;

using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Internal.Highlight;

namespace DravoTec.NetIEClient
{
	[ToolboxItem(false)]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed partial class DataGrid : DockableBar, IRequiresAmbient, IPersistable, IUIObject, IScrollBarContainer, IDockableBarMouse, IHitTest, IHighlightSource, IHighlightListener
	{
		private const int DefaultGapSize = 2;
		private const int MinimumGapSize = 1;
		/// <summary>
		/// Caps the grid at this percentage of the chart size when BestSize is computed; with 25
		/// and a total height of 400, a bottom-docked grid is offered 100 pixels. Zero disables the
		/// cap.
		/// </summary>
		private const int DefaultMaxSizePercentage = 25;

		/// <summary>
		/// Null when built through the public constructor until SetAmbient supplies it;
		/// RequestRepaint and LayoutContentArea check for null, most other members use it directly.
		/// </summary>
		private IAmbient				ambient;
		/// <summary>
		/// The data set picked by the last layout, either the scale info's raw or processed data
		/// depending on useRawData; dropped on Dispose.
		/// </summary>
		private IDataEx					data;
		/// <summary>
		/// Set whenever something that affects layout changes; LayoutContentArea clears it, and
		/// PaintClient and GetCompactDisplaySizeAndLayout lay out again while it is set.
		/// </summary>
		private bool					needsRebuild;
		/// <summary>
		/// Per-axis state for columns and rows. CellLayout is a struct, so the code updates these
		/// fields in place and passes them by ref; copying one into a local would detach the
		/// changes.
		/// </summary>
		private CellLayout				columns;
		private CellLayout				rows;
		private bool					hasColumnLabels;
		/// <summary>
		/// True when data is the raw data set; a double click opens the editor only then.
		/// </summary>
		private bool					usingRawData;
		/// <summary>
		/// When true, columns take the chart's own point spacing and scroll position so each column
		/// sits under its point; decided in ApplyScaleInfo.
		/// </summary>
		private bool					useChartSize;
		/// <summary>
		/// Leftover pixels spread over the visible columns; GetCellBounds shifts each cell by the
		/// remainder times its relative column over the visible count.
		/// </summary>
		private int						scaleRemainder;
		/// <summary>
		/// Cached IsVertical; when true, series run along the columns and points along the rows.
		/// </summary>
		private bool					isVertical;
		/// <summary>
		/// True when X values exist per series; each series then takes two grid lines, the even one
		/// for X values and the odd one for Y values.
		/// </summary>
		private bool					showSeriesLabels;
		/// <summary>
		/// True when X values are shared and shown as the point headers, which GetLabelCollection
		/// then formats straight from data.X.
		/// </summary>
		private bool					sharesXValues;
		/// <summary>
		/// Effective column width after layout, possibly widened to fill the client or replaced by
		/// the chart's point spacing.
		/// </summary>
		private int						columnWidth;
		private int						rowHeight;
		/// <summary>
		/// Column width from measuring alone, before chart alignment or spreading; ComputeGridSize
		/// uses it so the preferred size does not grow with the space last given.
		/// </summary>
		private int						baseColumnWidth;
		/// <summary>
		/// Area of the value cells only, below the header row and right of the row-header column.
		/// </summary>
		private Rectangle				dataArea;
		/// <summary>
		/// Whole grid rectangle including headers; hit testing and cell bounds are measured from
		/// its origin.
		/// </summary>
		private Rectangle				bounds;
		private AmbientFont				fontValue;
		private AmbientColor			backColorDataColor;
		private AmbientColor			textColorDataColor;
		private AmbientColor			backColorAlternateColor;
		private AmbientColor			textColorAlternateColor;
		private AmbientColor			backColorHeaderColor;
		private AmbientColor			textColorHeaderColor;
		private AmbientColor			verticalGridColorValue;
		private AmbientColor			horizontalGridColorValue;
		private bool					showMarkers;
		private Interlaced				interlaced;
		private bool					showHeader;
		private ContentLayout			contentLayout;
		private bool					showHiddenSeries;
		private short					maxSizePercentage;
		private bool					hideXValues;
		private bool					useRawData;
		private bool					xValuesAsHeaders;
		private bool					readOnly;
		/// <summary>
		/// Per-cell attributes, created lazily by the Cells getter; while null, PaintCell draws
		/// nothing.
		/// </summary>
		private CellAttributesCollection cells;
		/// <summary>
		/// Set by every HitTest call; HitType reports Unknown only before the first one.
		/// </summary>
		private SeriesPointIndex		hitIndex;
		private HighlightDataGridAttributes highlight;
		/// <summary>
		/// Text the editor was last filled with; CommitEditValue compares against it to skip
		/// unchanged cells, and a Tab key-up restores it.
		/// </summary>
		private string					editText;
		/// <summary>
		/// Scroll bar being dragged; while set, mouse moves go to it and highlight hit testing and
		/// mouse-leave notifications are suppressed.
		/// </summary>
		private EmbeddedScrollBar		activeScrollBar;
		/// <summary>
		/// Delegate instances kept so OnEditLostFocus can detach exactly the handlers BeginEdit
		/// attached.
		/// </summary>
		private EventHandler			editLostFocusHandler;
		private KeyEventHandler			editKeyDownHandler;
		private KeyEventHandler			editKeyUpHandler;

		/// <summary>
		/// Without an ambient the highlight attributes are not created here; SetAmbient creates
		/// them later.
		/// </summary>
		public DataGrid() : this(null)
		{
		}
		internal DataGrid(IAmbient ambient) : base(ElementColor.LegendBox)
		{
			this.ambient = ambient;

			showMarkers = true;
			showHeader = true;
			interlaced = Interlaced.None;
			// -1 marks both axes as not yet laid out.
			rows.VisibleCount = columns.VisibleCount = -1;
			xValuesAsHeaders = true;
			// -1 on rows.SelectedIndex means no cell is being edited; the mouse handlers forward
			// events to the highlight only in that state.
			rows.SelectedIndex = columns.SelectedIndex = -1;
			maxSizePercentage = DefaultMaxSizePercentage;

			backColorDataColor      = new AmbientColor(ElementColor.DataGridBack);
			textColorDataColor      = new AmbientColor(ElementColor.DataGridText);
			backColorAlternateColor = new AmbientColor(ElementColor.DataGridBackAlternate);
			textColorAlternateColor = new AmbientColor(ElementColor.DataGridTextAlternate);
			backColorHeaderColor    = new AmbientColor(ElementColor.DataGridHeaderBack);
			textColorHeaderColor    = new AmbientColor(ElementColor.DataGridHeaderText);
			verticalGridColorValue  = new AmbientColor(ElementColor.DataGridLines);
			horizontalGridColorValue = new AmbientColor(ElementColor.DataGridLines);

			fontValue           = new AmbientFont();

			readOnly = true;
			contentLayout = ContentLayout.Spread;

			// Forces a full layout on the first paint or size query.
			needsRebuild = true;
			AutoSize = true;
			Dock = DockArea.Bottom;
			Flags |= BarFlags.PaintBackground;
			Border = DockBorder.None;
			ExternalGap = 5;
			ZOrder = 20;

			// The highlight needs an ambient to bind to, so without one it stays null until
			// SetAmbient.
			if (this.ambient != null)
				InitializeHighlight();
		}
		/// <summary>
		/// Runs on BarEvent.Init so the compact flag matches contentLayout before the first layout.
		/// </summary>
		private void InitializeLayout()
		{
			UpdateCompactMode();
		}
		/*
		 * methods
		 */
		protected override void Dispose(bool disposing)
		{
			// The font wrapper is disposed after the base bar; with data null, a later
			// OnEditLostFocus returns before touching the edit state.
			base.Dispose(disposing);

			fontValue.Dispose();
			data = null;
		}
		/*
		 * IRequiresAmbient
		 */
		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			// The new ambient is passed on to the cell attributes and the highlight, and
			// needsRebuild makes the next paint read scale info from it.
			this.ambient = ambient;

			AmbientUtils.SetAmbient(cells, ambient);
			InitializeHighlight();
			needsRebuild = true;
		}
		/// <summary>
		/// The saving flag and ps decide the direction, so one key list serves both loading and
		/// saving; the last argument of each call is its default. Bar-level state goes first
		/// through the Serialize overload taking the same arguments.
		/// </summary>
		void IPersistable.Serialize(bool saving, IPersistBase ps)
		{
			this.Serialize(saving, ps);

			this.fontValue.Serialize("Font", ps);

			this.contentLayout = (ContentLayout)ps.Serialize("ContentLayout", (Enum)contentLayout, (Enum)ContentLayout.Spread);

			this.interlaced    = (Interlaced)ps.Serialize("Interlaced",    (Enum)interlaced,    (Enum)Interlaced.None);

			this.backColorDataColor.Serialize("BackColorData", ps);
			this.textColorDataColor.Serialize("TextColorData", ps);
			this.backColorAlternateColor.Serialize("BackColorDataAlternate", ps);
			this.textColorAlternateColor.Serialize("TextColorDataAlternate", ps);
			this.verticalGridColorValue.Serialize("VerticalGridColor", ps);
			this.horizontalGridColorValue.Serialize("HorizontalGridColor", ps);
			this.backColorHeaderColor.Serialize("BackColorHeader", ps);
			this.textColorHeaderColor.Serialize("TextColorHeader", ps);

			ps.Serialize("ShowMarkers",      ref this.showMarkers, true);
			ps.Serialize("ShowHeader",       ref this.showHeader,  true);
			ps.Serialize("ShowHiddenSeries", ref this.showHiddenSeries, false);
			ps.Serialize("MaxSizePercentage", ref maxSizePercentage, (short)DefaultMaxSizePercentage);
			ps.Serialize("ReadOnly", ref this.readOnly, true);
			ps.Serialize("UseRawData", ref useRawData, false);
			ps.Serialize("XValuesAsHeaders", ref xValuesAsHeaders, true);
			// The cells and highlight fields take whatever ps returns; InitializeHighlight later
			// retargets an existing highlight to this grid.
			cells = (CellAttributesCollection)ps.Serialize("Cells", cells, "CellAttributesCollection", ObjFlags.Collection);
			highlight = (HighlightDataGridAttributes)ps.Serialize("Highlight", highlight, "HighlightDataGridAttributes", ObjFlags.None);

			ps.Serialize("FirstColumn",   ref columns.ScrollOffset, 0);
			ps.Serialize("FirstRow",      ref rows.ScrollOffset, 0);

			// HideXValues is read or written only for file version 8 and later; with older streams
			// the field keeps its current value.
			if (ps.FileVersion >= 8)
				ps.Serialize("HideXValues", ref hideXValues, false);

			// Orientation and compact mode are refreshed from the loaded state without waiting for
			// the next layout.
			isVertical = IsVertical;
			UpdateCompactMode();
		}

		/// <summary>
		/// Does nothing without an ambient.
		/// </summary>
		private void RequestRepaint(RepaintFlags flags)
		{
			if (ambient != null)
				ambient.Repaint(flags);
		}

		/// <summary>
		/// An existing highlight, such as one from Serialize, is retargeted to this grid; otherwise
		/// a new one is built with this grid as listener. Either way it is then bound to the
		/// current ambient and control.
		/// </summary>
		private void InitializeHighlight()
		{
			IHighlightListener listener = this;

			if (highlight != null)
				((HighlightLegendAttributes)highlight).Target = listener;
			else
				highlight = new HighlightDataGridAttributes(listener);

			AmbientUtils.SetAmbient(highlight, ambient);
			highlight.Control = Control;
		}
		#region IScrollBarContainer impl

		/// <summary>
		/// The scroll position is the index of the first visible column or row, so it maps straight
		/// onto ScrollOffset of the matching axis before repainting.
		/// </summary>
		void IScrollBarContainer.UpdateScrollPosition(EmbeddedScrollBar bar)
		{
			if (bar.Horizontal)
				columns.ScrollOffset = bar.Position;
			else
				rows.ScrollOffset = bar.Position;

			Repaint();
		}

		#endregion
		/*
		 * IHighlightSource Members
		 */
		bool IHighlightSource.IsHighlight(Chart chart, Point pt, HighlightEventArgs e)
		{
			// No highlight while a scroll bar is being dragged or when the point misses every
			// cell.
			if (activeScrollBar != null)
				return false;

			int row, column;

			if (!TryHitCell(pt.X, pt.Y, out row, out column))
				return false;

			int series, point;

			// Header cells map to -1 for the series or the point, so only cells with both indices
			// set are treated as data cells.
			GetVisibleIndexRange(row, column, out series, out point);

			if (series != -1 && point != -1)
			{
				// Data cells refuse immediate-mode requests; header cells accept them.
				if ((e.Mode & HighlightModes.Immediate) != 0)
					return false;

				// The style decides the scope: Series highlights the whole series (point -1),
				// Marker keeps the single point, Auto keeps the point only for galleries flagged
				// OneSeries, and None gives no highlight.
				switch (highlight.DataCells)
				{
					case DataGridHighlightStyle.None:
						return false;
					case DataGridHighlightStyle.Auto:
						if ((ambient.ScaleInfo.m_dwTypeProp & GalleryProp.OneSeries) == 0)
							point = -1;
						break;
					case DataGridHighlightStyle.Marker:
						break;
					case DataGridHighlightStyle.Series:
						point = -1;
						break;
				}
			}

			if (highlight.Immediate)
				e.Mode |= HighlightModes.Immediate;

			GalleryProp typeProp;

			// Connected comes from the series' own gallery type when a series is known, and from
			// the global type for a point header.
			if (series >= 0)
				typeProp = chart.Series[series].TypeProp;
			else
				typeProp = ambient.GlobalAttributes.typeProp;

			bool connected = (typeProp & GalleryProp.Connected) != 0;

			// The resolver carries the series and point, -1 meaning all, to the highlight manager.
			e.Resolver = new SeriesPointResolver(chart, series, point, null, false, connected);

			return true;
		}

		void IHighlightSource.ResetMouse()
		{
			ResetMouseEventArgs();
		}

		/// <summary>
		/// Converts a point into an absolute row and column. Column 0 is the row-header column and
		/// row 0 the header row when showHeader is set; data indices include the scroll offsets.
		/// Returns false for a miss, which sets both to -1, for an empty grid, and for the top-left
		/// corner, which leaves both at 0; the out values are written in every case.
		/// </summary>
		private bool TryHitCell(int x, int y, out int row, out int column)
		{
			x -= bounds.X;
			y -= bounds.Y;

			// Example: with bounds.X 10, HeaderSize 50 and columnWidth 40, x 105 becomes 95 and
			// lands in visible column (95 - 50) / 40 + 1 = 2.
			if (x < rows.HeaderSize)
				column = 0;
			else
				column = (x - rows.HeaderSize) / columnWidth + 1;

			row = y / rowHeight;

			if (rows.Total == 0 || columns.Total == 0)
				return false;

			int rowCount = showHeader ? rows.VisibleCount + 1 : rows.VisibleCount;

			if (column > columns.VisibleCount || row >= rowCount)
			{
				if (column + row > 0 || !showHeader)
				{
					row = column = -1;
					return false;
				}
			}

			// The header row and header column stay fixed while scrolling, so only data indices
			// receive the offsets.
			if (!showHeader || row > 0)
				row += rows.ScrollOffset;

			if (column > 0)
				column += columns.ScrollOffset;

			if (row == 0 && column == 0 && showHeader)
				return false;

			return true;
		}

		/// <summary>
		/// Inverse of TryHitCell for painting and invalidation. Each cell is one pixel narrower and
		/// shorter than its slot and starts one pixel in, leaving the grid lines uncovered.
		/// </summary>
		private Rectangle GetCellBounds(int row, int column)
		{
			Rectangle rect = bounds;

			if (column == 0)
			{
				rect.Width = rows.HeaderSize - 1;
			}
			else
			{
				rect.X += rows.HeaderSize + (column - 1 - columns.ScrollOffset) * columnWidth + 1;
				rect.Width = columnWidth - 1;
			}

			if (row != 0)
				rect.Y += (row - rows.ScrollOffset) * rowHeight + 1;

			rect.Height = rowHeight - 1;
			// Spreads scaleRemainder as the painting does: with a remainder of 6 over 3 visible
			// columns, relative column 2 moves right by 4 pixels.
			rect.Offset(scaleRemainder * (column - columns.ScrollOffset) / columns.VisibleCount, 0);

			return rect;
		}

		/// <summary>
		/// Text for the selected cell: a point or series label for a header cell, or the formatted
		/// value divided by the axis ScaleUnit for a data cell. axis stays null for header cells,
		/// and missing text becomes an empty string.
		/// </summary>
		private string GetAxisLabel(out Axis axis)
		{
			string text;

			axis = null;

			if (columns.SelectedIndex == 0)
			{
				int step = (showSeriesLabels && !isVertical) ? 2 : 1;
				ILabelCollection labels = GetLabelCollection(!isVertical);

				text = labels[GetCellOffset(showHeader ? rows.SelectedIndex - 1 : rows.SelectedIndex, true) / step];
			}
			else if (rows.SelectedIndex == 0 && showHeader)
			{
				int step = (showSeriesLabels && isVertical) ? 2 : 1;
				ILabelCollection labels = GetLabelCollection(isVertical);

				text = labels[GetCellOffset(columns.SelectedIndex - 1, false) / step];
			}
			else
			{
				double value = GetAxisValue(showHeader ? rows.SelectedIndex - 1 : rows.SelectedIndex, columns.SelectedIndex - 1, out axis, true);

				// Hidden values show as an empty cell.
				if (DataValues.IsHiddenValue(value))
					text = null;
				else
					text = axis.GetActiveValueFormat().FormatNumberWithFormat(value / axis.ScaleUnit);
			}

			if (text == null)
				return string.Empty;

			return text;
		}

		/// <summary>
		/// seriesMode asks for the collection along the series direction; rows carry series only
		/// when not vertical, so the rows' items are chosen when seriesMode differs from
		/// isVertical. Shared X values on the X axis are wrapped so the labels are the X values
		/// themselves.
		/// </summary>
		private ILabelCollection GetLabelCollection(bool seriesMode)
		{
			ILegendItemCollection items;

			if (seriesMode != isVertical)
				items = rows.Items;
			else
				items = columns.Items;

			if (sharesXValues && items is AxisX)
				return new AxisLabelCollection(items as Axis, data);

			return items.Labels;
		}
		/// <summary>
		/// Return ends the edit by moving focus to the chart, which commits through
		/// OnEditLostFocus. Escape clears the selection first, so that commit returns early and the
		/// typed text is dropped. Tab and arrow keys go to HandleEditNavigation.
		/// </summary>
		private void OnEditKeyDown(object o, KeyEventArgs e)
		{
			TextBox	tb = (TextBox)o;

			switch (e.KeyCode)
			{
				case Keys.Return:
					e.Handled = true;
					ambient.SetFocus();
					break;
				case Keys.Escape:
					e.Handled = true;
					if (rows.SelectedIndex != -1)
						highlight.LockHighlight(-1);
					rows.SelectedIndex = columns.SelectedIndex = -1;
					ambient.SetFocus();
					break;
				case Keys.Tab:
				case Keys.Left:
				case Keys.Up:
				case Keys.Right:
				case Keys.Down:
					e.Handled = HandleEditNavigation(tb, e.KeyCode, e.Modifiers);
					break;
			}
		}
		/// <summary>
		/// After a Tab moved the editor, the box is reset to the text of the now current cell and
		/// selected, so it holds exactly that cell's text.
		/// </summary>
		private void OnEditKeyUp(object o, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Tab)
			{
				TextBox	tb = (TextBox)o;

				tb.Text = editText;
				tb.SelectAll();
				e.Handled = true;
			}
			else
			{
				e.Handled = false;
			}
		}
		/// <summary>
		/// Moves the editor for Tab and arrow keys and returns whether the key was consumed. Rows
		/// are counted so that data rows are 1 to Total in both header modes, and a move never
		/// crosses between header cells and data cells. A move past any edge is consumed without
		/// moving; otherwise the current text is committed, the selection moves, and the view
		/// scrolls by the step when the new cell falls outside it.
		/// </summary>
		private bool HandleEditNavigation(TextBox tb, Keys code, Keys modifiers)
		{
			int	row = rows.SelectedIndex, column = columns.SelectedIndex;

			if (!showHeader)
				row++;

			int	originalRow = row, originalColumn = column,
				deltaRow = 0, deltaColumn = 0;

			if (code == Keys.Tab)
			{
				// Tab acts as Ctrl+Right and Shift+Tab as Ctrl+Left. Plain Left and Right return
				// false so they move the caret inside the box.
				modifiers |= Keys.Control;
				code = ((modifiers & Keys.Shift) != 0) ? Keys.Left : Keys.Right;
			}

			switch (code)
			{
				case Keys.Left:
					if ((modifiers & Keys.Control) == 0)
						return false;

					deltaColumn = -1;

					// Ctrl+Left from the first column wraps to the last column of the previous
					// row: with Total 5 the deltas are +4 columns and -1 row.
					if (column == 1)
					{
						deltaColumn = columns.Total - 1;
						deltaRow = -1;
					}
					break;
				case Keys.Right:
					if ((modifiers & Keys.Control) == 0)
						return false;

					// Only a data column moves right; from the header column both deltas stay
					// zero, so the text is committed and the editor stays put.
					if (columns.SelectedIndex > 0)
					{
						deltaColumn = 1;

						if (column == columns.Total)
						{
							deltaColumn = -(columns.Total - 1);
							deltaRow = 1;
						}
					}
					break;
				case Keys.Up:
					deltaRow = -1;
					break;
				case Keys.Down:
					if (rows.SelectedIndex > 0 || !showHeader)
						deltaRow = 1;
					break;
				default:
					return false;
			}

			row += deltaRow;
			column += deltaColumn;

			// Moves that leave the data range are consumed without effect; staying on index 0 is
			// allowed, so header cells can move along their own line.
			if (row < 1 && row != originalRow)
				return true;

			if (row > rows.Total)
				return true;

			if (column < 1 && column != originalColumn)
				return true;

			if (column > columns.Total)
				return true;

			CommitEditValue(tb.Text);

			rows.SelectedIndex += deltaRow;
			columns.SelectedIndex += deltaColumn;

			// The scroll offset moves by the same step and is clamped to 0 through Total -
			// VisibleCount, so the new cell comes into view at the window edge.
			if (deltaRow != 0 && (row <= rows.ScrollOffset || row > rows.ScrollOffset + rows.VisibleCount))
			{
				rows.ScrollOffset += deltaRow;
				rows.ScrollOffset = Math.Max(rows.ScrollOffset, 0);
				rows.ScrollOffset = Math.Min(rows.ScrollOffset, rows.Total - rows.VisibleCount);
				Repaint();
			}

			if (deltaColumn != 0 && (column <= columns.ScrollOffset || column > columns.ScrollOffset + columns.VisibleCount))
			{
				columns.ScrollOffset += deltaColumn;
				columns.ScrollOffset = Math.Max(columns.ScrollOffset, 0);
				columns.ScrollOffset = Math.Min(columns.ScrollOffset, columns.Total - columns.VisibleCount);
				Repaint();
			}

			// The editor is refilled, moved onto the new cell and reselected, and the highlight
			// follows the selection.
			Axis	line;

			editText = GetAxisLabel(out line);
			tb.Text = editText;
			PositionEditor(tb);
			tb.SelectAll();
			RefreshHighlight(true);
			return true;
		}
		/// <summary>
		/// Places the box exactly over the selected cell; a selection outside the grid leaves it
		/// where it is.
		/// </summary>
		private void PositionEditor(TextBox tb)
		{
			if (rows.SelectedIndex < 0 || rows.SelectedIndex > rows.Total)
				return;

			if (columns.SelectedIndex < 0 || columns.SelectedIndex > columns.Total)
				return;

			Rectangle rect = GetCellBounds(rows.SelectedIndex, columns.SelectedIndex);

			tb.Location = rect.Location;
			tb.Size = rect.Size;
		}
		/// <summary>
		/// Ends an edit session: commits the text, clears and unlocks the highlight, clears the
		/// selection so mouse events reach the highlight again, detaches the edit handlers, returns
		/// focus to the chart and removes the box. A SecurityException while detaching is swallowed
		/// so focus and removal still happen.
		/// </summary>
		private void OnEditLostFocus(Object o, EventArgs e)
		{
			if (data == null)
				return;

			TextBox	tb = (TextBox)o;

			CommitEditValue(tb.Text);
			RefreshHighlight(false);
			highlight.HighlightManager.Ignore(this);

			if (rows.SelectedIndex != -1)
				highlight.LockHighlight(-1);

			rows.SelectedIndex = columns.SelectedIndex = -1;

			try
			{
				tb.LostFocus -= editLostFocusHandler;
				tb.KeyDown -= editKeyDownHandler;
				tb.KeyUp -= editKeyUpHandler;
			}
			catch (SecurityException)
			{
			}

			ambient.SetFocus();

			try
			{
				tb.Hide();
				tb.Parent.Controls.Remove(tb);
			}
			catch (SecurityException)
			{
			}
		}
		/// <summary>
		/// Does nothing when the chart's highlight manager is disabled; otherwise highlights the
		/// series and point under the selected cell or clears the highlight state.
		/// </summary>
		private void RefreshHighlight(bool show)
		{
			if (!ambient.HighlightManager.Enabled)
				return;

			if (show)
			{
				int series, point;
				GetVisibleIndexRange(rows.SelectedIndex, columns.SelectedIndex, out series, out point);

				highlight.HighlightPoint(ambient as Chart, series, point);
			}
			else
			{
				highlight.ClearHighlightState();
			}
		}
		/// <summary>
		/// Opens an inline TextBox over the selected cell and returns whether editing started. The
		/// highlight stays locked until OnEditLostFocus or Escape releases it. The box uses the
		/// header colors on the header row and the data colors elsewhere, and only a fully opaque
		/// blended back color is applied. Multiline lets the box be sized to the cell height; word
		/// wrap off keeps the text on one line.
		/// </summary>
		private bool BeginEdit()
		{
			if (rows.SelectedIndex < 0 || columns.SelectedIndex < 0)
				return false;

			highlight.LockHighlight(1);

			TextBox	tb = new TextBox();
			Axis	line;
			Color	textColor, backColor;

			editText = GetAxisLabel(out line);
			tb.Text = editText;
			tb.BorderStyle = BorderStyle.None;

			if (rows.SelectedIndex == 0 && showHeader)
			{
				backColor = BackColorHeader;
				textColor = TextColorHeader;
			}
			else
			{
				textColor = TextColorData;
				backColor = BackColorData;
			}

			Color	solidColor, otherColor;

			AdornmentPainter.Blend(backColor, out solidColor, out otherColor);
			tb.CausesValidation = false;
			tb.ForeColor = textColor;

			if (solidColor.A == 255)
				tb.BackColor = solidColor;

			tb.Multiline = true;
			tb.WordWrap = false;
			tb.Font = Font;
			PositionEditor(tb);
			tb.Parent = Control;
			tb.Show();

			editLostFocusHandler = new EventHandler(this.OnEditLostFocus);
			editKeyDownHandler = new KeyEventHandler(this.OnEditKeyDown);
			editKeyUpHandler = new KeyEventHandler(this.OnEditKeyUp);

			// If attaching handlers or focusing throws SecurityException, the box is disposed and
			// editing does not start.
			try
			{
				tb.LostFocus += editLostFocusHandler;
				tb.KeyDown += editKeyDownHandler;
				tb.KeyUp += editKeyUpHandler;
				tb.AcceptsTab = true;
				tb.Focus();
				tb.SelectAll();
			}
			catch (SecurityException)
			{
				tb.Dispose();
				return false;
			}

			RefreshHighlight(true);
			return true;
		}
		/// <summary>
		/// Inverse of GetVisibleIndexRange: turns a data series and point into the grid row and
		/// column used for scrolling and invalidation. Hidden series before the given one are
		/// subtracted, the index doubles for X/Y line pairs, and the axes swap when vertical.
		/// Example: series 3 with series 1 hidden and series labels on gives 2, then 4, and with
		/// the header row 5.
		/// </summary>
		private void GetSeriesPointAt(int series, int point, out int row, out int column)
		{
			if (HasHiddenSeries)
			{
				int count = series;

				for (int i = 0; i < count; i++)
				{
					if (!IsSeriesShown(i))
						series--;
				}
			}

			if (showSeriesLabels)
				series *= 2;

			if (isVertical)
				AdornmentPainter.Swap(ref point, ref series);

			column = point + 1;
			row = showHeader ? series + 1 : series;
		}
		/// <summary>
		/// Turns a grid cell into a data series and point, mapping past hidden series; the header
		/// line enters the mapping as position -1.
		/// </summary>
		private void GetVisibleIndexRange(int row, int column, out int series, out int point)
		{
			series = GetCellOffset(showHeader ? row - 1 : row, true);
			point = GetCellOffset(column - 1, false);

			if (isVertical)
				AdornmentPainter.Swap(ref point, ref series);

			if (showSeriesLabels && series > 0)
				series = series / 2;
		}
		/// <summary>
		/// Writes the editor text back. No selection, unchanged text, a handled LabelChanged event,
		/// unparsable text or an equal value all leave the data alone. Header cells store the text
		/// into their label collection and force a rebuild; data cells write the parsed value into
		/// the X or Y array of the cell's axis and commit the data.
		/// </summary>
		private void CommitEditValue(string text)
		{
			if (rows.SelectedIndex < 0 || columns.SelectedIndex < 0)
				return;

			if (editText.Equals(text))
				return;

			int series, point;

			GetVisibleIndexRange(rows.SelectedIndex, columns.SelectedIndex, out series, out point);

			if (series == -1 || point == -1)
			{
				if (RaiseLabelChanged(ref text, series, point, null))
					return;

				ILabelCollection labels = GetLabelCollection(point == -1);

				// One index is -1 here, so Max picks the other as the label position.
				labels[Math.Max(series, point)] = text;
				needsRebuild = true;
				Repaint();
				return;
			}

			Axis	axis;
			// series and point are recomputed here together with the axis of the value.
			double	oldValue = ResolveAxisValue(showHeader ? rows.SelectedIndex - 1 : rows.SelectedIndex, columns.SelectedIndex - 1, out axis, out series, out point, true);

			if (RaiseLabelChanged(ref text, series, point, axis))
				return;

			double	newValue;

			if (text.Length == 0)
			{
				// Empty text writes the same constant AxisLabelCollection stores for empty input,
				// without parsing.
				newValue = 1e108;
			}
			else
			{
				try
				{
					newValue = axis.GetActiveValueFormat().Parse(text);
				}
				catch (FormatException)
				{
					return;
				}

				if (newValue == oldValue)
					return;
			}

			if (axis.YAxis)
				data.Y[series, point] = newValue;
			else
				data.X[series, point] = newValue;

			data.CommitChanges();
		}
		/// <summary>
		/// Lets the chart's OnDataChangedByUser see the edit: true means the handler took care of
		/// it and the caller must stop, and a changed text replaces the caller's text. Without a
		/// Chart ambient the edit proceeds unchanged.
		/// </summary>
		private bool RaiseLabelChanged(ref string text, int series, int point, Axis axis)
		{
			Chart chart = ambient as Chart;

			if (chart == null)
				return false;

			PointLabelEventArgs args = new PointLabelEventArgs(text, series, point, axis);

			chart.OnDataChangedByUser(args);

			if (args.Handled)
				return true;

			if (args.TextChanged)
				text = args.Text;

			return false;
		}
		/*
		 * mouse handling
		 */
		bool IDockableBarMouse.OnMouseDown(MouseEventArgs e)
		{
			// Every press first returns focus to the chart. A single left click starts a drag when
			// it lands on a scroll bar and is consumed either way; a double click opens the editor
			// only when the grid is editable and shows raw data. TryHitCell writes straight into
			// the selection fields.
			ambient.SetFocus();

			int	x = e.X, y = e.Y;

			if (e.Button != MouseButtons.Left)
				return false;

			int	clicks = AdornmentPainter.GetClickCount(e);

			if (clicks == 1)
			{
				// scrollbars first.  is the mouse over one of the scrollbars?
				if (columns.ScrollBar != null && columns.ScrollBar.IsHit(x, y))
				{
					activeScrollBar = columns.ScrollBar;
					activeScrollBar.BeginTrack(x, y);
				}
				else if (rows.ScrollBar != null && rows.ScrollBar.IsHit(x, y))
				{
					activeScrollBar = rows.ScrollBar;
					activeScrollBar.BeginTrack(x, y);
				}

				return true;
			}

			if (clicks == 2 && !readOnly && usingRawData)
			{
				if (TryHitCell(x, y, out rows.SelectedIndex, out columns.SelectedIndex))
					return BeginEdit();
			}

			return false;
		}
		/// <summary>
		/// Drag tracking takes priority; highlight tracking runs only while no cell is edited. The
		/// event is never consumed.
		/// </summary>
		bool IDockableBarMouse.OnMouseMove(MouseEventArgs e)
		{
			if (activeScrollBar != null)
			{
				activeScrollBar.Track(e.X, e.Y);
			}
			else if (rows.SelectedIndex == -1)
			{
				highlight.HandleMouseMove(e, this);
			}

			return false;
		}
		/// <summary>
		/// A left release ends any drag and, when no cell is edited, is passed to the highlight as
		/// a click.
		/// </summary>
		bool IDockableBarMouse.OnMouseUp(MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
				return false;

			if (activeScrollBar != null)
			{
				activeScrollBar.EndTrack();
				activeScrollBar = null;
			}

			if (rows.SelectedIndex == -1)
				highlight.HandleMouseClick(e, this);

			return false;
		}
		/// <summary>
		/// Leave notifications reach the highlight only while no scroll-bar drag is active and no
		/// cell is being edited.
		/// </summary>
		void IDockableBarMouse.OnMouseLeave()
		{
			if (activeScrollBar != null)
				return;
			if (rows.SelectedIndex == -1)
				highlight.NotifyMouseLeave(this);
		}
		/// <summary>
		/// Enter and hover reach the highlight only while no cell is edited.
		/// </summary>
		void IDockableBarMouse.OnMouseEnter()
		{
			if (this.rows.SelectedIndex == -1)
				((HighlightLegendAttributes)this.highlight).NotifyMouseEnter(this);
		}
		void IDockableBarMouse.OnMouseHover()
		{
			if (this.rows.SelectedIndex == -1)
			{
				highlight.NotifyMouseHover(this);
			}
		}
		/// <summary>
		/// Ends a drag without a final mouse position.
		/// </summary>
		void IDockableBarMouse.OnCancel()
		{
			if (activeScrollBar != null)
			{
				activeScrollBar.EndTrack();
				activeScrollBar = null;
			}
		}
		/// <summary>
		/// Handles bar notifications and always returns 0.
		/// </summary>
		protected override int OnBarEvent(BarEvent barEvent, object param)
		{
			switch(barEvent)
			{
				case BarEvent.Init:
					InitializeLayout();
					break;
				case BarEvent.BestSize:
				{
					BarBestSize	sizes	= (BarBestSize)param;
					bool		horizontalDock	= AdornmentPainter.IsHorizontal(sizes.nDockPos);
					bool		verticalDock	= AdornmentPainter.IsVertical(sizes.nDockPos);
					int			width	= sizes.rTotal.Width, height = sizes.rTotal.Height;
					Rectangle	rect;

					// Caps the offered size: with width 800, height 400 and 25 percent, the cap is
					// 200 by 100.
					if (maxSizePercentage != 0)
					{
						width = width * maxSizePercentage / 100;
						height = height * maxSizePercentage / 100;
					}

					// Docked top or bottom keeps the full available width and takes the capped
					// height; docked left or right takes the capped width and the full height;
					// otherwise the available size is used.
					if (horizontalDock)
						rect = new Rectangle(0, 0, sizes.sizeAvail.Width, height);
					else if (verticalDock)
						rect = new Rectangle(0, 0, width, sizes.sizeAvail.Height);
					else
						rect = new Rectangle(0, 0, sizes.sizeAvail.Width, sizes.sizeAvail.Height);

					LayoutContent(sizes.gx, ref rect, sizes.printing);
					sizes.size = ComputeGridSize();

					// Each needed scroll bar adds its 8-pixel thickness.
					if (CanScrollHorizontally())
						sizes.size.Height += 8;

					if (CanScrollVertically())
						sizes.size.Width += 8;

					// Layout here ran against a trial rectangle, so the next paint lays out again
					// with the real one.
					needsRebuild = true;
					break;
				}
				case BarEvent.ChangeClient:
					// ChangeClient forces a rebuild only when its parameter is true; SizeChanged
					// always does and also repaints when its parameter is non-zero.
					if ((bool)param)
						needsRebuild = true;
					break;
				case BarEvent.SizeChanged:
					needsRebuild = true;
					if ((int)param != 0)
						Repaint();
					break;
				case BarEvent.VisibleChanged:
					if (highlight != null)
						highlight.SetControlVisible((bool)param);
					// The highlight is told the new visibility and the chart is asked for a layout
					// repaint.
					RequestRepaint(RepaintFlags.Layout | RepaintFlags.OptionCommands);
					break;
				case BarEvent.PrepareGraphics:
					if (ambient != null)
						ambient.PrepareGraphics(param as IGraphicsEx);
					break;
			}

			return 0;
		}
		/// <summary>
		/// Preferred size for compact layouts, computed like BestSize but laying out again only
		/// when needsRebuild is set.
		/// </summary>
		protected override Size GetCompactDisplaySizeAndLayout(IGraphicsEx gx, Rectangle r, out ContentLayout layout)
		{
			Size	size;

			if (needsRebuild)
				LayoutContent(gx, ref r, false);

			size = ComputeGridSize();

			if (CanScrollVertically())
				size.Width += 8;

			if (CanScrollHorizontally())
				size.Height += 8;

			layout = contentLayout;

			return size;
		}
		/// <summary>
		/// The DataGridEnhanced flag is passed to layout as its printing argument and to
		/// PaintDataArea; the series paint mark is prepared for this paint and released after it.
		/// </summary>
		protected override bool PaintClient(PaintBar paint, ref PaintInfo paintInfo)
		{
			bool	enhanced = ((paint & PaintBar.DataGridEnhanced) != 0);

			SeriesPaintMark	mark	= new SeriesPaintMark(ambient as Chart, paintInfo.gx);
			mark.PrepareDrawing(false);

			if (needsRebuild)
				LayoutContentArea(paintInfo.gx, ref paintInfo.rClient, enhanced, ref paintInfo.rMain);

			PaintDataArea(mark, paintInfo.rClient, enhanced);
			mark.ReleaseResources();
			return true;
		}
		/// <summary>
		/// Preferred size from measured widths: a 60 header, a base width of 40 and 3 columns give
		/// 181; with the header row and 5 rows of 20, the height is 121. The +1 covers the closing
		/// grid line.
		/// </summary>
		private Size ComputeGridSize()
		{
			int		width = rows.HeaderSize + baseColumnWidth * columns.VisibleCount + 1;
			int		height;

			if (showHeader)
				height = rowHeight * (rows.VisibleCount + 1);
			else
				height = rowHeight * rows.VisibleCount;

			return new Size(width, height + 1);
		}
		/// <summary>
		/// Records the series and point under the point as hitIndex, even after a miss, and always
		/// returns this grid as the element.
		/// </summary>
		IHitTestElement IHitTest.HitTest(int x, int y)
		{
			int row, column;
			TryHitCell(x, y, out row, out column);

			int series, point;
			GetVisibleIndexRange(row, column, out series, out point);

			hitIndex = new SeriesPointIndex(series, point);
			return this;
		}
		/// <summary>
		/// Unknown only before the first HitTest.
		/// </summary>
		HitType IHitTestElement.HitType
		{
			get
			{
				if (hitIndex == null)
					return HitType.Unknown;
				return HitType.DataGrid;
			}
		}
		object IHitTestElement.ContextData
		{
			get
			{
				return hitIndex;
			}
		}

		/// <summary>
		/// Checks the dock command matching the current dock side, taken as an offset from
		/// ToolLeft, and returns 99.
		/// </summary>
		int IUIObject.GetCommandMenu()
		{
			ICommand	command = ambient.GetCommand(CommandId.ToolLeft + (int)Dock);

			command.Checked = true;
			return 99;
		}
		/// <summary>
		/// Font opens a font dialog seeded with the current font; a ToolLeft command docks the grid
		/// at the side carried in nID2.
		/// </summary>
		void IUIObject.OnCommandEvent(Object sender, CommandsEventArgs e, ref bool retValue)
		{
			CommandId id = (CommandId)e.nID;

			if (id == CommandId.Font)
				this.Font = AdornmentPainter.HandleFontDialog(this.Font, ref retValue);
			else if (id == CommandId.ToolLeft)
				Dock = (DockArea)e.nID2;
		}
		/// <summary>
		/// Only the identity string is provided.
		/// </summary>
		string IUIObject.GetString(UIString nStringType)
		{
			if (nStringType == UIString.Identity)
				return GetId();

			return null;
		}
		object IUIObject.GetValue(UIValue nObjectValue)
		{
			return null;
		}
		bool IUIObject.MouseTrack(int x, int y)
		{
			return false;
		}
		/// <summary>
		/// Paints one frame of the grid: the data area is recomputed from r, then come backgrounds,
		/// horizontal and vertical lines with any interlace fills, row headers, column headers if
		/// shown, and cells. Graphics and text smoothing are off for lines, headers and cells and
		/// restored afterwards. Enhanced painting skips scroll bars and marks a rebuild.
		/// </summary>
		private void PaintDataArea(SeriesPaintMark mark, Rectangle r, bool enhanced)
		{
			LayoutDataArea(r);

			IGraphicsEx gx = mark.m_gx;

			mark.m_flags |= PaintMarkFlags.NoHighlightAttr;
			PaintHeaderLine(mark);

			CellPaintContext context = new CellPaintContext(this, mark, gx);
			SmoothFlags smooth = gx.Smooth;

			gx.Smooth = smooth & ~(SmoothFlags.Graphics | SmoothFlags.Text);

			PaintHorizontalGridLines(mark.m_gx, ref context);
			PaintVerticalGridLines(mark.m_gx, ref context);
			PaintRowHeaders(mark, ref context);

			if (showHeader)
				PaintColumnHeaders(mark, ref context);

			PaintCells(ref context);
			gx.Smooth = smooth;
			context.Release();

			if (enhanced)
				needsRebuild = true;
			else
				PaintScrollBars(gx);
		}
		/// <summary>
		/// Monochrome output gets only a single line along the top of the data columns; otherwise
		/// the header row and the data area with the row-header column are filled with their back
		/// colors.
		/// </summary>
		private void PaintHeaderLine(SeriesPaintMark mark)
		{
			Brush	brush;

			if (mark.IsStyle(ChartStyles.Monochrome))
			{
				mark.m_gx.DrawLine(Pens.Black, dataArea.X, bounds.Y, dataArea.Right, bounds.Y);
				return;
			}

			if (showHeader)
			{
				brush = new SolidBrush(BackColorHeader);
				mark.m_gx.FillRectangle(brush, new Rectangle(dataArea.X, bounds.Y, dataArea.Width, rowHeight));
				brush.Dispose();
			}

			brush = new SolidBrush(BackColorData);
			mark.m_gx.FillRectangle(brush, bounds.X, dataArea.Y, dataArea.Width + rows.HeaderSize, dataArea.Height);
			brush.Dispose();
		}
		/// <summary>
		/// Row boundaries come from MulDiv so rounding is spread over the rows: 90 pixels over 3
		/// rows end at 30, 60 and 90. Interlace stripes use the absolute row number, odd rows
		/// striped, so they stay with their rows while scrolling.
		/// </summary>
		private void PaintHorizontalGridLines(IGraphicsEx gx, ref CellPaintContext context)
		{
			Brush	lineBrush = new SolidBrush(context.IsMonochrome ? Color.Black : HorizontalGridColor);
			Brush	alternateBrush = null;

			if (interlaced == Interlaced.Horizontal)
				alternateBrush = new SolidBrush(context.IsMonochrome ? Color.LightGray : BackColorDataAlternate);

			// Lines span the row-header column and the data area.
			Rectangle line = new Rectangle(bounds.X, 0, dataArea.Width + (dataArea.X - bounds.X), 1);
			Rectangle cell = new Rectangle(bounds.X, dataArea.Y, rows.HeaderSize, rowHeight);

			if (showHeader)
				gx.FillRectangle(lineBrush, dataArea.X, bounds.Y, dataArea.Width, 1);

			for (int i = 0; i < rows.VisibleCount; i++)
			{
				cell.Height = dataArea.Y + AdornmentPainter.MulDiv(i + 1, dataArea.Height, rows.VisibleCount) - cell.Y;
				line.Y = cell.Y;

				bool alternate = (interlaced == Interlaced.Horizontal) && ((i + rows.ScrollOffset) % 2 == 1);

				if (alternate)
					gx.FillRectangle(alternateBrush, line.X + 1, line.Y + 1, line.Width - 1, rowHeight);

				gx.FillRectangle(lineBrush, line);
				cell.Y = cell.Bottom;
			}

			// Closing line under the last visible row.
			line.Y = dataArea.Bottom;
			gx.FillRectangle(lineBrush, line);
			lineBrush.Dispose();

			if (alternateBrush != null)
				alternateBrush.Dispose();
		}
		/// <summary>
		/// Column lines start at each column's left edge and run from the top of the header row;
		/// the first line, left of the row headers, covers the data rows only. Vertical interlace
		/// fills even absolute columns.
		/// </summary>
		private void PaintVerticalGridLines(IGraphicsEx gx, ref CellPaintContext context)
		{
			Brush	lineBrush = new SolidBrush(context.IsMonochrome ? Color.Black : VerticalGridColor);
			Brush	alternateBrush = null;

			if (interlaced == Interlaced.Vertical)
				alternateBrush = new SolidBrush(context.IsMonochrome ? Color.LightGray : BackColorDataAlternate);

			Rectangle line = new Rectangle(bounds.X, dataArea.Y, 1, dataArea.Height + 1);

			gx.FillRectangle(lineBrush, line);
			line.Y = bounds.Y;
			line.Height = dataArea.Height + (dataArea.Y - bounds.Y);

			Rectangle cell = new Rectangle(dataArea.X, bounds.Y, columnWidth, rowHeight);

			for (int i = 0; i < columns.VisibleCount; i++)
			{
				cell.Width = dataArea.X + AdornmentPainter.MulDiv(i + 1, dataArea.Width, columns.VisibleCount) - cell.X;
				line.X = cell.X;

				if (interlaced == Interlaced.Vertical && (i + columns.ScrollOffset) % 2 == 0)
					gx.FillRectangle(alternateBrush, line.X + 1, dataArea.Y + 1, columnWidth, dataArea.Height - 1);

				gx.FillRectangle(lineBrush, line);
				cell.X = cell.Right;
			}

			// When the window reaches past the last real column, a line is also drawn after it so
			// the last column is closed.
			if (columns.ScrollOffset + columns.VisibleCount > columns.Total)
			{
				line.X = cell.X;
				gx.FillRectangle(lineBrush, line);
			}

			// Closing line at the right edge, one pixel longer to reach the bottom line.
			line.X = dataArea.Right;
			line.Height += 1;
			gx.FillRectangle(lineBrush, line);
			lineBrush.Dispose();

			if (alternateBrush != null)
				alternateBrush.Dispose();
		}
		private void PaintRowHeaders(SeriesPaintMark mark, ref CellPaintContext context)
		{
			bool	pairs = showSeriesLabels ? !isVertical : false;
			int		last = rows.ScrollOffset + rows.VisibleCount;

			last = Math.Min(last, rows.Total);

			int		offset = GetCellOffset(rows.ScrollOffset, true);

			if (pairs)
				offset = (offset + 1) / 2;

			bool	loopState = false;

			rows.Items.BeforeLoop(mark, false, false, ref loopState);

			bool	drawLine = rows.Items.DrawLine(mark);
			StringAlignment alignment = ambient.RightToLeft ? StringAlignment.Far : StringAlignment.Near;
			Color	alternateColor = (interlaced == Interlaced.Horizontal) ? TextColorDataAlternate : Color.Empty;

			context.SetTextStyle(isVertical ? HighlightType.Point : HighlightType.Series, TextColorData, alternateColor, alignment);

			if (isVertical)
				mark.m_currentPoint += mark.m_pointSign * offset;
			else
				mark.m_currentSeries += mark.m_seriesSign * offset;

			Rectangle rect = new Rectangle(bounds.X, dataArea.Y, rows.HeaderSize, rowHeight);

			for (int row = rows.ScrollOffset; row < last; row++)
			{
				rect.Height = dataArea.Y + AdornmentPainter.MulDiv(row - rows.ScrollOffset + 1, dataArea.Height, rows.VisibleCount) - rect.Y;

				if (!pairs || (row & 1) == 0)
				{
					string			text, label;
					ILegendBoxItem	item;
					int				index;

					if (!rows.Items.NextItem(mark, showHiddenSeries || isVertical, out text, out label, out item, out index))
						break;

					string	caption = (hasColumnLabels && isVertical) ? text : label;
					bool	alternate = (interlaced == Interlaced.Horizontal) && (row % 2 == 1);

					context.PaintCellText(true, index, index, row, -1, ref rect, caption, ref rows, alternate, drawLine);
				}

				rect.Y = rect.Bottom;
			}

			rows.Items.AfterLoop(mark);
		}
		/// <summary>
		/// Mirrors PaintRowHeaders for the column headers: centered text in the header color, no
		/// interlace, and line pairs when series run along the columns.
		/// </summary>
		private void PaintColumnHeaders(SeriesPaintMark mark, ref CellPaintContext context)
		{
			bool	pairs = showSeriesLabels ? isVertical : false;
			int		last = columns.ScrollOffset + columns.VisibleCount;

			last = Math.Min(last, columns.Total);

			int		offset = GetCellOffset(columns.ScrollOffset, false);

			if (pairs)
				offset = (offset + 1) / 2;

			bool	loopState = false;

			columns.Items.BeforeLoop(mark, false, false, ref loopState);

			bool	drawLine = columns.Items.DrawLine(mark);

			context.SetTextStyle(isVertical ? HighlightType.Series : HighlightType.Point, TextColorHeader, Color.Empty, StringAlignment.Center);

			if (isVertical)
				mark.m_currentSeries += mark.m_seriesSign * offset;
			else
				mark.m_currentPoint += mark.m_pointSign * offset;

			Rectangle rect = new Rectangle(dataArea.X, bounds.Y, columnWidth, rowHeight);

			for (int column = columns.ScrollOffset; column < last; column++)
			{
				rect.Width = dataArea.X + AdornmentPainter.MulDiv(column - columns.ScrollOffset + 1, dataArea.Width, columns.VisibleCount) - rect.X;

				if (!pairs || (column & 1) == 0)
				{
					string			text, label;
					ILegendBoxItem	item;
					int				index;

					if (!columns.Items.NextItem(mark, showHiddenSeries || !isVertical, out text, out label, out item, out index))
						break;

					string	caption = (hasColumnLabels && !isVertical) ? text : label;

					context.PaintCellText(true, index, index, -1, column, ref rect, caption, ref columns, false, drawLine);
				}

				rect.X = rect.Right;
			}

			columns.Items.AfterLoop(mark);
		}
		/// <summary>
		/// Paints the value cells of the visible window. rowOffset and columnOffset are data
		/// positions that skip hidden series, so they advance separately from the grid indices, and
		/// columnOffset restarts each row. Rows above bounds are skipped and painting stops at the
		/// first row below it.
		/// </summary>
		private void PaintCells(ref CellPaintContext context)
		{
			int		width = dataArea.Width;
			int		height = dataArea.Height;
			int		lastColumn = Math.Min(columns.ScrollOffset + columns.VisibleCount, columns.Total);
			int		firstColumnOffset = GetCellOffset(columns.ScrollOffset, false);
			int		lastRow = Math.Min(rows.ScrollOffset + rows.VisibleCount, rows.Total);
			int		rowOffset = GetCellOffset(rows.ScrollOffset, true);
			Color	alternateColor = (interlaced != Interlaced.None) ? TextColorDataAlternate : Color.Empty;

			context.SetTextStyle(HighlightType.SeriesPoint, TextColorData, alternateColor, StringAlignment.Far);

			Rectangle rect = dataArea;

			for (int row = rows.ScrollOffset; row < lastRow; row++)
			{
				rect.Height = dataArea.Y + AdornmentPainter.MulDiv(row - rows.ScrollOffset + 1, height, rows.VisibleCount) - rect.Y;

				if (rect.Bottom >= bounds.Y)
				{
					if (rect.Y > bounds.Bottom)
						return;

					// After stepping onto a hidden series the offset moves on by whole series, two
					// lines with X/Y pairs, so the X/Y parity is kept.
					if (!isVertical && HasHiddenSeries)
					{
						int step = showSeriesLabels ? 2 : 1;

						while (!IsSeriesShown(rowOffset / step))
							rowOffset += step;
					}

					int columnOffset = firstColumnOffset;

					rect.X = dataArea.X;

					for (int column = columns.ScrollOffset; column < lastColumn; column++)
					{
						rect.Width = dataArea.X + AdornmentPainter.MulDiv(column - columns.ScrollOffset + 1, width, columns.VisibleCount) - rect.X;

						if (rect.Right >= bounds.X)
						{
							if (rect.X > bounds.Right)
								break;

							if (isVertical && HasHiddenSeries)
							{
								int step = showSeriesLabels ? 2 : 1;

								while (!IsSeriesShown(columnOffset / step))
									columnOffset += step;
							}

							Axis	axis;
							int		series, point;
							// The offsets are already mapped, so mapIndexes is false.
							double	value = ResolveAxisValue(rowOffset, columnOffset, out axis, out series, out point, false);
							string	str;

							if (!DataValues.IsHiddenValue(value))
								str = axis.GetActiveValueFormat().FormatNumber(value / axis.ScaleUnit);
							else
								str = null;

							// Horizontal interlace marks odd rows and vertical interlace odd
							// columns for the alternate text color.
							bool alternate = (interlaced == Interlaced.Horizontal && row % 2 != 0) ||
											 (interlaced == Interlaced.Vertical && column % 2 != 0);

							context.PaintCellText(false, series, point, row, column, ref rect, str, ref columns, alternate, false);
						}

						columnOffset++;
						rect.X = rect.Right;
					}
				}

				rowOffset++;
				rect.Y = rect.Bottom;
			}
		}
		/// <summary>
		/// True only when some series are hidden and are not being shown anyway; only then do grid
		/// positions and data series indices differ.
		/// </summary>
		bool HasHiddenSeries
		{
			get
			{
				if (!showHiddenSeries)
					return (ambient.ScaleInfo.m_seriesCount != ambient.ScaleInfo.m_visibleSeriesCount);

				return false;
			}
		}
		/// <summary>
		/// Maps a visible position along the series direction to a data position by skipping hidden
		/// series; positions along the point direction pass through. Example: with series 1 hidden
		/// and X/Y pairs on, position 3, the Y line of the second shown series, lands on series 2
		/// and returns 2 * 2 + 1 = 5.
		/// </summary>
		private int GetCellOffset(int index, bool seriesMode)
		{
			// Rows carry series when not vertical, so a row index with isVertical false, or a
			// column index with it true, is the one mapped.
			if (seriesMode == isVertical)
				return index;

			if (!HasHiddenSeries)
				return index;

			int	position = 0;
			int	series = -1;
			int	step = showSeriesLabels ? 2 : 1;

			while (position <= index)
			{
				series++;

				if (IsSeriesShown(series))
					position += step;
			}

			return series * step + index % step;
		}
		/// <summary>
		/// Scroll bars no longer needed are dropped, so a later click finds no bar to hit.
		/// </summary>
		private void PaintScrollBars(IGraphicsEx gx)
		{
			gx.CurrentObject = this;

			if (!CanScrollHorizontally())
				columns.ScrollBar = null;
			else
				PaintHorizontalScrollBar(gx);

			if (!CanScrollVertically())
				rows.ScrollBar = null;
			else
				PaintVerticalScrollBar(gx);

			gx.CurrentObject = null;
		}
		/// <summary>
		/// Scrolling is needed only when some columns are hidden. When columns follow the chart's
		/// spacing, their position comes from the chart's scroll position in LayoutScrollBars and
		/// no bar is shown.
		/// </summary>
		private bool CanScrollHorizontally()
		{
			if (columns.VisibleCount >= columns.Total)
				return false;

			if (isVertical)
				return true;

			return !useChartSize;
		}
		/// <summary>
		/// Mirror of CanScrollHorizontally for rows, with the chart-spacing exception applying when
		/// the rows carry points.
		/// </summary>
		private bool CanScrollVertically()
		{
			if (rows.VisibleCount >= rows.Total)
				return false;

			if (!isVertical)
				return true;

			return !useChartSize;
		}
		/// <summary>
		/// An 8-pixel bar directly under the data area, colored from the data back color and the
		/// grid line color.
		/// </summary>
		private void PaintHorizontalScrollBar(IGraphicsEx gx)
		{
			Rectangle rect = new Rectangle(dataArea.X, dataArea.Bottom, dataArea.Width, 8);
			columns.ScrollBar.Paint(gx, BackColorData, HorizontalGridColor, ref rect);
		}
		private void PaintVerticalScrollBar(IGraphicsEx gx)
		{
			Rectangle rect = new Rectangle(dataArea.Right, dataArea.Y, 8, dataArea.Height);
			rows.ScrollBar.Paint(gx, BackColorData, VerticalGridColor, ref rect);
		}
		/// <summary>
		/// Applies the per-cell attributes matching row and column: draws the cell frame with their
		/// back color and border, and hands back their text color and font style through the ref
		/// arguments. Returns false, drawing nothing, when there is no cells collection or no
		/// attribute applies. The border defaults to one pixel in the horizontal grid color.
		/// </summary>
		private bool PaintCell(IGraphicsEx gx, int row, int column, Rectangle rect, ref Font font, ref Color foreColor)
		{
			CellAttributes	attributes = new CellAttributes();

			attributes.BorderWidth = 1;
			attributes.BorderColor = HorizontalGridColor;

			if (cells == null)
				return false;

			if (!cells.MergeForPoint(attributes, row, column))
				return false;

			Pen		pen = null;
			Brush	brush = null;

			if (attributes.BorderColor != Color.Empty || attributes.BorderWidth != 1)
				pen = new Pen(attributes.BorderColor, attributes.BorderWidth);

			if (attributes.BackColor != Color.Empty)
				brush = new SolidBrush(attributes.BackColor);

			PaintCellFrame(gx, rect, brush, pen);

			if (brush != null)
				brush.Dispose();

			if (pen != null)
				pen.Dispose();

			if (attributes.TextColor != Color.Empty)
				foreColor = attributes.TextColor;

			// A new Font with the style replaces the caller's font.
			if (attributes.FontStyle != FontStyle.Regular)
				font = new Font(font, attributes.FontStyle);

			return true;
		}
		/// <summary>
		/// The highlight state supplies the font, text color, fill and border of a highlighted
		/// cell.
		/// </summary>
		static void PaintCellStyle(IGraphicsEx gx, Rectangle rect, ref Font font, ref Color color, HighlightPaintState state)
		{
			font = state.TextFont;
			color = state.TextColorValue;

			PaintCellFrame(gx, rect, state.FillBrush, state.BorderPen);
		}
		/// <summary>
		/// The fill starts one pixel in on the left and top so grid lines stay visible, while the
		/// border uses the full rectangle: (10, 10, 40, 20) fills (11, 11, 39, 19).
		/// </summary>
		static void PaintCellFrame(IGraphicsEx gx, Rectangle rect, Brush brush, Pen pen)
		{
			Rectangle r = rect;

			rect.X += 1;
			rect.Y += 1;
			rect.Height -= 1;
			rect.Width -= 1;

			if (brush != null)
				gx.FillRectangle(brush, rect);

			if (pen != null)
				gx.DrawRectangle(pen, r);
		}
		/// <summary>
		/// The marker is a third of the row height and centered vertically: with rowHeight 21 the
		/// size is 7 and its center sits (21 + 7) / 2 = 14 pixels right of rect.Left plus offset.
		/// </summary>
		private void PaintMarker(SeriesPaintMark mark, Rectangle rect, int offset, bool highlight)
		{
			int markSize = rowHeight / 3;

			mark.m_attributesThis.markerSize = (short)markSize;

			mark.DrawSeriesMarker(rect.Left + offset + (rowHeight + markSize) / 2, (rect.Top + rect.Bottom) / 2, markSize, 0, highlight);
		}
		/// <summary>
		/// Same as ResolveAxisValue when the data indices are not needed.
		/// </summary>
		private double GetAxisValue(int row, int column, out Axis axis, bool mapIndexes)
		{
			int	series, point;

			return ResolveAxisValue(row, column, out axis, out series, out point, mapIndexes);
		}
		/// <summary>
		/// Reads the value shown in a grid cell and the axis that formats it. mapIndexes maps
		/// hidden series first; callers holding mapped positions pass false. With X/Y line pairs
		/// the even line of a series reads X and the odd line Y: position 5 reads data.Y of series
		/// 2.
		/// </summary>
		private double ResolveAxisValue(int row, int column, out Axis axis, out int series, out int point, bool mapIndexes)
		{
			bool	xValue;
			AxisX	axisX;
			AxisY	axisY;

			if (mapIndexes)
			{
				row = GetCellOffset(row, true);
				column = GetCellOffset(column, false);
			}

			series = row;
			point = column;

			if (isVertical)
				AdornmentPainter.Swap(ref series, ref point);

			if (showSeriesLabels)
			{
				xValue = (series & 1) == 0;
				series = series / 2;
			}
			else
			{
				xValue = false;
			}

			ambient.GetSeriesAxes(series, out axisX, out axisY);

			if (showSeriesLabels && xValue)
			{
				axis = axisX;
				return data.X[series, point];
			}

			axis = axisY;
			return data.Y[series, point];
		}
		/// <summary>
		/// Layout without a main chart rectangle, used for size queries.
		/// </summary>
		private void LayoutContent(IGraphicsEx gx, ref Rectangle rect, bool printing)
		{
			Rectangle mainRect = Rectangle.Empty;

			LayoutContentArea(gx, ref rect, printing, ref mainRect);
		}
		/// <summary>
		/// Full layout, in an order later steps depend on: refresh scale info, pick raw or
		/// processed data, clear needsRebuild, choose the X display mode, set totals, measure
		/// columns and fetch items, swap axes when vertical, measure headers, try chart alignment,
		/// then size the scroll bars and data area. A graphics object is created and disposed here
		/// when none is supplied.
		/// </summary>
		private void LayoutContentArea(IGraphicsEx gx, ref Rectangle rect, bool printing, ref Rectangle mainRect)
		{
			if (ambient == null)
				return;

			ambient.UpdateScaleInfo(gx, printing, mainRect);

			ScaleInfoBase info = ambient.ScaleInfo;

			data = (IDataEx)(useRawData ? info.m_dataRaw : info.m_data);
			usingRawData = data == info.m_dataRaw;
			needsRebuild = false;

			Font font = this.Font;
			bool autoDispose = false;

			if (gx == null)
			{
				gx = CreateGraphics();
				autoDispose = true;
			}

			isVertical = IsVertical;

			bool showXValues = data.X.HasData && !hideXValues;

			// Shared X values become the point headers when XValuesAsHeaders allows; otherwise
			// shown X values get their own line per series, doubling the row total.
			sharesXValues = xValuesAsHeaders && showXValues && data.X.Shared;
			showSeriesLabels = showXValues && !sharesXValues;

			int	seriesCount = showHiddenSeries ? data.Series : info.m_visibleSeriesCount;
			int	pointCount = data.Points;

			rows.Total = seriesCount;

			if (showSeriesLabels)
				rows.Total *= 2;

			columns.Total = pointCount;

			MeasureColumns(gx, font, info, seriesCount);
			rows.Items = GetLegendItems(true);
			columns.Items = GetLegendItems(false);

			// Totals, paddings and item lists are set up for series on rows; the swap moves them
			// for a vertical grid before header sizes are measured.
			if (isVertical)
				SwapScrollState();

			MeasureLabels(gx, info, font);
			ApplyScaleInfo(info);

			if (autoDispose)
				((IDisposable)gx).Dispose();

			LayoutScrollBars(info, ref rect);
		}
		/// <summary>
		/// Finds the widest value label over the Y axes, and the X axes when X lines are shown, of
		/// the first seriesCount shown series; series walks data indices past hidden ones while i
		/// counts shown ones. columnWidth is that width plus a gap each side and a line; rowHeight
		/// is the font height plus margins and a line. Markers reserve padding on the point headers
		/// when the gallery is flagged OneSeries or EachBar is set, otherwise on the series
		/// headers.
		/// </summary>
		private void MeasureColumns(IGraphicsEx gx, Font font, ScaleInfoBase info, int seriesCount)
		{
			Size	maxSize = new Size(0, 0);
			int		series = 0;

			for (int i = 0; i < seriesCount; i++, series++)
			{
				while (!IsSeriesShown(series))
					series++;

				AxisX	axisX;
				AxisY	axisY;

				ambient.GetSeriesAxes(series, out axisX, out axisY);
				AdornmentPainter.GrowSize(axisY.MeasureLabels(gx, font, true), ref maxSize);

				if (showSeriesLabels)
					AdornmentPainter.GrowSize(axisX.MeasureLabels(gx, font, true), ref maxSize);
			}

			int		margin = info.LogicalToPhysical(2);
			int		gap = info.LogicalToPhysical(1);
			int		fontHeight = (int)gx.GetFontHeight(font);

			columnWidth = maxSize.Width + gap * 2 + 1;
			rowHeight = fontHeight + margin * 2 + 1;

			if (!showMarkers)
			{
				rows.Padding = columns.Padding = 0;
				return;
			}

			bool	eachBar = ((info.m_dwTypeProp & GalleryProp.OneSeries) != 0) || info.IsFlag(AttributesFlags.EachBar);
			// With rowHeight 21 and gap 1, the padding is 21 + 1 + 7 = 29.
			int		padding = rowHeight + gap + rowHeight / 3;

			rows.Padding = !eachBar ? padding : 0;
			columns.Padding = eachBar ? padding : 0;
		}
		/// <summary>
		/// Row-header width is the widest row item plus marker padding and four gaps; columns widen
		/// to the column-header text plus padding and four gaps, but only while the header row is
		/// shown. A non-empty label size from the column items replaces their text size and sets
		/// hasColumnLabels.
		/// </summary>
		private void MeasureLabels(IGraphicsEx gx, ScaleInfoBase info, Font font)
		{
			int		gap = info.LogicalToPhysical(1);
			bool	valid;
			Size	labelSize;
			Size	size = columns.Items.GetTextExtent(gx, font, out valid, out labelSize);

			hasColumnLabels = !labelSize.IsEmpty;

			if (hasColumnLabels)
				size = labelSize;

			int		width = size.Width;

			size = rows.Items.GetTextExtent(gx, font, out valid, out labelSize);
			rows.HeaderSize = size.Width;
			width += columns.Padding + gap * 4;
			rows.HeaderSize += rows.Padding + gap * 4;

			if (showHeader)
				columnWidth = Math.Max(width, columnWidth);
		}
		/// <summary>
		/// Decides whether columns follow the chart's point spacing. That needs processed data,
		/// Spread layout, an axis gallery without X data, neither a vertical grid nor a horizontal
		/// chart, a row-header column that fits left of the plot, and a spacing at least as wide as
		/// the measured column. Then the header column stretches to the plot's left edge and
		/// columns take the chart's spacing and remainder.
		/// </summary>
		private void ApplyScaleInfo(ScaleInfoBase info)
		{
			baseColumnWidth = columnWidth;
			scaleRemainder = 0;

			if (data != info.m_data)
				useChartSize = false;
			else if (contentLayout != ContentLayout.Spread || (info.m_dwTypeProp & GalleryProp.Axis) == 0 || info.m_bUseXData)
				useChartSize = false;
			else if (isVertical || info.m_bHorizontal)
				useChartSize = false;
			else
				useChartSize = rows.HeaderSize <= info.m_rcChart.left - info.m_rcControl.left;

			if (!useChartSize)
				return;

			if (info.m_xyDist < columnWidth)
			{
				useChartSize = false;
				return;
			}

			scaleRemainder = info.m_nRemainder;
			rows.HeaderSize = info.m_rcChart.left - info.m_rcControl.left + 1;
			columnWidth = info.m_xyDist;
		}
		/// <summary>
		/// Fits the grid into rect. A first pass counts hidden columns and rows from the full
		/// client size; if scroll bars turn out to be needed, their 8 pixels come off the client
		/// and a second pass recomputes. Scroll offsets are clamped to the hidden counts.
		/// Afterwards at least one row and column stay visible, Spread layout widens columns to
		/// fill the client, and scroll bars are made for the new data area.
		/// </summary>
		private void LayoutScrollBars(ScaleInfoBase info, ref Rectangle rect)
		{
			bool	adjusted = false;
			int		clientW = rect.Width;
			int		clientH = rect.Height;

			while (true)
			{
				int		rowCount = showHeader ? rows.Total + 1 : rows.Total;
				// Example: 10 columns of 40 plus a 60 header in a 300-wide client leave (460 -
				// 300) / 40 = 4 hidden columns and 6 visible.
				double	hiddenColumns = ((double)(columns.Total * columnWidth + rows.HeaderSize) - (double)clientW) / columnWidth;
				double	hiddenRows = ((double)(rowCount * rowHeight) - (double)clientH) / rowHeight;

				hiddenColumns = Math.Max(hiddenColumns, 0d);
				hiddenRows = Math.Max(hiddenRows, 0d);

				int numMarkX = (int)Math.Ceiling(hiddenColumns);
				columns.ScrollOffset = Math.Min(numMarkX, columns.ScrollOffset);
				columns.VisibleCount = columns.Total - numMarkX;
				int numMarkY = (int)Math.Ceiling(hiddenRows);
				rows.ScrollOffset = Math.Min(numMarkY, rows.ScrollOffset);
				rows.VisibleCount = rows.Total - numMarkY;

				// Chart-aligned columns take the chart's visible count and scroll position, and
				// the second pass is skipped.
				if (useChartSize)
				{
					if (isVertical)
					{
						rows.VisibleCount = info.m_nNumMark;
						rows.ScrollOffset = info.m_nScrollPos;
					}
					else
					{
						columns.VisibleCount = info.m_nNumMark;
						columns.ScrollOffset = info.m_nScrollPos;
					}
					break;
				}

				if (adjusted)
					break;

				adjusted = true;

				if (CanScrollHorizontally())
					clientH -= 8;

				if (CanScrollVertically())
					clientW -= 8;
			}

			rows.VisibleCount = Math.Max(1, rows.VisibleCount);
			columns.VisibleCount = Math.Max(1, columns.VisibleCount);

			if (!useChartSize && contentLayout == ContentLayout.Spread)
			{
				// Example: client 400, header 60 and 6 visible columns give (400 - 60 - 1) / 6 =
				// 56 per column and 3 pixels of remainder, which GetCellBounds and LayoutDataArea
				// spread.
				columnWidth = Math.Max(columnWidth, (clientW - rows.HeaderSize - 1) / columns.VisibleCount);
				scaleRemainder = (clientW - rows.HeaderSize - 1) % columns.VisibleCount;
			}

			LayoutDataArea(rect);

			if (CanScrollHorizontally())
				columns.CreateScrollBar(this, dataArea.Width, EmbeddedScrollBar.Flags.Horz | EmbeddedScrollBar.Flags.DrawBox);

			if (CanScrollVertically())
				rows.CreateScrollBar(this, dataArea.Height, EmbeddedScrollBar.Flags.DrawBox | EmbeddedScrollBar.Flags.Top2Bottom);
		}
		/// <summary>
		/// bounds takes the whole rectangle; dataArea moves below the header row and right of the
		/// row headers and is sized to the visible cells plus the remainder.
		/// </summary>
		private void LayoutDataArea(Rectangle r)
		{
			bounds = dataArea = r;

			if (showHeader)
				dataArea.Y += rowHeight;

			dataArea.Height = rows.VisibleCount * rowHeight;
			dataArea.X += rows.HeaderSize;
			dataArea.Width = columns.VisibleCount * columnWidth + scaleRemainder;
		}
		/// <summary>
		/// Series items always come from the processed data's series attributes and point items
		/// from the global X axis, whichever data set the cells show.
		/// </summary>
		private ILegendItemCollection GetLegendItems(bool seriesMode)
		{
			if (seriesMode)
				return ambient.ScaleInfo.m_data.GetSeriesAttributes();

			return ambient.GlobalAttributes.axisX;
		}
		/// <summary>
		/// Hidden series count as shown while ShowHiddenSeries is set.
		/// </summary>
		private bool IsSeriesShown(int series)
		{
			return showHiddenSeries || ambient.IsSeriesVisible(series);
		}
		/// <summary>
		/// Moves the series-side values to the columns for a vertical grid. HeaderSize and
		/// VisibleCount are computed after the swap, and ScrollOffset stays with its axis.
		/// </summary>
		private void SwapScrollState()
		{
			AdornmentPainter.Swap(ref columns.Padding, ref rows.Padding);
			AdornmentPainter.Swap(ref columns.Total, ref rows.Total);

			ILegendItemCollection items = rows.Items;

			rows.Items = columns.Items;
			columns.Items = items;
		}
		internal bool UseChartSize
		{
			get
			{
				return useChartSize;
			}
		}
		/// <summary>
		/// Any layout other than Spread makes the bar compact.
		/// </summary>
		private void UpdateCompactMode()
		{
			Compact = contentLayout != ContentLayout.Spread;
		}
		protected override DockBorder DefaultDockBorder
		{
			get
			{
				return DockBorder.None;
			}
		}
		protected override DockArea DefaultDock
		{
			get
			{
				return DockArea.Bottom;
			}
		}
		public override string ToString()
		{
			return "Data Grid";
		}
		/// <summary>
		/// The font and the colors below read through their ambient wrappers, so an unset value
		/// follows the ambient, and the matching ShouldSerialize methods report only values set on
		/// the grid. Changing the font lays the frame out again; a color only repaints.
		/// </summary>
		[Browsable(false)]
		public Font Font
		{
			get
			{
				return fontValue.Get(ambient);
			}
			set
			{
				fontValue.Set(value);
				RecalcFrameLayout(true);
			}
		}
		[SfxDescription("DataGrid.BackColorData")]
		[NotifyParentProperty(true)]
		public Color BackColorData
		{
			get
			{
				return backColorDataColor.Get(ambient);
			}
			set
			{
				backColorDataColor.Set(value);
				Repaint();
			}
		}
		[NotifyParentProperty(true)]
		[SfxDescription("DataGrid.TextColorData")]
		public Color TextColorData
		{
			get
			{
				return textColorDataColor.Get(ambient);
			}
			set
			{
				textColorDataColor.Set(value);
				Repaint();
			}
		}
		[SfxDescription("DataGrid.BackColorDataAlternate")]
		[NotifyParentProperty(true)]
		public Color BackColorDataAlternate
		{
			get
			{
				return backColorAlternateColor.Get(ambient);
			}
			set
			{
				backColorAlternateColor.Set(value);
				Repaint();
			}
		}
		[SfxDescription("DataGrid.TextColorDataAlternate")]
		[NotifyParentProperty(true)]
		public Color TextColorDataAlternate
		{
			get
			{
				return textColorAlternateColor.Get(ambient);
			}
			set
			{
				textColorAlternateColor.Set(value);
				Repaint();
			}
		}
		[NotifyParentProperty(true)]
		[SfxDescription("DataGrid.BackColorHeader")]
		public Color BackColorHeader
		{
			get
			{
				return backColorHeaderColor.Get(ambient);
			}
			set
			{
				backColorHeaderColor.Set(value);
				Repaint();
			}
		}
		[SfxDescription("DataGrid.TextColorHeader")]
		[NotifyParentProperty(true)]
		public Color TextColorHeader
		{
			get
			{
				return textColorHeaderColor.Get(ambient);
			}
			set
			{
				textColorHeaderColor.Set(value);
				Repaint();
			}
		}
		[SfxDescription("DataGrid.VerticalGridColor")]
		[NotifyParentProperty(true)]
		public Color VerticalGridColor
		{
			get
			{
				return verticalGridColorValue.Get(ambient);
			}
			set
			{
				verticalGridColorValue.Set(value);
				Repaint();
			}
		}
		[NotifyParentProperty(true)]
		[SfxDescription("DataGrid.HorizontalGridColor")]
		public Color HorizontalGridColor
		{
			get
			{
				return horizontalGridColorValue.Get(ambient);
			}
			set
			{
				horizontalGridColorValue.Set(value);
				Repaint();
			}
		}
		/// <summary>
		/// Changing the layout mode updates the compact flag and forces a rebuild.
		/// </summary>
		[NotifyParentProperty(true)]
		[DefaultValue(ContentLayout.Spread)]
		[SfxDescription("DataGrid.ContentLayout")]
		public ContentLayout ContentLayout
		{
			get
			{
				return contentLayout;
			}
			set
			{
				contentLayout = value;
				UpdateCompactMode();
				needsRebuild = true;
				Repaint();
			}
		}
		[NotifyParentProperty(true)]
		[SfxDescription("DataGrid.Interlaced")]
		[DefaultValue(Interlaced.None)]
		public Interlaced Interlaced
		{
			get
			{
				return interlaced;
			}
			set
			{
				interlaced = value;
				Repaint();
			}
		}
		/// <summary>
		/// Markers change the padding measured in MeasureColumns, hence the rebuild.
		/// </summary>
		[SfxDescription("DataGrid.ShowMarkers")]
		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		public bool ShowMarkers
		{
			get
			{
				return showMarkers;
			}
			set
			{
				showMarkers = value;
				needsRebuild = true;
				Repaint();
			}
		}
		[NotifyParentProperty(true)]
		[SfxDescription("DataGrid.ShowHeader")]
		[DefaultValue(true)]
		public bool ShowHeader
		{
			get
			{
				return showHeader;
			}
			set
			{
				showHeader = value;
				RecalcFrameLayout(true);
			}
		}
		[SfxDescription("DataGrid.ShowHiddenSeries")]
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool ShowHiddenSeries
		{
			get
			{
				return showHiddenSeries;
			}
			set
			{
				showHiddenSeries = value;
				RecalcFrameLayout(true);
			}
		}
		/// <summary>
		/// The scroll position along the point direction: columns when series are on rows, rows
		/// when vertical.
		/// </summary>
		[SfxDescription("DataGrid.ScrollPosition")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public int ScrollPosition
		{
			get
			{
				if (!isVertical)
					return columns.ScrollOffset;

				return rows.ScrollOffset;
			}
			set
			{
				if (isVertical)
					rows.ScrollOffset = value;
				else
					columns.ScrollOffset = value;

				Repaint();
			}
		}
		/// <summary>
		/// Number of positions the point direction can scroll, Total - VisibleCount, after
		/// refreshing the chart's scale info.
		/// </summary>
		[Browsable(false)]
		[SfxDescription("DataGrid.ScrollSize")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ScrollSize
		{
			get
			{
				ambient.UpdateScaleInfo(null, false, Rectangle.Empty);

				if (!isVertical)
					return columns.Total - columns.VisibleCount;

				return rows.Total - rows.VisibleCount;
			}
		}
		/// <summary>
		/// Only repaints; the cap applies at the next BestSize request.
		/// </summary>
		[SfxDescription("DataGrid.MaxSizePercentage")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public short MaxSizePercentage
		{
			get
			{
				return maxSizePercentage;
			}
			set
			{
				maxSizePercentage = value;
				Repaint();
			}
		}
		[SfxDescription("DataGrid.HideXValues")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool HideXValues
		{
			get
			{
				return hideXValues;
			}
			set
			{
				hideXValues = value;
				RecalcFrameLayout(true);
			}
		}
		[Browsable(false)]
		[SfxDescription("DataGrid.XValuesAsHeaders")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool XValuesAsHeaders
		{
			get
			{
				return xValuesAsHeaders;
			}
			set
			{
				xValuesAsHeaders = value;
				RecalcFrameLayout(true);
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public HighlightDataGridAttributes Highlight
		{
			get
			{
				return highlight;
			}
		}
		/// <summary>
		/// Switching between raw and processed data lays the frame out again; editing needs raw
		/// data.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool UseRawData
		{
			get
			{
				return useRawData;
			}
			set
			{
				useRawData = value;
				RecalcFrameLayout(true);
			}
		}
		/// <summary>
		/// Takes effect at the next double click; no repaint is needed.
		/// </summary>
		[NotifyParentProperty(true)]
		[DefaultValue(true)]
		[SfxDescription("DataGrid.ReadOnly")]
		public bool ReadOnly
		{
			get
			{
				return readOnly;
			}
			set
			{
				readOnly = value;
			}
		}
		/// <summary>
		/// Created on first access, after which PaintCell consults the collection.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public CellAttributesCollection Cells
		{
			get
			{
				if (cells == null)
					cells = new CellAttributesCollection(ambient);

				return cells;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeFont()
		{
			return !fontValue.IsFromAmbient;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColorData()
		{
			return !backColorDataColor.IsFromAmbient;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTextColorData()
		{
			return !textColorDataColor.IsFromAmbient;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColorDataAlternate()
		{
			return !backColorAlternateColor.IsFromAmbient;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTextColorDataAlternate()
		{
			return !textColorAlternateColor.IsFromAmbient;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColorHeader()
		{
			return !backColorHeaderColor.IsFromAmbient;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTextColorHeader()
		{
			return !textColorHeaderColor.IsFromAmbient;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeVerticalGridColor()
		{
			return !verticalGridColorValue.IsFromAmbient;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeHorizontalGridColor()
		{
			return !horizontalGridColorValue.IsFromAmbient;
		}
		/// <summary>
		/// Reacts to a highlight change by scrolling the highlighted cell into view or invalidating
		/// it. Global changes only update the mode. During a transition the event's resolver is
		/// asked instead of the manager's current one. The resolver is asked about a series point
		/// first, then about a whole series or point; when nothing is found the whole grid
		/// repaints.
		/// </summary>
		void IHighlightListener.OnHighlightChanged(object sender, HighlightEventArgs e)
		{
			HighlightModes mode = e.Mode;

			if ((mode & HighlightModes.GlobalChange) != 0)
			{
				highlight.SetMode(mode);
				return;
			}

			IHighlightResolver resolver = highlight.HighlightManager.Resolver;

			if ((e.Mode & HighlightModes.Transition) != 0)
				resolver = e.Resolver;

			SeriesPointInfo info = new SeriesPointInfo();

			info.Series = -1;
			info.Point = -1;
			info.ForcePoint = true;

			Highlightable highlightable = resolver.CanHighlight(HighlightType.SeriesPoint, info);
			bool found;

			if (highlightable != Highlightable.No)
			{
				found = (highlightable & Highlightable.Unknown) == 0;
			}
			else
			{
				bool seriesFound = (resolver.CanHighlight(HighlightType.Series, info) & Highlightable.Unknown) == 0;
				bool pointFound = (resolver.CanHighlight(HighlightType.Point, info) & Highlightable.Unknown) == 0;

				found = seriesFound || pointFound;
			}

			bool update = false;

			if (!found)
			{
				Repaint();
			}
			else
			{
				int row, column;

				GetSeriesPointAt(info.Series, info.Point, out row, out column);

				// When a series or point is known and its cell lies outside the window, the view
				// scrolls to center it and the whole grid repaints instead.
				if (info.Series != -1 || info.Point != -1)
				{
					int columnDelta = ClampCellOffset(columns.ScrollOffset, columns.VisibleCount, columns.Total, column);
					int rowDelta = ClampCellOffset(rows.ScrollOffset, rows.VisibleCount, rows.Total, row);

					if (columnDelta != 0 || rowDelta != 0)
					{
						columns.ScrollOffset += columnDelta;
						rows.ScrollOffset += rowDelta;
						Repaint();
						return;
					}
				}

				Rectangle rect = GetCellBounds(row, column);

				// A whole series or whole point extends the rectangle to the bar's far edge along
				// its line, and the control is updated at once.
				if (info.Series == -1)
				{
					if (isVertical)
						rect.Width = Width - rect.Left;
					else
						rect.Height = Height - rect.Top;

					update = true;
				}
				else if (info.Point == -1)
				{
					if (isVertical)
						rect.Height = Height - rect.Top;
					else
						rect.Width = Width - rect.Left;

					update = true;
				}

				// The rectangle grows by a pixel on every side, plus one more on the left, to
				// cover the surrounding grid lines; with X/Y pairs it doubles to include both
				// lines of the series.
				rect.X -= 1;
				rect.Width += 1;
				rect.Inflate(1, 1);

				if (showSeriesLabels)
				{
					if (isVertical)
						rect.Width *= 2;
					else
						rect.Height *= 2;
				}

				Repaint(rect);
			}

			if (update)
				Control.Update();
		}
		/// <summary>
		/// Returns the scroll delta that brings index into the window and centers it. The window
		/// shows indices offset + 1 to offset + visible, and at offset 0 index 0 also counts as
		/// inside. Example: offset 10, visible 6, total 40 and index 25 give 25 - 16 + 3 = 12, a
		/// new offset of 22 showing 23 to 28. The result never scrolls before 0 or past total.
		/// </summary>
		private static int ClampCellOffset(int offset, int visible, int total, int index)
		{
			int end = offset + visible;

			if ((index > offset || offset <= 0) && index <= end)
				return 0;

			int delta;

			if (index <= offset)
				delta = index - offset - 1;
			else
				delta = index - end;

			if (index <= end)
			{
				delta -= visible / 2;

				if (delta + offset < 0)
					delta = -offset;
			}
			else
			{
				delta += visible / 2;

				if (delta + offset + visible > total)
					delta = total - offset - visible;
			}

			return delta;
		}

		/// <summary>
		/// State of one grid axis: Total counts lines, ScrollOffset is the number scrolled past,
		/// VisibleCount how many fit, and SelectedIndex the edited line or -1.
		/// </summary>
		internal struct CellLayout
		{
			public int Total;
			public int ScrollOffset;
			public int VisibleCount;
			public int HeaderSize;
			public ILegendItemCollection Items;
			public int Padding;
			public EmbeddedScrollBar ScrollBar;
			public int SelectedIndex;

			/// <summary>
			/// Reuses the existing bar, sets its position to the scroll offset, and sizes it to the
			/// visible share: 6 of 10 lines gives 0.6 with a range of 4.
			/// </summary>
			public void CreateScrollBar(IScrollBarContainer container, int size, EmbeddedScrollBar.Flags flags)
			{
				if (ScrollBar == null)
					ScrollBar = new EmbeddedScrollBar(container);

				ScrollBar.Position = ScrollOffset;
				ScrollBar.Initialize(size, (double)VisibleCount / (double)Total, Total - VisibleCount, flags);
			}
		}

		/// <summary>
		/// Exposes shared X values as editable label strings: reading formats data.X, writing
		/// parses into it.
		/// </summary>
		private class AxisLabelCollection : ILabelCollection
		{
			private IData data;
			private ValueFormat valueFormat;

			public AxisLabelCollection(Axis axis, IData data)
			{
				valueFormat = axis.GetActiveValueFormat();
				this.data = data;
			}

			#region ILabelCollection Members

			string ILabelCollection.this[int position]
			{
				get
				{
					double	value = data.X[position];

					if (!DataValues.IsHiddenValue(value))
						return valueFormat.FormatNumber(value);

					return string.Empty;
				}
				set
				{
					// Negative positions are mapped to -(position + 1): -1 becomes 0 and -3
					// becomes 2.
					if (position < 0)
						position = -(position + 1);

					double	newValue;

					try
					{
						double	preValue = data.X[position];

						// Empty text stores a fixed constant instead of parsing; unparsable text
						// and an unchanged value leave the data as it was.
						newValue = string.IsNullOrEmpty(value) ? 1e108 : valueFormat.Parse(value);

						if (preValue == newValue)
							return;
					}
					catch (FormatException)
					{
						return;
					}

					data.X[position] = newValue;
				}
			}

			/// <summary>
			/// Count and CountNotEmpty both report the point count, and IsEmpty is always false.
			/// </summary>
			int ILabelCollection.CountNotEmpty
			{
				get { return data.Points; }
			}

			int ILabelCollection.Count
			{
				get
				{
					return data.Points;
				}
			}

			bool ILabelCollection.IsEmpty
			{
				get { return false; }
			}

			/// <summary>
			/// Reports an empty size and no valid legend.
			/// </summary>
			public Size GetTextExtent(IGraphicsEx gx, Font font, bool total, out bool hasValidLegend)
			{
				hasValidLegend = false;

				return Size.Empty;
			}

			public void Clear()
			{
			}

			#endregion
		}
	}
}
