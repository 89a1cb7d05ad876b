/*
 * Routes repaint, layout and invalidation requests from the chart's adornments, frame and drawing
 * surface into one flag-driven dispatcher, RequestRepaint. The chart creates a ChartSurface child
 * in Initialize that does the actual drawing, and many members here forward to that surface rather
 * than to the chart control. RequestRepaint either sends size-change notifications to the legend
 * and data grid when Calculate is set, or repaints the surface, bars and control, and then handles
 * the layout and command-state bits. The class also sets double buffering from style flags and the
 * frame border, hands out shared PointAttributes per gallery, locks and releases highlighting, and
 * answers designer serialization queries.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Internal.Highlight;

namespace DravoTec.NetIEClient
{
	public partial class Chart : Control, IContainerX, IDeserializationCallback, IFrameClient, IAdornmentHost, IDualData, IDataAmbient, IPaintDCHost, IPersistable, IHitTestHandler
	{
		/// <summary>
		/// Uses the ambient color as BackColor, then creates the drawing surface with this chart
		/// passed to its constructor and adds it as a child control.
		/// </summary>
		private void Initialize()
		{
			BackColor = ambientColor.Get(this);
			// UserPaint with Opaque and AllPaintingInWmPaint makes Windows Forms skip erasing the
			// background, so each paint must cover the whole control.
			SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.Selectable | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			dataSource = new ChartSurface(this);
			Controls.Add(dataSource);
		}

		/// <summary>
		/// The remove flag goes to frame.DeleteAll along with the surface. When remove is false,
		/// the surface is then added back to Controls, and that step still runs when frame is null.
		/// </summary>
		private void UpdateControls(bool remove)
		{
			if (frame != null)
				frame.DeleteAll(remove, dataSource);

			if (!remove)
				Controls.Add(dataSource);
		}

		void IAmbientDisplay.ShowContextMenu(Point point, IUIObject item, bool fromKeyboard)
		{
			dataSource.ShowContextMenuAt(point, item, fromKeyboard);
		}
		void IAmbient.SetFocus()
		{
			Focus();
		}

		internal void RequestRepaint(RepaintFlags flags)
		{
			// Flags are passed by reference, so every test below uses whatever MergeRepaintFlags
			// leaves in them.
			MergeRepaintFlags(ref flags);

			// The Option12 bit in internalFlags suppresses all repaint work. It is checked after
			// the merge.
			if ((internalFlags & ImageFlags.Option12) != 0)
				return;

			bool invalidate = (flags & RepaintFlags.Invalidate) != 0;

			// With Calculate set, only size-change notifications go out. The else branch does the
			// ordinary repaint work, and the two are never combined in one call.
			if ((flags & RepaintFlags.Calculate) != 0)
			{
				// For example, Calculate | Legend gives sizeChange 0 and leaves the surface alone.
				// The legend gets SizeChanged with 0, and the data grid is not notified because
				// none of Bars, DataGrid or Invalidate is set.
				int sizeChange = invalidate ? 1 : 0;

				if (dataSource != null && invalidate)
					dataSource.Invalidate(true);

				// The legend is notified when any of Bars, Legend or Invalidate is set. The
				// argument is 1 only when Invalidate asked for invalidation.
				if ((flags & (RepaintFlags.Bars | RepaintFlags.Legend | RepaintFlags.Invalidate)) != 0 && legendBox != null)
					((IDockableBar)legendBox).BarEvent(BarEvent.SizeChanged, sizeChange);

				// This mirrors the legend test, with DataGrid in place of Legend.
				if ((flags & (RepaintFlags.Bars | RepaintFlags.DataGrid | RepaintFlags.Invalidate)) != 0 && dataGrid != null)
					((IDockableBar)dataGrid).BarEvent(BarEvent.SizeChanged, sizeChange);
			}
			else
			{
				// The IgnoreInvalDraw scale flag blocks surface invalidation only in this branch.
				// The Calculate branch invalidates the surface regardless.
				if (invalidate && dataSource != null && (scaleInfo.m_flags & ScaleFlags.IgnoreInvalDraw) == 0)
					dataSource.Invalidate();

				// Invalidate and Bars together send one Repaint event through the frame. In that
				// case the per-bar repaints below are skipped.
				if (invalidate && (flags & RepaintFlags.Bars) != 0)
				{
					if (frame != null)
						frame.SendBarEvent(BarEvent.Repaint, null);
				}
				else
				{
					if ((flags & RepaintFlags.Legend) != 0 && legendBox != null)
						legendBox.Repaint();

					if ((flags & RepaintFlags.DataGrid) != 0 && dataGrid != null)
						dataGrid.Repaint();

					if ((flags & RepaintFlags.ToolBar) != 0 && primaryToolBar != null)
						primaryToolBar.Repaint();

					if ((flags & RepaintFlags.MenuBar) != 0 && secondaryToolBar != null)
						secondaryToolBar.Repaint();
				}

				// Invalidate() without an argument invalidates the chart control but not its
				// children.
				if ((flags & RepaintFlags.RepaintControl) != 0)
					Invalidate();
			}

			// Layout is handled after either branch. Invalidate(true) also invalidates child
			// controls, including the surface, so a Layout-only request from RecalcLayout(false)
			// ends here after the else branch found nothing else to do.
			if ((flags & RepaintFlags.Layout) != 0)
				Invalidate(true);

			// Any of the four command-state bits routes the request on to UpdateCommandStates.
			if ((flags & (RepaintFlags.OptionCommands | RepaintFlags.GalleryCommands | RepaintFlags.View3D | RepaintFlags.AxesCommands)) != 0)
				UpdateCommandStates(flags);
		}

		/// <summary>
		/// Expects frame to be set, since frame.Border is read without a check. With the
		/// DoubleBuffer style on and no border, the control double buffers. With a border, bit 16
		/// of the border's Flags decides.
		/// </summary>
		private void ApplyDoubleBufferStyle()
		{
			bool doubleBuffer;

			if ((styleFlags & ChartStyles.DoubleBuffer) == 0)
			{
				doubleBuffer = false;
			}
			else
			{
				IAdornment border = frame.Border;

				if (border == null)
					doubleBuffer = true;
				else
					doubleBuffer = ((int)border.Flags & 16) != 0;
			}

			SetStyle(ControlStyles.OptimizedDoubleBuffer, doubleBuffer);
		}

		/// <summary>
		/// The surface double buffers only when DoubleBuffer is set and CacheImage is not. For
		/// example, DoubleBuffer | CacheImage gives the surface false, while the bars still receive
		/// true through the SetDoubleBuffer bar event. The chart control's own style is applied
		/// last.
		/// </summary>
		private void UpdateDoubleBuffer()
		{
			bool doubleBuffer;

			doubleBuffer = (styleFlags & ChartStyles.DoubleBuffer) != 0;

			dataSource.SetControlStyle(ControlStyles.OptimizedDoubleBuffer, doubleBuffer && !this.HasChartStyle(ChartStyles.CacheImage));

			frame.SendBarEvent(BarEvent.SetDoubleBuffer, doubleBuffer);
			this.ApplyDoubleBufferStyle();
		}

		/// <summary>
		/// Returns false unconditionally.
		/// </summary>
		private bool InteractiveImage
		{
			get { return false; }
		}

		/// <summary>
		/// Refreshes the scale and clears the pending layout bits that this call satisfies. It then
		/// lays out the frame with Interactive always set, IgnoreBars when
		/// License2.IsRuntimeAllowed() is true, and FullLayout when requested.
		/// </summary>
		private void UpdateLayout(IGraphicsEx graphics, bool fullLayout)
		{
			LayoutFlag layout;

			scaleInfo.UpdateScale();

			// FullLayout | Layout is the same value IAdornmentHost.RecalcLayout sends for a full
			// layout. Both bits are cleared here because this layout satisfies them.
			scaleInfo.m_pendingUpdates = scaleInfo.m_pendingUpdates & ~(RepaintFlags.FullLayout | RepaintFlags.Layout);

			layout = LayoutFlag.Interactive;

			if (License2.IsRuntimeAllowed())
				layout |= LayoutFlag.IgnoreBars;

			if (fullLayout)
				layout |= LayoutFlag.FullLayout;

			frame.RecalcLayout(graphics, layout);
		}

		/// <summary>
		/// Coordinates come from the surface's client area, not from the chart control's.
		/// </summary>
		private System.Drawing.Rectangle GetClientRectangle()
		{
			return dataSource.ClientRectangle;
		}

		void IAdornmentHost.RecalcLayout(bool fullLayout)
		{
			// A full layout requests FullLayout | Layout. A partial one requests only Layout, which
			// invalidates the control and its children.
			RequestRepaint(fullLayout ? (RepaintFlags.FullLayout | RepaintFlags.Layout) : RepaintFlags.Layout);
		}
		/// <summary>
		/// When layout is true, the flags match those IAdornmentHost.RecalcLayout sends.
		/// </summary>
		void IAdornmentHost.OnAdornmentDirty(bool layout, bool fullLayout)
		{
			if (!layout)
			{
				// Bars | RepaintControl | Invalidate repaints the surface, the bars and the control
				// without a new layout.
				RequestRepaint(RepaintFlags.Bars | RepaintFlags.RepaintControl | RepaintFlags.Invalidate);
				return;
			}

			RequestRepaint(fullLayout ? (RepaintFlags.FullLayout | RepaintFlags.Layout) : RepaintFlags.Layout);
		}

		void IContainerX.Invalidate(System.Drawing.Rectangle rect)
		{
			// Uses the same Option12 suppression as RequestRepaint. Nothing is invalidated and
			// nothing is recorded as pending.
			if ((internalFlags & ImageFlags.Option12) != 0)
				return;

			if (rect.IsEmpty)
				dataSource.Invalidate();
			else
				dataSource.Invalidate(rect);

			// Invalidate is recorded as pending even though the surface was invalidated directly. An
			// empty rectangle invalidates the whole surface.
			scaleInfo.m_pendingUpdates |= RepaintFlags.Invalidate;
		}

		/// <summary>
		/// Redraws the affected gallery element on the surface. The data grid is repainted only
		/// when GalleryCommandHelper reports it visible.
		/// </summary>
		void IDataAmbient.InvalidatePoint(int point, GalleryProp galleryProp, bool selected, bool highlight, int series)
		{
			dataSource.PaintGalleryElements(point, galleryProp, selected, highlight, series);

			if (GalleryCommandHelper.IsBarVisible((IDockableBar)dataGrid))
				dataGrid.Repaint();
		}

		void IDataAmbient.ScrollPlotArea(int amount, bool horizontal, bool repaint)
		{
			dataSource.PaintAxisElements(amount, horizontal, repaint);
		}

		/// <summary>
		/// Gives three outcomes: null when no DataSource is set, the provider's item properties
		/// when a provider exists, and an empty collection when DataSource is set but yields no
		/// provider.
		/// </summary>
		PropertyDescriptorCollection IDataAmbient.CurrentDataSourceColumns
		{
			get
			{
				if (DataSource == null)
					return null;

				IDataProvider provider;
				provider = this.DataSourceSettings.GetDataProvider();

				if (provider != null)
					return provider.GetItemProperties();

				return new PropertyDescriptorCollection(new PropertyDescriptor[0]);
			}
		}
		/// <summary>
		/// Detects a provider for any source object rather than using the configured one. It
		/// returns null instead of an empty collection when none is found.
		/// </summary>
		PropertyDescriptorCollection IDataAmbient.GetDataSourceColumns(object source)
		{
			IDataProvider provider;
			provider = DataSourceSettings.DetectDataProvider(source, this);

			if (provider == null)
				return null;

			return provider.GetItemProperties();
		}

		/// <summary>
		/// Exposes the surface, not the chart control, as the container's window.
		/// </summary>
		object IContainerX.Window
		{
			get { return dataSource; }
		}

		Graphics IContainerX.CreateGraphics()
		{
			if (dataSource != null)
			{
				return dataSource.CreateGraphics();
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// this.CreateGraphics resolves to Control.CreateGraphics, because the explicit IContainerX
		/// implementation above is reachable only through the interface. The wrapped graphics
		/// therefore belongs to the chart, not to the surface.
		/// </summary>
		private IGraphicsEx CreateGraphicsEx()
		{
			return new GraphicsEx(this.CreateGraphics());
		}

		/// <summary>
		/// Gives white once Value9 is set, otherwise the parent's BackColor, or white when there is
		/// no parent. A SecurityException sets Value9, so later reads skip the attempt.
		/// </summary>
		private Color DefaultPageColor
		{
			get
			{
				if ((licenseFlags & PaintFlags.Value9) != 0)
					return Color.White;

				try
				{
					if (Parent != null)
						return Parent.BackColor;

					return Color.White;
				}
				catch (SecurityException)
				{
					licenseFlags |= PaintFlags.Value9;
					return Color.White;
				}
			}
		}

		/// <summary>
		/// Each gallery case creates its instance lazily in a field and returns the same one on
		/// later calls, so a change to a returned object affects every caller. Lines get width 2
		/// with marker size 4. Pie gets a 2-wide border, with BetweenSegments set only in the
		/// variant chosen when series highlighting is not possible. Galleries not listed return
		/// null.
		/// </summary>
		internal static PointAttributes GetPointAttributes(Gallery gallery, object highlightSource)
		{
			switch (gallery)
			{
				case Gallery.Lines:
					if (defaultPointAttributes == null)
					{
						defaultPointAttributes = new PointAttributes();
						defaultPointAttributes.Line.Width = 2;
						defaultPointAttributes.MarkerSize = 4;
					}
					return defaultPointAttributes;

				case Gallery.Bar:
					if (barPointStyle == null)
						barPointStyle = new PointAttributes();
					return barPointStyle;

				case Gallery.Pie:
					bool highlightable = false;
					IHighlightManager highlightManager = highlightSource as IHighlightManager;

					if (highlightManager != null)
						highlightable = highlightManager.CanHighlight(HighlightType.Series, new SeriesPointInfo()) != Highlightable.No;

					if (highlightable)
					{
						if (emptyPointAttributes == null)
						{
							emptyPointAttributes = new PointAttributes();
							emptyPointAttributes.Border.Width = 2;
						}
						return emptyPointAttributes;
					}

					if (areaPointStyle == null)
					{
						areaPointStyle = new PointAttributes();
						areaPointStyle.Border.BetweenSegments = true;
						areaPointStyle.Border.Width = 2;
					}
					return areaPointStyle;
			}

			return null;
		}

		/// <summary>
		/// Does nothing when highlighting is disabled. Otherwise it shows the item as highlighted
		/// with the right button, locks the manager once, records the lock in highlightLocked and
		/// marks the command handler for refresh.
		/// </summary>
		internal void ShowHighlight(IUIObject item)
		{
			IHighlightManager highlight;
			highlight = highlightSettings;

			if (!highlightSettings.Enabled)
				return;

			highlight.ShowHighlightedObject(item, MouseButtons.Right);

			highlightLocked = true;

			highlight.Lock(1);

			commandHandler.PendingRefresh = true;
		}

		/// <summary>
		/// Undoes ShowHighlight only while highlightLocked is set, so a second release without a
		/// new show makes no further Lock(-1) call. The highlight is cleared only when clear is
		/// true.
		/// </summary>
		internal void ReleaseHighlight(bool clear)
		{
			IHighlightManager highlight;

			if (!highlightLocked)
				return;

			highlightLocked = false;

			highlight = highlightSettings;

			highlight.Lock(-1);

			if (clear)
				highlight.ClearHighlight(null);
		}

		/// <summary>
		/// Records the outcome of the UnmanagedCode demand in the Option16 bit and returns the same
		/// value.
		/// </summary>
		internal bool CheckUnmanagedPermission()
		{
			try
			{
				SecurityPermission permission;
				permission = new SecurityPermission(SecurityPermissionFlag.UnmanagedCode);
				permission.Demand();
				internalFlags |= ImageFlags.Option16;
				return true;
			}
			catch (SecurityException)
			{
				internalFlags &= ~ImageFlags.Option16;
				return false;
			}
		}

		/// <summary>
		/// Forwards to FormatLabel with null as the final argument.
		/// </summary>
		internal string GetInfoString(string text, HitType hitType, int x, int y, GetInfoStringFlag flags)
		{
			return FormatLabel(text, hitType, x, y, flags, null);
		}

		internal bool IsDesignMode
		{
			get { return this.DesignMode; }
		}

		internal ChartSurface DrawWindow
		{
			get { return dataSource; }
		}

		/// <summary>
		/// Walks up the parent chain, and the first control reporting Yes or No decides. Any other
		/// value moves to the parent. Yes gives right-aligned RTL reading. No, running out of
		/// parents, or a SecurityException gives no options.
		/// </summary>
		internal MessageBoxOptions GetMessageBoxOptions()
		{
			try
			{
				Control control = this;

				while (control != null)
				{
					RightToLeft rightToLeft;

					rightToLeft = control.RightToLeft;

					if (rightToLeft == RightToLeft.Yes)
						return MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;

					if (rightToLeft == RightToLeft.No)
						return (MessageBoxOptions)0;

					control = control.Parent;
				}
			}
			catch (SecurityException)
			{
			}

			return (MessageBoxOptions)0;
		}
		/// <summary>
		/// Shows an OK-only message with the Hand icon, using the right-to-left options resolved
		/// above.
		/// </summary>
		internal void ShowMessage(string text, string caption)
		{
			MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, GetMessageBoxOptions());
		}

		/// <summary>
		/// Each state passes Calculate, so unless MergeRepaintFlags changes that, the request takes
		/// the size-notification branch of RequestRepaint. Only the Layout state moves the surface
		/// to the rectangle the frame assigned.
		/// </summary>
		void IFrameClient.LayoutClient(BarLayoutEventArgs args, LayoutClientState state)
		{
			switch (state)
			{
				case LayoutClientState.Layout:
					dataSource.SetBounds(args.m_rect.X, args.m_rect.Y, args.m_rect.Width, args.m_rect.Height);
					// RepaintControl | Calculate sends size-change notifications and invalidates the
					// control after the surface is moved.
					RequestRepaint(RepaintFlags.RepaintControl | RepaintFlags.Calculate);

					break;

				case LayoutClientState.PreLayout:
					RequestRepaint(RepaintFlags.Margins | RepaintFlags.Calculate);

					break;

				case LayoutClientState.PreLayoutPaint:
					RequestRepaint(RepaintFlags.Calculate);
					// Calculate is requested before RefreshLayout, which may adjust args.m_rect by
					// reference.
					this.RefreshLayout(args.m_gx, (args.m_flags & LayoutFlag.Print) != 0, ref args.m_rect);

					break;

				case LayoutClientState.LayoutPaint:
					RequestRepaint(RepaintFlags.Calculate);

					break;
			}
		}

		/// <summary>
		/// These ShouldSerialize and Reset methods follow the name-based pattern the Windows Forms
		/// designer uses to decide whether to write a property. EditorBrowsable Never hides them
		/// from IntelliSense.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeGallery() { return globalAttributes.ShouldSerializeGallery(); }
		/// <summary>
		/// Writes gallery attributes only when they exist, implement IPersistable and the current
		/// gallery's enum value is at most 20.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeGalleryAttributes() {
			Gallery gallery = globalAttributes.Gallery;

			if (GalleryAttributes == null)
				return false;

			if (!(GalleryAttributes is IPersistable))
				return false;

			return (int)gallery <= 20;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializePoint() { return pointAttributes != null && pointAttributes.Count != 0; }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTitles() { return titles != null && titles.Count != 0; }
		/// <summary>
		/// A single pane is never written, only two or more.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializePanes() { return panes.Count > 1; }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeConditionalAttributes() { return conditionalAttributes != null && conditionalAttributes.Count != 0; }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeLegendBox() { return legendBox != null; }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeDataGrid() { return dataGrid != null; }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeToolBar() { return primaryToolBar != null; }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeMenuBar() { return secondaryToolBar != null; }

		/// <summary>
		/// Margins are written only when not automatic, and Reset restores them through
		/// margins.Reset.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializePlotAreaMargin() { return margins.Auto == false; }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetPlotAreaMargin() { margins.Reset(); }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeCommands() { return commands != null; }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeExtensions() { return extensions != null; }

		/// <summary>
		/// The palette is written only when Palette.IsCustomPalette reports it as custom.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializePalette() { return Internal.Palette.IsCustomPalette(Palette); }
	}
}
