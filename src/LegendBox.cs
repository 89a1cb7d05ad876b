/*
 * Lays out and paints the chart's legend entries as a grid inside a dockable bar, and maps pointer
 * positions back to entries for highlighting and hit testing. DoContentsLayout measures every
 * collection from CreateItemList through DoSingleContentLayout to get the widest cell, tallest
 * cell, marker column width and label count, then ComputeLayout turns the available size into the
 * cached lastItemsPerRow and lastItemsPerColumn. Dock, size, font and layout changes set the
 * LayoutPending bit in flagsReset, and the next real paint or size query re-runs layout before
 * DrawContents walks the same sorted list, with DisplayLegendRows placing each label cell by cell.
 * IsPointWithin reuses that cached grid and the rectangleContents saved by the last DrawContents,
 * so hit tests and highlights only find items after at least one paint.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Internal.Highlight;

namespace DravoTec.NetIEClient
{
	/// <summary>
	/// Represents the legend box of a chart.
	/// </summary>
	[ToolboxItem(false), TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class LegendBox : DockableBar, IRequiresAmbient, IPersistable, IDisposable, IUIObject, IHitTest, IUIObjPaint, IDockableBarMouse, IHighlightSource, IHighlightListener
	{
		/// <summary>
		/// Margins are logical units; sizing code converts them through ambient.ScaleInfo and
		/// doubles them for both sides, while DrawContents insets by a single margin on each side.
		/// </summary>
		const int DefaultMarginY = 7;
		const int DefaultMarginX = 5;
		/// <summary>
		/// Assigned to ExternalGap in the constructor; ComputeLayout subtracts the current
		/// ExternalGap, not this constant, when HidePartial is set.
		/// </summary>
		const int DefaultExternalGap = 10;

		/// <summary>
		/// Initializes a new instance of the <see cref="LegendBox"/> class.
		/// </summary>
		public LegendBox() : this(null) {}

		/// <summary>
		/// The ambient may be null, as the public constructor passes; EnableAmbient is then skipped
		/// and highlight stays null until IRequiresAmbient.SetAmbient supplies a host.
		/// </summary>
		internal LegendBox(IAmbient ambient) : base(ElementColor.LegendBox) {
			this.ambient = ambient;
			style = LegendBoxStyles.ShowMenu;
			contentLayout = ContentLayout.Center;
			ambientColorTextColor = new AmbientColor(ElementColor.LegendBoxText);
			ambientFont = new AmbientFont();
			// Starting with LayoutPending makes the first paint or compact-size query run
			// DoContentsLayout before any cached grid value is used.
			flagsReset = TrackMode.LayoutPending;
			if (this.ambient != null)
				EnableAmbient();

			PlotAreaOnly = true;
			AutoSize = true;
			Dock = DockArea.Right;
			Compact = true;
			Border = DockBorder.External;
			ExternalGap = DefaultExternalGap;

			// SupportTitles is added to the bar flags so the base bar can show the Titles
			// collection above the items.
			Flags |= BarFlags.SupportTitles;
			marginX = DefaultMarginX;
			marginY = DefaultMarginY;

			ZOrder = 30;
		}

		/// <summary>
		/// Attaching a host later re-creates or retargets the highlight object, hands the ambient
		/// to both attribute collections and marks layout pending, because font and scale come from
		/// the ambient.
		/// </summary>
		void IRequiresAmbient.SetAmbient(IAmbient ambient) {
			this.ambient = ambient;
			EnableAmbient();
			AmbientUtils.SetAmbient(itemAttributes, ambient);
			AmbientUtils.SetAmbient(customItems, ambient);
			flagsReset |= TrackMode.LayoutPending;
		}

		/// <summary>
		/// Releases the resources used by the legend box.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The base bar is released first, then the font wrapper and any custom items owned by
			// this box.
			base.Dispose(disposing);

			ambientFont.Dispose();
			AdornmentPainter.DisposeObject(customItems);
		}

		/// <summary>
		/// One routine serves both directions, as the saving flag shows; each p.Serialize call
		/// receives the current value and a default, and its result is assigned back to the field.
		/// </summary>
		void IPersistable.Serialize(bool saving, IPersistBase p) {
			// variables
			bool bTemp;

			Serialize(saving, p);
			ambientFont.Serialize("Font", p);


			// Contents layout (spread, compact)
			contentLayout = (ContentLayout)p.Serialize("ContentLayout", (Enum)contentLayout, (Enum)ContentLayout.Center);
			style = (LegendBoxStyles)p.Serialize("Flags", (Enum)style, (Enum)LegendBoxStyles.ShowMenu);
			ambientColorTextColor.Serialize("TextColor", p);
			highlight = (HighlightLegendAttributes)p.Serialize("Highlight", highlight, "HighlightLegendAttributes", ObjFlags.None);

			p.Serialize("MarginX", ref marginX, DefaultMarginX);
			p.Serialize("MarginY", ref marginY, DefaultMarginY);

			itemAttributes = (LegendItemAttributesCollection)p.Serialize("ItemAttributes", itemAttributes, "LegendItemAttributesCollection", ObjFlags.CreateOnRead);
			// CustomItems is only read or written for file version 3 and up, and PlotAreaOnly for
			// version 4 and up, so older files leave the current values untouched.
			if (p.FileVersion >= 3)
				customItems = (CustomLegendItemCollection)p.Serialize("CustomItems", customItems, "CustomLegendItemCollection", ObjFlags.CreateOnRead);
			if (p.FileVersion >= 4) {
				// PlotAreaOnly is a property, so it goes through a local that can be passed by
				// ref, and is assigned back only when loading.
				bTemp = PlotAreaOnly;
				p.Serialize("PlotAreaOnly", ref bTemp, true);
				if (!saving)
					PlotAreaOnly = bTemp;
			}
			// On load, Compact is derived from the layout again, the same way the ContentLayout
			// setter does it.
			if (!saving)
				Compact = (contentLayout != ContentLayout.Spread);
		}

		private IAmbient ambient;
		/// <summary>
		/// Total label count across all shown collections, summed by DoSingleContentLayout; zero
		/// makes ComputeLayout return an empty grid.
		/// </summary>
		private int labelCount;
		/// <summary>
		/// Width of the marker or key column, the widest over all collections; it is added into
		/// itemWidth and offsets text from the left edge of each cell.
		/// </summary>
		private int markerSpace;
		/// <summary>
		/// Grid from the last DoContentsLayout; DrawContents, DisplayLegendRows,
		/// GetCompactDisplaySizeAndLayout and IsPointWithin all read these two counts.
		/// </summary>
		private int lastItemsPerRow;
		private int lastItemsPerColumn;
		/// <summary>
		/// After layout these hold the full cell size: the widest text plus markerSpace, and the
		/// tallest text plus itemSpace.
		/// </summary>
		private int itemWidth;
		private int itemHeight;
		/// <summary>
		/// Row spacing equal to the font height; it is added to each row's height and removed once
		/// in CalculateViewSize because the last row needs none.
		/// </summary>
		private int itemSpace;
		/// <summary>
		/// Width of an "o" in the legend font, at least 8; used for column gaps and for the offsets
		/// of markers and keys.
		/// </summary>
		private int charWidth;
		private int markerSize;
		private LegendBoxStyles style;
		AmbientColor ambientColorTextColor;
		AmbientFont ambientFont;
		private ContentLayout contentLayout;
		private int marginX;
		private int marginY;
		/// <summary>
		/// Holds the LayoutPending and DockChanged bits that decide when the next paint or size
		/// query must lay out again.
		/// </summary>
		private TrackMode flagsReset;
		/// <summary>
		/// Inner rectangle of the last DrawContents after the margins; IsPointWithin only accepts
		/// points inside it.
		/// </summary>
		private Rectangle rectangleContents;
		private CustomLegendItemCollection customItems;
		private LegendItemAttributesCollection  itemAttributes;
		/// <summary>
		/// Result of the last HitTest: null when no item was hit, which also sets HitType to None.
		/// </summary>
		SeriesPointIndex spi;

		HighlightLegendAttributes highlight;
		/// <summary>
		/// Creates the highlight object on first use and retargets it afterwards, then passes the
		/// ambient and the bar's control to it; called from the constructor and from SetAmbient.
		/// </summary>
		internal void EnableAmbient() {
			if (highlight == null)
				highlight = new HighlightLegendAttributes(this);
			else
				highlight.Target = this;
			AmbientUtils.SetAmbient(highlight, ambient);		
			highlight.Control = Control;
		}

		/// <summary>
		/// Repaints the whole chart through the ambient, and does nothing while no ambient is
		/// attached.
		/// </summary>
		private void RepaintChart(RepaintFlags flags) {
			if (ambient != null)
				ambient.Repaint(flags);
		}

		/// <summary>Notifies this object of events specific to the DockableBar system.</summary>
		/// <param name="barEvent">The event type.</param>
		/// <param name="param">A parameter specified by the type, or/and return value.</param>
		/// <returns>The event result.</returns>
		protected override int OnBarEvent(BarEvent barEvent, object param) {
			// other variables
			int cRowsAvail;
			int cColsAvail;

			switch (barEvent) {
				case BarEvent.VisibleChanged:
					if (highlight != null)
						highlight.SetControlVisible((bool)param);
					// Visibility changes repaint both the visual and the option commands.
					RepaintChart(RepaintFlags.RepaintVisual | RepaintFlags.OptionCommands);
					break;					

				case BarEvent.ChangeDock:
					// DockChanged is kept so that the next ChangeClient event re-lays out even
					// when its forcing parameter is false.
					flagsReset |= TrackMode.LayoutPending | TrackMode.DockChanged;
					break;

				case BarEvent.ChangeClient:
					// A client change re-lays out when forced, or once after a dock change that
					// set DockChanged; DockChanged is then cleared.
					if ((bool)param || (flagsReset & TrackMode.DockChanged) != 0) {
						flagsReset |= TrackMode.LayoutPending;
						flagsReset &= ~TrackMode.DockChanged;
					}
					break;

				case BarEvent.SizeChanged:
					// A nonzero parameter repaints the bar at once; layout is marked pending
					// either way.
					if ((int)param != 0)
						Repaint();
					flagsReset |= TrackMode.LayoutPending;
					break;				
				
				// Computes the bar size for the offered space: layout refreshes the measurements,
				// then a second ComputeLayout runs for the proposed dock position without capping
				// to what fits.
				case BarEvent.BestSize:
				{
					Size size;
					Rectangle rectangle;
					BarBestSize bs;

					bs = ((BarBestSize)param);
					size = bs.sizeAvail;
					rectangle = new Rectangle(0, 0, size.Width, size.Height);
					DoContentsLayout(bs.gx, ref rectangle, bs.printing);
					// The ambient is dereferenced here without a null check, so this event assumes
					// a host is attached.
					int marginXEx = ambient.ScaleInfo.LogicalToPhysical(marginX * 2);
					int marginYEx = ambient.ScaleInfo.LogicalToPhysical(marginY * 2);

					size.Width -= marginXEx;
					size.Height -= marginYEx;
					// The out counts come back as (itemsPerColumn, itemsPerRow), so cRowsAvail
					// holds rows and cColsAvail columns; CalculateViewSize then takes them in
					// row-width order.
					ComputeLayout(bs.nDockPos, ref size, out cRowsAvail, out cColsAvail, false);
					bs.size = CalculateViewSize(cColsAvail, cRowsAvail);

					// If the best-size grid differs from the cached one, the next paint re-lays
					// out so drawing matches the size the bar was given.
					if (cRowsAvail != lastItemsPerColumn || cColsAvail != lastItemsPerRow)
						flagsReset |= TrackMode.LayoutPending;
					break;
				}

				case BarEvent.PrepareGraphics:
					// Returns 0 for every event, whether handled or not.
					if (ambient != null)
						ambient.PrepareGraphics(param as IGraphicsEx);
					break;

				default:
					break;
			}

			return 0;
		}

		
		/// <summary>Virtual for own painting.</summary>
		/// <param name="paint">The item that is being painted.</param>
		/// <param name="paintInfo">The paint information.</param>
		/// <returns>The result of drawing the contents.</returns>
		protected override bool PaintClient(PaintBar paint, ref PaintInfo paintInfo) {
			IGraphicsEx gx;
			Rectangle rectangle;
			bool print;

			gx = paintInfo.gx;
			print = (paint & PaintBar.Printing) != 0;
			// The client rectangle is passed by ref, so layout may adjust it before DrawContents
			// uses it; rMain feeds the scale update in DoContentsLayout.
			rectangle = paintInfo.rClient;

			// Layout is redone only when LayoutPending is set and this is a real paint, so
			// hit-test and measure passes reuse the cached grid.
			if (((flagsReset & TrackMode.LayoutPending) != 0) && ((paint & PaintBar.Paint) != 0))
				DoContentsLayout(gx, ref rectangle, print, ref paintInfo.rMain);

			return DrawContents(gx, rectangle);
		}


		/// <summary>
		/// Return the size of the contents and their layout.
		/// </summary>
		/// <param name="gx"></param>
		/// <param name="r"></param>
		/// <param name="layout"></param>
		/// <returns></returns>
		protected override Size GetCompactDisplaySizeAndLayout(IGraphicsEx gx, 
			Rectangle r, out ContentLayout layout) {
			// Lays out on demand with the given rectangle, then reports the cached grid's size and
			// the current content layout to the base bar.
			if ((flagsReset & TrackMode.LayoutPending) != 0) {
				DoContentsLayout(gx, ref r, false);
			}

			layout = contentLayout;
			return CalculateViewSize(lastItemsPerRow, lastItemsPerColumn);
		}

		/// <summary>
		/// Example with a one-to-one scale, margins 5 and 7, itemWidth 80, itemHeight 26 and
		/// itemSpace 13: two per row and three per column give 2*80+10+1 = 171 wide and
		/// 3*26+14-13+1 = 80 high.
		/// </summary>
		private Size CalculateViewSize(int itemsPerRow, int itemsPerColumn) {
			//return compact layout
			int marginXEx = ambient.ScaleInfo.LogicalToPhysical(marginX * 2);
			int marginYEx = ambient.ScaleInfo.LogicalToPhysical(marginY * 2);

			return new Size(
				itemsPerRow * itemWidth + marginXEx + 1,
				itemsPerColumn * itemHeight + marginYEx - itemSpace + 1);
		}

		bool IDockableBarMouse.OnMouseDown(MouseEventArgs e) {
			return false;
		}
		bool IDockableBarMouse.OnMouseMove(MouseEventArgs e) {
			// Moves and clicks are passed to the highlight object with this box as the source;
			// every handler here returns false.
			highlight.HandleMouseMove(e, this);
			return false;
		}
		bool IDockableBarMouse.OnMouseUp(MouseEventArgs e) {
			highlight.HandleMouseClick(e, this);
			return false;
		}		
		void IDockableBarMouse.OnMouseLeave() {
			highlight.NotifyMouseLeave(this);
		}
		void IDockableBarMouse.OnMouseEnter() {
			highlight.NotifyMouseEnter(this);
		}
		void IDockableBarMouse.OnMouseHover() {
			highlight.NotifyMouseHover(this);
		}
		void IDockableBarMouse.OnCancel() {}
		/// <summary>
		/// Maps the point to an item with IsPointWithin and lets the owning collection fill the
		/// highlight arguments for that index.
		/// </summary>
		bool IHighlightSource.IsHighlight(Chart chart, Point p, HighlightEventArgs e) {
			ILegendItemCollection legendItems;
			ILegendBoxItem item;
			int index;

			if (!IsPointWithin(p, out legendItems, out item, out index))
				return false;

			return legendItems.GetHighlightArgs(chart, index, e);
		}

		void IHighlightSource.ResetMouse() {
			ResetMouseEventArgs();
		}

		void IHighlightListener.OnHighlightChanged(object sender, HighlightEventArgs e) {
			// A global change only updates the highlight mode; any other change that is not a
			// transition repaints the box, and transitions are ignored.
			HighlightModes mode = e.Mode;
			if ((mode & HighlightModes.GlobalChange) != 0)
				highlight.SetMode(mode);
			else if ((mode & HighlightModes.Transition) == 0)
				Repaint();
		}

		void IUIObjPaint.GetPaintLocation(out Object target, out Rectangle bounds) {
			target = Control;
			bounds = PaintRectangle;
		}

		/// <summary>
		/// Locate hit test element.
		/// </summary>
		/// <param name="x">X coordinate</param>
		/// <param name="y">Y coordinate</param>
		/// <returns>This object; its context data holds the item index, or null if no item was hit.</returns>
		IHitTestElement IHitTest.HitTest(int x, int y) {
			ILegendItemCollection legends;
			ILegendBoxItem item;
			int index;

			// spi is cleared first so a miss reports HitType.None; a hit stores the item index as
			// the first part of a SeriesPointIndex.
			spi = null;
			if (IsPointWithin(new Point(x, y), out legends, out item, out index))
				spi = new SeriesPointIndex(index, 0);

			return this;
		}

		HitType IHitTestElement.HitType { get { return spi == null ? HitType.None : HitType.LegendBox; } }
		object IHitTestElement.ContextData { get { return spi; } }
		/// <summary>
		/// The dock command is found by adding the current dock value to ToolLeft, so the command
		/// for the present dock side is shown checked before the menu id is returned.
		/// </summary>
		int IUIObject.GetCommandMenu() {
			// The command menu id.
			CommandId commandId = CommandId.ToolLeft + (int)this.Dock;
			ICommand command = ambient.GetCommand(commandId);
			command.Checked = true;
			return 99;
		}

		void IUIObject.OnCommandEvent(Object source, CommandsEventArgs e, ref bool handled) {
			// Handle our commands here
			switch ((CommandId)e.nID) {
				case CommandId.Font: // Font
					// The font dialog result replaces Font, which also recalculates the frame
					// layout.
					Font = AdornmentPainter.HandleFontDialog(Font, ref handled);
					break;
				case CommandId.ToolLeft: // Docking
					// Docking commands carry the chosen dock side in nID2.
					Dock = (DockArea)e.nID2;
					break;
			}

			return;
		}

		string IUIObject.GetString(UIString uiString) {
			if (uiString == UIString.Identity)
				return GetId();
			return null;
		}

		Object IUIObject.GetValue(UIValue uiValue) {
			return null;
		}

		bool IUIObject.MouseTrack(int x, int y) {
			return false;
		}

		bool DrawContents(IGraphicsEx gx, Rectangle r) {
			// With an empty grid nothing is drawn and rectangleContents is left as it was.
			if (lastItemsPerColumn == 0 || lastItemsPerRow == 0)
				return true;

			Rectangle rItems = r;
			ScaleInfoBase scaleInfo = ambient.ScaleInfo;
			int marginXEx = scaleInfo.LogicalToPhysical(marginX);
			int marginYEx = scaleInfo.LogicalToPhysical(marginY);

			// Example: a 200 by 100 client with margins 5 and 7 at a one-to-one scale leaves a 190
			// by 86 inner rectangle.
			r.Inflate(-marginXEx, -marginYEx);
			// Saved for IsPointWithin, which maps pointer positions against this same rectangle.
			rectangleContents = r;
			SeriesPaintMark paint = new SeriesPaintMark(ambient as Chart, gx);
			paint.AttributesGlobal.markerSize = (short)markerSize;

			// Both rectangles start at the inner top-left with zero size; DisplayLegendRows sets
			// their width and height per item.
			Rectangle textRect = Rectangle.Empty;
			Rectangle keyRect = textRect;
			textRect.X = keyRect.X = r.X;
			textRect.Y = keyRect.Y = r.Y;

			// Do layout
			int cellWidth, cellHeight;

			ComputeCellSize(r, out cellWidth, out cellHeight);

			DrawTextStyles style = DrawTextStyles.None;

			if ((this.style & LegendBoxStyles.Wordbreak) != 0)
				style |= DrawTextStyles.WordBreak;
			else
				style |= DrawTextStyles.SingleLine;

			// In Spread layout, single-line text is centred in the taller cell: a 40-pixel cell
			// with itemHeight 26 moves the text down by 7.
			if (contentLayout == ContentLayout.Spread && (this.style & LegendBoxStyles.Wordbreak) == 0)
				textRect.Y += (cellHeight - itemHeight) / 2;

			// Left-to-right text starts after the marker column; right-to-left text starts at the
			// left edge and its marker is drawn to the right of it.
			if (!IsRightToLeft)
				textRect.X += markerSpace;

			// Row and column are shared across collections by ref, so each collection continues in
			// the grid where the previous one stopped.
			int row = 0;
			int column = 0;

			//Draw all legends
			foreach (ILegendItemCollection legend in CreateItemList()) {
				DisplayLegendRows(
					paint,
					legend,
					r,
					ref textRect,
					ref keyRect,
					ref row,
					ref column,
					cellWidth,
					cellHeight,
					style,
					ref rItems);
			}

			paint.ReleaseResources();
			return false;
		}


		/// <summary>
		/// Draws one collection's items into the shared grid, advancing the position after each
		/// drawn label; in detecting mode it fills text bounds instead of drawing and returns true
		/// once DetectCheck reports a hit.
		/// </summary>
		bool DisplayLegendRows(
			SeriesPaintMark paint,
			ILegendItemCollection legend,
			Rectangle r,
			ref Rectangle textRect,
			ref Rectangle keyRect,
			ref int row,
			ref int column,
			int cellWidth,
			int cellHeight,
			DrawTextStyles style,
			ref Rectangle rItems
			) {
			// Variables
			bool b = false;
			bool drawLines = false;
			int lineHeight = 0;
			int bottom = rItems.Bottom;
			Color legendColor, color;
			Size size;
			StringAlignment textAlignment;
			StringAlignment textVert;
			string s, key;
			Font font = Font, fontBase = font;
			bool fontCreated = false;
			bool inverted = false;
			ILegendBoxItem legendBoxItem;
			int index;

			// Monochrome charts force black text; otherwise TextColor is used.
			if (paint.IsStyle(ChartStyles.Monochrome))
				legendColor = Color.Black;
			else
				legendColor = TextColor;

			// Collection-level attributes can override colour, font and order; a font created here
			// becomes fontBase and is disposed on every exit path.
			if (itemAttributes != null) {
				LegendItemAttributes attributes = itemAttributes.GetItem((ILegendBoxItemCollection)legend);
				if (attributes != null) {
					SetupAttributes(attributes, ref legendColor, ref font);
					if (font != fontBase) {
						fontCreated = true;
						fontBase = font;
					}
					inverted = attributes.Inverted;
				}
			}

			// Initialize DrawText
			textAlignment = IsRightToLeft ? StringAlignment.Far : StringAlignment.Near;
			textVert = StringAlignment.Near;
			paint.PrepareDrawing(false);
			// When the collection asks for lines, markers are drawn with a line one cell high.
			legend.BeforeLoop(paint, inverted, true, ref drawLines);
			if (drawLines)
				lineHeight = cellHeight;

			// The first row's height is clipped to the space left above the bottom edge.
			textRect.Height = Math.Min(cellHeight, bottom - textRect.Y);
			// With HidePartial, a collection whose first row does not fit, ignoring the trailing
			// spacing, is skipped entirely, though BeforeLoop is still paired with AfterLoop.
			if ((this.style & LegendBoxStyles.HidePartial) != 0 && textRect.Y + cellHeight - itemSpace > bottom) {
				legend.AfterLoop(paint);
				paint.ReleaseResources();
				if (fontCreated)
					fontBase.Dispose();
				return b;
			}

			DrawText drawTextX = new DrawText(legendColor, textAlignment, textVert, style),
				drawText = new DrawText(legendColor, StringAlignment.Near, StringAlignment.Near);

			paint.m_flags |= PaintMarkFlags.NoHighlightAttr;

			IGraphicsEx gx = paint.m_gx;
			while (legend.NextItem(paint, false, out key, out s, out legendBoxItem, out index)) {
				// Empty labels are skipped without taking a cell, matching DetermineLabels and
				// IsPointWithin.
				if (string.IsNullOrEmpty(s))
					continue;

				if (textRect.Y > r.Bottom)
					break;

				color = legendColor;
				if (itemAttributes != null) {
					// Items hidden by their own attributes are skipped without taking a cell; a
					// per-item font replaces the current one and is disposed after drawing.
					LegendItemAttributes lia = itemAttributes.GetItem((ILegendBoxItemCollection)legend, index);
					if (lia != null) {
						if (!lia.Visible)
							continue;
						SetupAttributes(lia, ref color, ref font);
					}
				}

				// Left-aligned text gets the cell width minus the marker column, clipped to the
				// right edge; right-aligned text takes the marker column out of the clipped width.
				// Both add 1 pixel.
				if (textAlignment != StringAlignment.Far)
					textRect.Width = Math.Min(cellWidth - markerSpace, r.Right - textRect.X) + 1;
				else
					textRect.Width = Math.Min(cellWidth, r.Right - textRect.X) - markerSpace + 1;

				if (paint.m_highlightState == HighlightState.Dimmed)
					color = paint.DimmedColor(color);

				// Draw Text
				if (!paint.m_bDetecting)
					drawTextX.DrawString(gx, font, s, ref textRect, color);
				else {
					size = gx.MeasureString(s, font).ToSize();
					Rectangle rectFill = AdornmentPainter.AlignRectangle(
						ref textRect,
						ref size,
						textAlignment,
						textVert,
						false,
						(textAlignment == StringAlignment.Far));
					gx.FillRectangle(paint.m_brushFill, rectFill);
				}

				if (legend.HasKeyLegends) {
					// The colon goes on the side facing the text: after the key for left
					// alignment, before it for right alignment.
					if (textAlignment != StringAlignment.Far)
						key += ":";
					else
						key = ":" + key;

					if (textAlignment != StringAlignment.Far) {
						// Example: text at x 60, markerSpace 30 and charWidth 8 put the key at x
						// 32 in the marker column.
						keyRect.X = textRect.Left - markerSpace + charWidth / 4;
						keyRect.Width = Math.Min(markerSpace, r.Right - keyRect.X) - 1;
					} else {
						keyRect.X = textRect.Right + charWidth;
						keyRect.Width = Math.Min(markerSpace, r.Right - keyRect.X) - 1 - charWidth / 4;
					}

					if (!paint.m_bDetecting)
						drawText.DrawString(gx, font, key, ref keyRect, color);
					else {
						size = gx.MeasureString(key, font).ToSize();
						Rectangle rectFill = AdornmentPainter.AlignRectangle(
							ref keyRect,
							ref size,
							StringAlignment.Near,
							StringAlignment.Near,
							false,
							(textAlignment == StringAlignment.Far));
						gx.FillRectangle(paint.m_brushFill, rectFill);
					}
				}
				else if ((this.style & LegendBoxStyles.NoColor) == 0) {
					int markerX;
					if (textAlignment != StringAlignment.Far)
						markerX = textRect.X - (markerSpace + charWidth / 2) / 2;
					else
						markerX = Math.Max(textRect.Right + charWidth, r.X) + markerSize - charWidth / 4;
					int markerY = textRect.Y + markerSize;
					paint.DrawSeriesMarker(markerX, markerY, markerSize, lineHeight, legend.DrawLine(paint));
				}

				// The per-item font is released and the collection-level font restored before the
				// next item.
				if (font != fontBase) {
					font.Dispose();
					font = fontBase;
				}

				// A detection hit stops the loop so the caller learns which item lies under the
				// point.
				if (paint.m_bDetecting && paint.DetectCheck()) {
					b = true;
					break;
				}

				// Move across
				column++;
				// Items fill a row left to right; reaching lastItemsPerRow wraps to the start of
				// the next row.
				if (column < lastItemsPerRow) {
					textRect.X += cellWidth;
					continue;
				}

				// Move to the next row
				textRect.X = r.X;
				if (textAlignment != StringAlignment.Far)
					textRect.X += markerSpace;
				textRect.Y += cellHeight;
				// With HidePartial, drawing stops before a row whose bottom, minus the spacing,
				// would pass the bottom edge.
				if ((this.style & LegendBoxStyles.HidePartial) != 0 && textRect.Bottom - itemSpace > bottom)
					break;

				textRect.Height = Math.Min(cellHeight, bottom - textRect.Y);
				keyRect.Y = textRect.Y;
				keyRect.Height = textRect.Height;
				column = 0;
				row++;
				// Drawing stops once the cached number of rows has been filled.
				if (row >= lastItemsPerColumn)
					break;
			}
			// AfterLoop pairs with BeforeLoop; the helpers created here are released before
			// returning.
			legend.AfterLoop(paint);
			paint.ReleaseResources();
			drawTextX.Dispose();
			drawText.Dispose();
			if (fontCreated)
				fontBase.Dispose();
			gx.CurrentObject = null;
			return b;
		}

		/// <summary>
		/// Layout without a main rectangle passes an empty one to the full overload.
		/// </summary>
		private void DoContentsLayout(IGraphicsEx gx, ref Rectangle rectangle, bool 
			printingMode) {
			Rectangle rectangleMain = Rectangle.Empty;
			DoContentsLayout(gx, ref rectangle, printingMode, ref rectangleMain);
		}

		private void DoContentsLayout(IGraphicsEx gx, ref Rectangle rectangle, bool 
			printingMode, ref Rectangle rectangleMain) {
			// Without an ambient nothing is measured and the cached grid stays as it was.
			if (ambient == null)
				return;

			ambient.UpdateScaleInfo(gx, printingMode, rectangleMain);
			ScaleInfoBase scaleInfo = ambient.ScaleInfo;
			// The pending bit is cleared before measuring, so a change made during layout can mark
			// it again.
			flagsReset &= ~TrackMode.LayoutPending;

			bool ownGraphics = false;
			// When no graphics is supplied, one is created and disposed here.
			if (gx == null) {
				gx = CreateGraphics();
				ownGraphics = true;
			}

			// An empty rectangle falls back to the bar's DisplayRectangle.
			Rectangle r = rectangle.IsEmpty ? DisplayRectangle : rectangle;
			int marginXEx = scaleInfo.LogicalToPhysical(MarginX * 2);
			int marginYEx = scaleInfo.LogicalToPhysical(MarginY * 2);
			Size sizeAvail = new Size(r.Width - marginXEx, r.Height - marginYEx);

			Font font = Font;
			// Example: a font height of 14 sets itemHeight and itemSpace to 14 and the marker size
			// to 7; itemHeight may then grow to the tallest collection.
			int fontHeight = (int)gx.GetFontHeight(font);
			itemHeight = itemSpace = fontHeight;
			markerSize = fontHeight / 2;
			Size sizeChar = gx.MeasureString("o", font).ToSize();
			charWidth = Math.Max(sizeChar.Width, 8);

			// The accumulators are reset because DoSingleContentLayout only ever raises them.
			labelCount = 0;
			itemWidth = 0;
			markerSpace = 0;
			foreach (ILegendItemCollection legend in CreateItemList())
				DoSingleContentLayout(legend, gx, printingMode);

			// Final cell size: the widest text plus the marker column, and the tallest text plus
			// one row of spacing.
			itemWidth += markerSpace;
			itemHeight += itemSpace;
			// spaceRequired is true so the cached grid is capped to what fits in the available
			// size.
			ComputeLayout(Dock, ref sizeAvail, out lastItemsPerColumn, out lastItemsPerRow, true);

			if (ownGraphics)
				((IDisposable)gx).Dispose();
		}

		void DoSingleContentLayout(ILegendItemCollection legend, IGraphicsEx gx,
			bool printingMode) {
			// Variables
			bool physical;
			int itemCount,
				columnWidth,
				keyWidth,
				markerWidth;
			Font font;
			Size sizeExt, sizeKey;
			ScaleInfoBase scaleInfo;

			// A collection with no visible labels adds nothing to the count or the sizes.
			itemCount = DetermineLabels(legend);
			if (itemCount == 0)
				return;

			font = Font;
			sizeExt = legend.GetTextExtent(gx, font, out physical, out sizeKey);
			columnWidth = sizeExt.Width;
			keyWidth = 0;
			if (legend.HasKeyLegends)
				keyWidth = sizeKey.Width + charWidth;

			// When printing, extents the collection did not report as physical are converted from
			// logical units.
			if (printingMode && !physical) {
				scaleInfo = ambient.ScaleInfo;
				columnWidth = scaleInfo.LogicalToPhysical(columnWidth);
				keyWidth = scaleInfo.LogicalToPhysical(keyWidth);
			}

			// Horizontal docks add one character of gap between columns.
			if (IsHorizontal)
				columnWidth += charWidth;

			// The marker column is the key width or three marker sizes, plus half a character:
			// marker size 7 and charWidth 8 give 25.
			if (legend.HasKeyLegends)
				markerWidth = keyWidth;
			else
				markerWidth = markerSize * 3;

			// add margins
			markerWidth += charWidth / 2;

			labelCount += itemCount;
			this.itemWidth = Math.Max(this.itemWidth, columnWidth);
			this.markerSpace = Math.Max(this.markerSpace, markerWidth);
			this.itemHeight = Math.Max(this.itemHeight, sizeExt.Height);
		}


		/// <summary>
		/// Example for a vertical dock: 10 labels, width 200, itemWidth 80, height 130 with spacing
		/// 13, and itemHeight 26 give 2 columns and 5 rows, so 2 per row and 5 per column.
		/// </summary>
		void ComputeLayout(
			DockArea dock,
			ref Size sizeAvail,
			out int itemsPerColumn,
			out int itemsPerRow,
			bool spaceRequired
			) {
			// With no labels the grid is empty, which makes drawing and hit testing return early.
			if (labelCount == 0) {
				itemsPerColumn = itemsPerRow = 0;
				return;
			}

			int height;
			// Without HidePartial one spacing is added back because the last row needs none; with
			// it the margin is added and the external gap removed.
			if ((style & LegendBoxStyles.HidePartial) == 0)
				height = sizeAvail.Height + itemSpace;
			else
				height = sizeAvail.Height + marginY - this.ExternalGap;

			int cxIdeal = Math.Min(labelCount, sizeAvail.Width / itemWidth);
			int cyIdeal = Math.Min(labelCount, height / itemHeight);

			// Vertical docks fill columns first, deriving the column count from how many rows fit;
			// horizontal docks fill rows first, deriving the row count from how many columns fit.
			if (AdornmentPainter.IsVertical(dock)) {
				if (cyIdeal == 0) {
					itemsPerColumn = itemsPerRow = 0;
					return;
				}
				itemsPerRow = (labelCount + cyIdeal - 1) / cyIdeal;
				if (itemsPerRow == 0) {
					itemsPerColumn = 0;
					return;
				}
				// If more columns are needed than fit, the column height is capped at what fits;
				// otherwise the labels are rebalanced evenly over the columns.
				if (itemsPerRow > cxIdeal)
					itemsPerColumn = Math.Min(labelCount, cyIdeal);
				else
					itemsPerColumn = (labelCount + itemsPerRow - 1) / itemsPerRow;
			} else {
				if (cxIdeal == 0) {
					itemsPerColumn = itemsPerRow = 0;
					return;
				}
				itemsPerColumn = (labelCount + cxIdeal - 1) / cxIdeal;
				if (itemsPerColumn == 0) {
					itemsPerRow = 0;
					return;
				}
				if (itemsPerColumn > cyIdeal)
					itemsPerRow = Math.Min(labelCount, cxIdeal);
				else
					itemsPerRow = (labelCount + itemsPerColumn - 1) / itemsPerColumn;
			}

			// Capping to the ideal counts keeps the grid inside the available space; BestSize
			// skips this to let the bar grow.
			if (spaceRequired) {
				itemsPerColumn = Math.Min(itemsPerColumn, cyIdeal);
				itemsPerRow = Math.Min(itemsPerRow, cxIdeal);
			}

			// With word wrapping, or without HidePartial, at least one column is kept so labels
			// narrower than the space are still drawn.
			if (itemsPerRow == 0 && ((style & LegendBoxStyles.Wordbreak) != 0 || (style & LegendBoxStyles.HidePartial) == 0))
				itemsPerRow = 1;
		}


		void ComputeCellSize(
			Rectangle rectangleSize,
			out int cellWidth,
			out int cellHeight
			) {
			// Cells stretch to fill the axis across the dock, or both axes in Spread layout.
			// Example: a vertical dock 190 wide with 2 per row and itemWidth 80 gives cells 95
			// wide.
			cellHeight = itemHeight;
			if (AdornmentPainter.IsHorizontal(Dock) || contentLayout == ContentLayout.Spread)
				cellHeight = Math.Max(cellHeight, rectangleSize.Height / lastItemsPerColumn);

			cellWidth = itemWidth;
			if (AdornmentPainter.IsVertical(Dock) || contentLayout == ContentLayout.Spread)
				cellWidth = Math.Max(cellWidth, rectangleSize.Width / lastItemsPerRow);
		}

		/// <summary>
		/// Gets a value indicating whether the legend text is right to left.
		/// </summary>
		bool IsRightToLeft {
			get {
				// Right-to-left comes from the ambient or from the RightAlign style.
				if (ambient.RightToLeft)
					return true;
				return ((style & LegendBoxStyles.RightAlign) != 0);
			}
		}
		/// <summary>
		/// Collections not shown in the legend, or hidden by their attributes, are left out, and
		/// the rest are sorted by the attribute comparer; layout, drawing and hit testing all use
		/// this list, so they agree on order.
		/// </summary>
		private ICollection CreateItemList() {
			ILegendItemCollection[] legendBoxItems;
			ArrayList legendBoxItemsSorted = new ArrayList();
			legendBoxItems = ambient.LegendBoxItems;
			foreach (ILegendItemCollection ilbi in legendBoxItems) {
				if (!ilbi.ShowInLegend)
					continue; // avoid doing anything for not shown series
				bool visible = true;
				if (itemAttributes != null) {
					LegendItemAttributes item = itemAttributes.GetItem((ILegendBoxItemCollection)ilbi);
					if (item != null && !item.Visible)
						visible = false;
				}
				// Use a ArrayList so the Sort method can be used
				if (visible)
					legendBoxItemsSorted.Add(ilbi);
			}
			if (itemAttributes != null) {
				legendBoxItemsSorted.Sort(this.itemAttributes.CreateComparer());
			}
			return legendBoxItemsSorted;
		}

		int DetermineLabels(
			ILegendItemCollection legend
			) {
			ILabelCollection labels;
			int cLabels;
			LegendItemAttributes item;

			// Example: 5 visible entries with one label hidden by its attributes count as 4; empty
			// labels are skipped because drawing never takes a cell for them.
			cLabels = legend.CountVisible();
			if (itemAttributes == null)
				return cLabels;

			labels = legend.Labels;
			if (labels == null)
				return cLabels;

			for (int li = 0; li < labels.Count; li++) {
				if (string.IsNullOrEmpty(labels[li]))
					continue;
				item = this.itemAttributes.GetItem((ILegendBoxItemCollection)legend, li);
				if (item == null)
					continue;
				if (item.Visible)
					continue;
				cLabels--;
			}

			return cLabels;
		}

		/// Sets the attribute modification
		static void SetupAttributes(LegendItemAttributes attributes, ref Color color, 
			ref Font font) {
			// An empty TextColor keeps the colour passed in, and a FontStyle of -1 keeps the font;
			// any other style creates a new Font, which the caller must dispose.
			if (!attributes.TextColor.IsEmpty)
				color = attributes.TextColor;

			if (attributes.FontStyle != (FontStyle)(-1))
				font = new Font(font,attributes.FontStyle);//Change the style:bold,italic....
		}

		bool IsPointWithin(Point m, out ILegendItemCollection legendItems, out ILegendBoxItem legendBoxItem, out int index) {
			// Variables
			string s;
			string key;
			int col;
			int row;
			int itemIndex;
			int cellWidth;
			int cellHeight;
			legendItems = null;
			legendBoxItem = null;
			index = -1;

			// With no cached grid, no point can hit an item.
			if (lastItemsPerColumn == 0 || lastItemsPerRow == 0)
				return false;

			// If the mouse is even within the plot area
			if (!rectangleContents.Contains(m))
				return false;

			// Cells are computed from the saved inner rectangle, matching what DrawContents used.
			ComputeCellSize(rectangleContents, out cellWidth, out cellHeight);

			col = 0;
			// Example: a point 140 right and 50 below the inner top-left, with 95 by 26 cells and
			// 2 per row, gives column 1, row 1 and item index 3.
			if (lastItemsPerRow > 1)
				col = (m.X - rectangleContents.Left) / cellWidth;
			row = 0;
			if (lastItemsPerColumn > 1)
				row = (m.Y - rectangleContents.Top) / cellHeight;

			// Find out which label it is
			itemIndex = row * lastItemsPerRow + col;

			// Collections are walked in drawing order, subtracting each label count until the
			// index falls inside one of them.
			foreach (ILegendItemCollection legend in CreateItemList()) {
				int count = DetermineLabels(legend);
				if (count > itemIndex) {
					legendItems = legend;
					break;
				}
				itemIndex -= count;
			}

			if (legendItems == null)
				return false;

			bool reverseCheck = false;
			if (this.itemAttributes != null) {
				LegendItemAttributes attributes = this.itemAttributes.GetItem((ILegendBoxItemCollection)legendItems);
				if (attributes != null)
					reverseCheck = attributes.Inverted;
			}

			//Emulate the way the code lays out the legend
			SeriesPaintMark paint = new SeriesPaintMark(ambient as Chart, new GraphicsEx((Graphics)null));
			paint.m_bDetecting = true;
			paint.PrepareDrawing(false);
			bool drawLines = false;
			legendItems.BeforeLoop(paint, reverseCheck, true, ref drawLines);

			while (legendItems.NextItem(paint, false, out key, out s, out legendBoxItem, out index)) {
				if (string.IsNullOrEmpty(s))
					continue;

				// Detect if this legend graph item should be skipped
				if (this.itemAttributes != null) {
					LegendItemAttributes itemAttribute = this.itemAttributes.GetItem((ILegendBoxItemCollection)legendItems, index);
					if (itemAttribute != null && !itemAttribute.Visible)
						continue;
				}

				if (itemIndex == 0)
					break;
				itemIndex--;
			}
			legendItems.AfterLoop(paint);
			paint.ReleaseResources();
			return true;
		}



		#region Default Value Invalidation
		/// <summary>
		/// Gets or sets the layout of the legend box contents.
		/// </summary>
		/// <value>The default value is ContentLayout.Center.</value>
		[EldevexDescriptionAttribute("LegendBox.ContentLayout")]
		[NotifyParentPropertyAttribute(true), DefaultValue(ContentLayout.Center)]
		public ContentLayout ContentLayout {
			get {
				return contentLayout;
			}
			// Spread turns Compact off and every other layout turns it on; layout is marked
			// pending and the bar repaints.
			set {

				// Set value
				contentLayout = value;
				Compact = (contentLayout != ContentLayout.Spread);
				// Set paint flags
				flagsReset |= TrackMode.LayoutPending;
				Repaint();
			}
		}
		#endregion

		/// <summary>
		/// Gets or sets a value indicating whether to show the legend over the plot area only (<see langword="true"/>) 
		/// or over the whole <see cref="Chart"/> (default <see langword="true"/>).
		/// </summary>
		[NotifyParentProperty(true)]
		[EldevexDescriptionAttribute("LegendBox.PlotAreaOnly")]
        [DefaultValue(true)]
		public bool PlotAreaOnly {
			get {
				return base.PlotAreaOnly;
			}
			set {
				base.PlotAreaOnly = value;
			}
		}

		/// <summary>
		/// Shrinks the size of the control to the minimum required to display the series labels.
		/// </summary>
		public void SizeToFit() { 
			// The Dimmed bit asks the next layout for a best size, as AutoSize does.
			State |= TextStyles.Dimmed;
			ambient.Repaint(RepaintFlags.Layout); 
		}

		#region Default Title
		/// <summary>
		/// Returns the name of the legend box.
		/// </summary>
		/// <value>The legend box name.</value>
		public override string ToString() {
			return "Legend Box";
		}
		#endregion Default Title

		#region Default Dock and Border
		/// <summary>
		/// Returns default dock border.
		/// </summary>
		protected override DockBorder DefaultDockBorder {
			get {
				return DockBorder.External;
			}
		}
		/// <summary>
		/// Returns default dock area.
		/// </summary>
		protected override DockArea DefaultDock {
			get {
				return DockArea.Right;
			}
		}
		/// <summary>
		/// Returns the default value for the bar visibility.
		/// </summary>
		protected override bool DefaultVisible {
			get {
				return true;
			}
		}
		#endregion

		[NotifyParentPropertyAttribute(true)]
		/// <summary>
		/// Gets or sets the color value used to display the legend box's text.
		/// </summary>
		/// <value>
		/// The value is taken from the chart's ambient value.
		/// </value>		
		public Color TextColor {
			get {
				// The text colour falls back to the ambient value unless one was set here.
				return ambientColorTextColor.Get(ambient);
			}
			set {
				ambientColorTextColor.Set(value);
				Repaint();
			}
		}

		[Browsable(false)]
		/// <summary>
		/// Gets or sets a value that indicates a font to be used by legend box's control.
		/// </summary>
		/// <value>
		/// The value is taken from the chart's ambient value.
		/// </value>		
		public Font Font {get {return ambientFont.Get(ambient);} set {ambientFont.Set(value);
			// Setting the font recalculates the frame layout, because cell sizes come from font
			// metrics.
			RecalcFrameLayout(true);}}


		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		/// <summary>
		/// Gets or sets drawing flags for the LegendBox.
		/// </summary>
		/// <value>The default value is LegendBoxStyles.ShowMenu.</value>
		public LegendBoxStyles Style {
			get {
				return style;
			}
			set {
				// Setting the style only repaints; HidePartial and Wordbreak, which ComputeLayout
				// reads, take effect at the next layout.
				style = value;
				Repaint();
			}
		}

		/// <summary>
		/// Gets or sets the horizontal size of margins.
		/// </summary>
		/// <value>The default value is 5.</value>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MarginX {
			get {
				return marginX;
			}
			set {
				// Margin changes recalculate the frame layout, because margins enter both the best
				// size and the available space.
				marginX = value;
				RecalcFrameLayout(true);
			}
		}

		/// <summary>
		/// Gets or sets the vertical size of margins.
		/// </summary>
		/// <value>The default value is 7.</value>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MarginY {
			get {
				return marginY;
			}
			set {
				marginY = value;
				RecalcFrameLayout(true);
			}
		}

		/// <summary>
		/// Gets the attributes used when the legend gets a highlight.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public HighlightLegendAttributes Highlight {
			get {
				return highlight;
			}
		}

		/// <summary>
		/// Gets an object that represents custom items for the legend.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public CustomLegendItemCollection CustomItems {
			get {
				// Created on first access with the current ambient, which also makes
				// ShouldSerializeCustomItems return true.
				if (customItems == null)
					customItems = new CustomLegendItemCollection(ambient);
				return customItems;
			}
		}

		/// <summary>
		/// Gets the collection of legend item attributes.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public LegendItemAttributesCollection ItemAttributes {
			get {
				// Created on first access; until then every per-item attribute check is skipped.
				if (itemAttributes == null)
					itemAttributes = new LegendItemAttributesCollection(ambient);
				return itemAttributes;
			}
		}

		/// <summary>
		/// Gets the collection of titles. Titles appear above the legend box.
		/// </summary>
		[EldevexDescriptionAttribute("LegendBox.Titles")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("DravoTec.Designer.CfxCollectionEditor,DravoTec.Designer, Version=7.0.3306.26549", typeof(System.Drawing.Design.UITypeEditor))]
        [NotifyParentProperty(true)]
		public new TitleCollection Titles {
			get {
				return base.Titles;
			}
		}

		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeFont() {
			// The font is persisted only when it was set here rather than taken from the ambient;
			// the text colour follows the same rule.
			return !ambientFont.IsFromAmbient;
		}
		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTextColor() {
			return !ambientColorTextColor.IsFromAmbient;
		}
		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeCustomItems() {
			return customItems != null;
		}
	}
}
