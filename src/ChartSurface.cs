/*
 * Draws the chart and handles its mouse input. OnPaint renders the chart frame, either directly or
 * through a cached bitmap. The mouse handlers pass each press, move and release first to
 * extensions, then to the chart's events, and then to the object under the cursor that GetObjectAt
 * finds. When nothing is hit, the surface itself acts as the UI object, and its explicit IUIObject
 * and IUIObjectTrack members provide zooming with a reversible dashed frame and crosshair dragging
 * with a coordinate tooltip. Handlers share state through currentUIObject, currentTrackObject and
 * dragType, and repaints go through the chart with the ScaleChanged flag, which OnPaint clears
 * after drawing.
 */
using System;
using System.Drawing;
using System.Security;
using System.Windows.Forms;

using DravoTec.NetIEClient.Internal;
using DravoTec.NetIEClient.Internal.Highlight;
using DravoTec.NetIEClient.Internal.UI;

namespace DravoTec.NetIEClient
{
	/// <summary>
	/// Hit testing falls back to this control itself, so every caller of GetObjectAt gets a
	/// non-null IUIObject whose explicit members are implemented below.
	/// </summary>
	internal sealed class ChartSurface : System.Windows.Forms.Control, IHitTest, IHighlightSource, IElementSource, IPointFormatter, IUIObjectTrack
	{
		private Chart chart;
		private IAmbient ambient;
		private ScaleInfoBase scaleInfo;
		private Rectangle clientRect;
		/// <summary>
		/// Written as a side effect of every GetObjectAt call, including misses; HitType reports it
		/// whenever no drag or zoom is under way.
		/// </summary>
		private HitType hitType;
		/// <summary>
		/// Set in OnMouseDown and cleared at the end of OnMouseUp; click, double-click and the
		/// right-button context menu all read it in between.
		/// </summary>
		private IUIObject currentUIObject;
		/// <summary>
		/// Non-null only between a successful BeginMouseTrack and the left-button release; while
		/// set, new presses are ignored and tooltips, hover highlight and mouse-leave handling are
		/// held back.
		/// </summary>
		private IUIObjectTrack currentTrackObject;
		private BarTooltip toolTips;
		/// <summary>
		/// Set while an extension consumes mouse moves; FormatPoint returns no tooltip text while
		/// it is true.
		/// </summary>
		private bool dragging;
		private TrackMode dragType;
		/// <summary>
		/// Zoom frame in client coordinates. It is kept symmetric around dragStart and clipped to
		/// the chart rectangle.
		/// </summary>
		private Rectangle visibleRect;
		private Point dragStart;
		/// <summary>
		/// Point.Empty means no crosshair is on screen yet, so DrawLineEx has nothing to erase or
		/// draw.
		/// </summary>
		private Point prevPoint;
		/// <summary>
		/// Non-null while the logo animation overlay is showing; the next mouse press ends it.
		/// </summary>
		private LogoAnimator popupMenu;
		/// <summary>
		/// Split tracker found by the last mouse move; when it is set, it replaces the hit object
		/// on the next press.
		/// </summary>
		private PaneSplitTrack paneSplit;
		private HighlightEventHandler highlightEvent;
		private IHighlightManager highlight;
		private Control menuHost;
		private Cursor zoomCursor;
		/// <summary>
		/// Cached rendering of the whole client area, used only when the CacheImage chart style is
		/// on.
		/// </summary>
		private Bitmap bufferGraphics;

		public ChartSurface(Chart chart)
		{
			this.SuspendLayout();

			this.chart = chart;
			this.ambient = (IAmbient) chart;
			this.scaleInfo = this.ambient.ScaleInfo;

			// The control paints its whole surface itself in OnPaint, so the background is not
			// erased first.
			SetStyle(ControlStyles.UserPaint |
							ControlStyles.Opaque |
							ControlStyles.StandardClick |
							ControlStyles.StandardDoubleClick |
							ControlStyles.AllPaintingInWmPaint |
							ControlStyles.OptimizedDoubleBuffer, true);

			// This runs after the call above, so OptimizedDoubleBuffer ends up off; ZoomStart
			// turns it on only while the overlay animates. Selectable is off because OnMouseDown
			// gives focus to the chart instead.
			SetStyle(ControlStyles.Selectable |
							ControlStyles.OptimizedDoubleBuffer, false);

			this.toolTips = new BarTooltip(this, this, 2000, 30000);

			this.highlight = this.chart.Highlight;
			// The subscription makes highlight changes request a repaint through OnHighlight.
			this.ConfigHighlight(true);

			// Loads the icon from a manifest resource found relative to the ChartSurface type.
			this.zoomCursor = new Cursor(typeof(ChartSurface), "Res.ZoomCursor.ico");

			this.ResumeLayout();
		}

		protected override void Dispose(bool disposing)
		{
			// The tooltip is released only on an explicit dispose; the bitmap and cursor are
			// released on either path.
			if (disposing)
			{
				this.toolTips.Dispose();
			}

			if (this.bufferGraphics != null)
			{
				this.bufferGraphics.Dispose();
				this.bufferGraphics = null;
			}

			zoomCursor.Dispose();

			base.Dispose(disposing);
		}

		bool IHighlightSource.IsHighlight(Chart chart, Point pMouse, HighlightEventArgs e)
		{
			// Only hit objects that implement IHighlightObject decide; a miss returns the surface,
			// which gives false here.
			IUIObject hitObject = this.GetObjectAt(pMouse.X, pMouse.Y);

			IHighlightObject highlightObject = hitObject as IHighlightObject;
			if (highlightObject != null)
				return highlightObject.IsHighlight(this.chart, ((IHitTestElement)hitObject).ContextData, e);

			return false;			
		}

		void IHighlightSource.ResetMouse()
		{
			this.ResetMouseEventArgs();
		}

		/// <summary>
		/// The delegate is kept in a field so that disabling removes the same instance that
		/// enabling added.
		/// </summary>
		private void ConfigHighlight(bool enable)
		{
			if (enable)
			{
				if (this.highlightEvent == null)
					this.highlightEvent = new HighlightEventHandler(this.OnHighlight);
					
				this.highlight.Highlighted += this.highlightEvent;
			}
			else
			{
				this.highlight.Highlighted -= this.highlightEvent;
				this.highlightEvent = null;
			}
		}

		private void OnHighlight(object sender, HighlightEventArgs e)
		{
			HighlightModes mode = e.Mode;

			// Transition notifications are ignored; every other highlight change forces a
			// ScaleChanged repaint, which also invalidates the cached bitmap.
			if ((mode & HighlightModes.Transition) != 0)
				return;

			this.OnScaleChanged();
		}

		string IPointFormatter.FormatPoint(Point p)
		{
			//  disable tool tips while we're in drag mode
			//
			if (dragging)
				return null;

			// GetObjectAt never returns null, and the surface's own string is empty. The chart's
			// GetTip handlers may replace the default text, and their final text is returned.
			IUIObject mouseObject = GetObjectAt(p.X, p.Y);

			string defaultTip = mouseObject.GetString(UIString.ToolTip);

			GetTipEventArgs e = new GetTipEventArgs(mouseObject, defaultTip);
			chart.OnGetTip(e);

			return e.Text;
		}

		bool IPointFormatter.IsReady()
		{
			// Tooltips are offered only when the chart enables them and no mouse track is in
			// progress.
			return this.chart.ToolTips && (this.currentTrackObject == null);
		}

		internal void SetHoverStatus(string toolTip)
		{
			// A SecurityException from the tooltip is swallowed, so a denied permission leaves the
			// tooltip as it was instead of breaking mouse handling.
			try
			{
				this.toolTips.ShowTooltip(toolTip);
			}
			catch (SecurityException)
			{					
				// Not allowed to redirect tips
			}
		}

		internal void ClearStatus()
		{
            try
            {
                this.toolTips.HideTooltip();
            }
            catch (SecurityException)
            {
                // Not allowed to redirect tips
			}
		}

		internal void SetTrackStatus(string toolTip)
		{
            try
            {
                this.toolTips.SetTooltipText(toolTip);
            }
            catch (SecurityException)
            {
                // Not allowed to redirect tips
            }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (this.chart.IsSerializing)
				return;

			//  get the client area
			//
			Rectangle rcControl = this.ClientRectangle;

			if (rcControl.Width == 0 || rcControl.Height == 0)
				return;

			// With caching, the chart is rendered into bitmap-backed graphics and copied to the
			// screen. Without it, the chart is drawn straight into the paint graphics.
			bool cacheImage = this.chart.HasChartStyle(ChartStyles.CacheImage);
			IGraphicsEx graphics;

			if (cacheImage)
			{
				if (this.bufferGraphics != null)
				{
					// The cached bitmap is reused only while no scale change is pending and it still
					// has the surface's size (a resize during a paint loses its flag at the end of it).
					if ((this.scaleInfo.m_pendingUpdates & RepaintFlags.ScaleChanged) == 0 && this.bufferGraphics.Size == rcControl.Size)
					{
						//  draw the chart from the buffer bitmap
						//
						e.Graphics.DrawImage(this.bufferGraphics, rcControl.Location);
						// The overlay goes onto the screen graphics after the copy, so it is never
						// baked into the cached bitmap.
						this.DrawPopupMenu(e.Graphics);
						return;
					}

					// A stale or wrongly sized bitmap is released before a new one is made. For
					// example, a resize from 400x300 to 500x300 fails the size check and rebuilds
					// the cache.
					this.bufferGraphics.Dispose();
				}

				//  create the buffer bitmap and draw the chart into it
				//
				this.bufferGraphics = new Bitmap(rcControl.Width, rcControl.Height);
				Graphics realGraphics = Graphics.FromImage(this.bufferGraphics);
				graphics = new GraphicsEx(realGraphics);
			}
			else
			{
				graphics = new GraphicsEx(e.Graphics, false);
			}

			// rcControl is passed by ref, so whatever area the frame leaves after painting is what
			// the scale update and the bitmap copy use.
			PaintBar updated = this.chart.Frame.PaintInClient(graphics, ref rcControl, PaintBar.Repaint | PaintBar.Errors | PaintBar.Border);
			this.ambient.UpdateScaleInfo(graphics, false, rcControl);
			this.chart.BeginPaintBar(updated, graphics);

			if (cacheImage)
				e.Graphics.DrawImage(this.bufferGraphics, rcControl.Location);

			// Clearing the flag only after a full render is what allows the next paint to reuse
			// the cache.
			this.scaleInfo.m_pendingUpdates &= ~RepaintFlags.ScaleChanged;
			this.DrawPopupMenu(e.Graphics);
			((IDisposable)graphics).Dispose();
		}

		protected override void OnResize(System.EventArgs e)
		{
			base.OnResize(e);

			// The client area is trimmed by the border adornment's layout only when the frame has
			// no full border; DisplayRectangle returns the result.
			this.clientRect = this.ClientRectangle;
			IFrame frame = this.chart.Frame;

			if (!frame.FullBorder)
			{
				IAdornment adornment = frame.Border;
				if (adornment != null)
				{
					Rectangle refRect = this.clientRect;
					adornment.RecalcLayout(AdornmentItem.Message, ref this.clientRect, ref refRect, 0);
				}
			}

			// A resize always requests a final repaint with new scales, which also discards the
			// cached bitmap.
			chart.RequestRepaint(RepaintFlags.ScaleChanged | RepaintFlags.Final);
		}

		private void OnScaleChanged()
		{
			this.chart.RequestRepaint(RepaintFlags.ScaleChanged);
		}

		private void DrawPopupMenu(Graphics graphics)
		{
			if (this.popupMenu != null)
			{
				// The chart is first washed with a watermark at 0.4, and the animator then paints
				// over it.
				SeriesPaintMark.DrawWatermark(new GraphicsEx(graphics), this.chart, 0.4f);
				this.popupMenu.Paint(graphics);
			}
		}

		public IUIObject GetObjectAt(int x, int y)
		{
			IUIObject result;
			// A fresh paint mark is made for each query, so results follow the current chart
			// state.
			SeriesPaintMark paintMark = new SeriesPaintMark(this.chart, true, true);

			result = paintMark.HitTest(x, y, out this.hitType);
			if (result == null)
				result = this;

			return result;
		}

		IHitTestElement IHitTest.HitTest(int x, int y)
		{
			return this.GetObjectAt(x, y);
		}

		/// <summary>
		/// Returns true when normal press handling should continue. An active overlay is closed and
		/// the press carries on; a logo gesture starts the overlay and stops the press.
		/// </summary>
		private bool MouseRedirect(System.Windows.Forms.MouseEventArgs e)
		{
			if (this.popupMenu != null)
			{
				this.ZoomEnd();
				return true;
			}

			if (AdornmentPainter.IsLogoGesture(e))
			{
				this.ZoomStart();
				return false;
			}

			return true;
		}

		private void ZoomStart()
		{
			// Double buffering is on only while the overlay animates. ZoomEnd restores it from the
			// chart's DoubleBuffer style, and Refresh repaints at once to remove the overlay.
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			this.popupMenu = new LogoAnimator(this, this.ambient, 2, 30000);
			Invalidate();
		}

		private void ZoomEnd()
		{
			this.popupMenu.Dispose();
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, (this.chart.ExtraStyle & ChartStyles.DoubleBuffer) != 0);
			this.popupMenu = null;
			Refresh();
		}

		internal void ResetTracking()
		{
			this.RestoreCursor();
			this.dragging = false;
			this.dragType = TrackMode.None;
			this.currentTrackObject = null;
		}

		internal IUIObject ResolveActiveObject()
		{
			if (this.currentUIObject != null)
				return this.currentUIObject;

			return this;
		}

		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseDown(e);

			// When this check reports true, the upgrade dialog is shown and the press goes no
			// further.
			if (this.chart.License.IsRuntimeAllowed())
			{
				DevStudioLogoAdornment.ShowUpgradeDialog(this.chart);
				return;
			}

			// A press during an active track is ignored, so the track ends only on the left-button
			// release.
			if (this.currentTrackObject != null)
				return;

			this.chart.Focus();

			// Extensions, then the chart's MouseDown event, each get the chance to consume the
			// press before any object tracks it.
			if (!this.MouseRedirect(e))
				return;

			if (this.chart.ShouldSerializeExtensions())
			{
				if (this.chart.Extensions.InvokeMatchingMethods(StepKind.Step2, IMouseXMethod.MouseDown, new object[] { e }))
					return;
			}

			IUIObject mouseObject = this.GetObjectAt(e.X, e.Y);
					
			HitTestEventArgs he = new HitTestEventArgs(e, this, mouseObject);
			int clicks = AdornmentPainter.GetClickCount(e);
			this.chart.OnMouseDown(he);
			if (he.Handled)
				return;

			// Any existing highlight is released before the new press is recorded.
			this.chart.ReleaseHighlight(false);

			// A split bar found by the last mouse move takes over the press, so a drag resizes the
			// panes.
			if (this.paneSplit != null)
				mouseObject = this.paneSplit;

			this.currentUIObject = mouseObject;
			this.currentTrackObject = null;

			// Only a single left click starts tracking; right clicks still record the object for
			// the context menu on release.
			if (e.Button != MouseButtons.Left || clicks != 1)
				return;

			if (this.chart.Zoom || this.chart.Crosshairs)
			{
				// In zoom or crosshair mode, a hit object that won't track itself yields to the
				// surface, and the highlight is cleared.
				if (!mouseObject.MouseTrack(e.X, e.Y))
				{
					this.highlight.ClearHighlight(null);
					this.currentUIObject = this;
				}
			}

			if (this.currentUIObject.MouseTrack(e.X, e.Y))
			{
				// Any object whose MouseTrack returns true must also implement IUIObjectTrack for
				// this cast. The direction it returns selects the cursor.
				this.currentTrackObject = (IUIObjectTrack)this.currentUIObject;
				this.OnTrack(this.currentTrackObject.BeginMouseTrack(e.X, e.Y));
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			// While tracking, releases of other buttons are ignored so they can't end the track.
			if (this.currentTrackObject != null && e.Button != MouseButtons.Left)
				return;

			if (this.chart.ShouldSerializeExtensions())
			{
				if (this.chart.Extensions.InvokeMatchingMethods(StepKind.Step2, IMouseXMethod.MouseUp, new object[] { e }))
					return;
			}

			this.dragging = false;
			HitTestEventArgs he = new HitTestEventArgs(e, this, this.currentUIObject);
			this.chart.OnMouseUp(he);
			if (he.Handled)
				return;

			if (this.currentUIObject == null)
				return;

			// Left releases clear the highlight and tell the highlight manager to ignore this
			// source.
			if (e.Button == MouseButtons.Left && this.highlight != null)
			{
				this.highlight.ClearHighlight(null);
				this.highlight.Ignore(this);
			}

			if (e.Button == MouseButtons.Right)
			{
				this.ShowContextMenuAt(new Point(e.X, e.Y), this.currentUIObject, false);
			}
			else if (this.currentTrackObject != null)
			{
				this.currentTrackObject.EndMouseTrack(e.X, e.Y);
				this.RestoreCursor();
				this.currentTrackObject = null;
			}
			else if (((ILinkHost)this.ambient).HasUrls)
			{
				// A URL is processed only when links exist and the pressed object carries one; the
				// surface's GetValue never returns a link.
				if (this.currentUIObject.GetValue(UIValue.Link) != null)
					this.chart.OnProcessUrl(this.currentUIObject);
			}

			// Clearing here means a release without a recorded press returns early at the null
			// check above.
			this.currentUIObject = null;
		}

		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseMove(e);

			if (this.chart.ShouldSerializeExtensions())
			{
				if (this.chart.Extensions.InvokeMatchingMethods(StepKind.Step2, IMouseXMethod.MouseMove, new object[] { e }))
				{
					// An extension consuming the move counts as dragging, which holds back tooltip
					// text.
					this.dragging = true;
					return;
				}
			}

			this.dragging = false;
			// The chart event receives the tracked object rather than the object under the cursor.
			HitTestEventArgs he = new HitTestEventArgs(e, this, this.currentTrackObject);
			this.chart.OnMouseMove(he);
			if (he.Handled)
				return;

			if (this.currentTrackObject != null)
			{
				this.currentTrackObject.MouseTracking(e.X, e.Y);
				return;
			}

			// A move that dismisses a tooltip goes no further.
			if (this.toolTips.DismissTooltip())
				return;

			if (this.highlight != null)
				this.highlight.OnMouseMove(e.X, e.Y, this);

			if (this.chart.IsChangeAllowed(AllowChanges.ResizePanes))
			{
				// The split tracker is recreated on every move, and the previous split cursor is
				// reset first.
				if (this.paneSplit != null)
					this.RestoreCursor();

				this.paneSplit = this.chart.Panes.CreatePaneTrack(e.X, e.Y);

				if (this.paneSplit != null)
				{
					this.ShowSplitCursor();
					return;
				}
			}

			// Only check link if there's remote site
			if (!((ILinkHost)this.ambient).HasUrls)
				return;

			IUIObject mouseObject = this.GetObjectAt(e.X, e.Y);
			ILink ilink = null;

			// The surface itself never carries a link, and a link without a final URL counts as
			// none.
			if (mouseObject != this)
			{
				ilink = mouseObject.GetValue(UIValue.Link) as ILink;
				if (ilink != null && ilink.FinalUrl == null)
					ilink = null;
			}

			if (ilink == null)
			{
				this.chart.SendLinkToHost(null);
				this.RestoreCursor();
			}
			else
			{
				this.ShowHandCursor();
				this.chart.SendLinkToHost(ilink);
			}
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick (e);

			chart.OnMouseClick(new HitTestEventArgs(e, this, this.currentUIObject));
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick (e);

			chart.OnMouseDoubleClick(new HitTestEventArgs(e, this, this.currentUIObject));
		}

		HitType IHitTestElement.HitType
		{
			get
			{
				// During an active drag or zoom, that mode wins over the last hit type.
				switch (this.dragType)
				{
					case TrackMode.Drag:
						return HitType.Drag;
					case TrackMode.Zoom:
						return HitType.Zoom;
				}

				return this.hitType;
			}
		}

		object IHitTestElement.ContextData
		{
			get
			{
				return null; 
			}
		}

		int IUIObject.GetCommandMenu()
		{
			// The EditTitle command is enabled only when title changes are allowed and the chart
			// either has no titles or its first title is not rich text.
			ICommand titleCommand = this.ambient.GetCommand(CommandId.EditTitle);
            if (chart.IsChangeAllowed(AllowChanges.Titles))
            {
                if (this.chart.Titles.Count == 0)
                    titleCommand.Enabled = true;
                else
                    titleCommand.Enabled = !this.chart.Titles[0].RichText;
            }
            else
                titleCommand.Enabled = false;

			// ShowContextMenuAt treats -1 as no menu; any other value is passed on to
			// ShowCommandMenu.
			return 34;			
		}

		void IUIObject.OnCommandEvent(object sender, CommandsEventArgs e, ref bool cancelDefault)
		{
		}

		string IUIObject.GetString(UIString stringId)
		{
			return string.Empty;
		}

		object IUIObject.GetValue(UIValue valueId)
		{
			// Only background and text colors are answered; every other id, including Link, yields
			// null.
			switch (valueId)
			{
				case UIValue.BackColor:
					return this.chart.BackColor;
				case UIValue.TextColor:
					return Color.Black;          
			}

			return null;
		}

		bool IUIObject.MouseTrack(int x, int y)
		{
			// Zoom tracking starts only inside the chart rectangle. For example, with zoom on and
			// crosshairs off, a press outside it returns false and nothing tracks.
			if (this.chart.Zoom && this.ambient.ScaleInfo.m_rcChart.Contains(x, y))
				return true;

			return this.chart.Crosshairs;
		}

		UITrackDirection IUIObjectTrack.BeginMouseTrack(int x, int y)
		{
			// The frame starts with zero size at the press point, and prevPoint starts empty so no
			// crosshair is drawn before the first move.
			this.dragStart = new Point(x, y);
			this.visibleRect = new Rectangle(x, y, 0, 0);

			// Zoom takes precedence; without it, the track is a crosshair drag.
			this.dragType = this.chart.Zoom ? TrackMode.Zoom : TrackMode.Drag;
			this.prevPoint = Point.Empty;

			if (this.dragType == TrackMode.Zoom)
				this.ShowZoomCursor();

			// Returning None makes OnTrack leave the cursor alone, so the zoom cursor set above
			// stays.
			return UITrackDirection.None;
		}

		void IUIObjectTrack.MouseTracking(int x, int y)
		{
			this.ClearStatus();

			// Cross hair hiding
			//
			this.DrawLine();

			int width = Math.Abs(this.dragStart.X - x);
			int height = Math.Abs(this.dragStart.Y - y);

			// With Shift held, the frame becomes square on the smaller side. For example, a start
			// of (100,100) and a mouse at (130,110) give 30 by 10, which becomes 10 by 10 and the
			// rectangle (90,90,20,20).
			if ((ModifierKeys & Keys.Shift) != 0)
			{
				if (width >= height)
					width = height;
				else
					height = width;
			}

			this.visibleRect = new Rectangle(this.dragStart.X - width, this.dragStart.Y - height, width * 2, height * 2);
			this.visibleRect.Intersect((Rectangle)this.scaleInfo.m_rcChart);

			this.prevPoint = new Point(x, y);

			this.DrawLine();

			// The coordinate tooltip appears only in crosshair drag mode with tooltips on.
			if (this.dragType != TrackMode.Drag || !this.chart.ToolTips)
				return;

			// On horizontal charts the X axis runs vertically, so the pixel coordinates are
			// swapped before conversion.
			if (this.scaleInfo.m_bHorizontal)
				AdornmentPainter.Swap(ref x, ref y);

			string text = string.Format(this.chart.Culture, "{0}, {1}",
				this.chart.AxisX.GetActiveValueFormat().FormatNumber(this.chart.AxisX.PixelToValue(x)),
				this.chart.AxisY.GetActiveValueFormat().FormatNumber(this.chart.AxisY.PixelToValue(y)));

			// With the GetTipDrag style, the chart's GetTip handlers can rewrite the coordinate
			// text.
			if (this.chart.HasChartStyle(ChartStyles.GetTipDrag))
			{
				GetTipEventArgs e = new GetTipEventArgs(this, text);
				chart.OnGetTip(e);

				text = e.Text;
			}

			if (this.ClientRectangle.Contains(x, y))
				this.SetHoverStatus(text);
		}

		void IUIObjectTrack.EndMouseTrack(int x, int y)
		{
			switch (this.dragType)
			{
				case TrackMode.Drag:
					if (this.chart.ToolTips)
					{
						this.ClearStatus();
					}

					// Cross hair hiding
					//
					this.DrawLine();
					break;

				case TrackMode.Zoom:
					// The zoom is applied from the clipped frame's left, top, right and bottom
					// edges, and Update then paints right away.
					this.chart.ApplyZoom(this.visibleRect.X, this.visibleRect.Y, this.visibleRect.Right, this.visibleRect.Bottom);
					this.Update();
					break;
			}

			// Resetting the mode makes HitType fall back to the last hit type.
			this.dragType = TrackMode.None;
		}

		private void DrawLine()
		{
            try
            {
                DrawLineEx();
            }
            catch (SecurityException)
            {
            }
		}

		private void DrawLineEx()
		{
			if (this.dragType == TrackMode.Zoom)
			{
				if (!this.visibleRect.IsEmpty)
				{
					// ControlPaint's reversible drawing works in screen coordinates, so client
					// rectangles and points are converted first.
					Rectangle rectTemp = this.RectangleToScreen(this.visibleRect);

					ControlPaint.DrawReversibleFrame(rectTemp, Color.Transparent, FrameStyle.Dashed);
				}
				return;
			}

			Rectangle clipRect = this.RectangleToScreen((Rectangle)this.scaleInfo.m_rcControl);

			if (this.prevPoint.IsEmpty)
				return;

			Point lastPoint = this.PointToScreen(this.prevPoint);

			// Each crosshair line spans the whole control rectangle and is drawn only when the
			// point's row or column lies within it.
			if (lastPoint.Y >= clipRect.Y && lastPoint.Y <= clipRect.Bottom)
			{
				ControlPaint.DrawReversibleLine(new Point(clipRect.Left, lastPoint.Y), new Point(clipRect.Right, lastPoint.Y), Color.Transparent);
			}

			if (lastPoint.X >= clipRect.X && lastPoint.X <= clipRect.Right)
			{
				ControlPaint.DrawReversibleLine(new Point(lastPoint.X, clipRect.Top), new Point(lastPoint.X, clipRect.Bottom), Color.Transparent);
			}
		}

		/// <summary>
		/// Scrolls the plot by the given number of steps instead of repainting it all, then
		/// invalidates only the strips the scroll leaves stale. A zero step count does nothing.
		/// </summary>
		internal void PaintAxisElements(int steps, bool includeLabels, bool minorStep)
		{
			if (steps == 0)
				return;

			Axis axis = this.chart.AxisX;

			if (this.chart.ShouldSerializeLegendBox() && ((ILegendItemCollection)axis).ShowInLegend)
				this.chart.LegendBox.Repaint();

			if (this.chart.ShouldSerializeDataGrid())
				this.chart.DataGrid.Repaint();

			// 3D charts, uneven spacing and X data cannot be scrolled pixel by pixel, so a full
			// repaint is requested instead.
			if (this.scaleInfo.IsFlag(AttributesFlags.Show3D) || !this.scaleInfo.EvenSpacing || this.scaleInfo.m_bUseXData)
			{
				this.OnScaleChanged();
				return;
			}

			try
			{
				// The crosshair is erased before the scroll and redrawn after it, because
				// scrolling would move the reversible pixels.
				if (this.dragType != TrackMode.None)
					this.DrawLine();

				Rectangle chartRect = (Rectangle)this.scaleInfo.m_rcChart;

				double step = minorStep ? Math.Abs(axis.MinorStep) : 1d;

				bool centered = ((this.scaleInfo.m_dwTypeProp & GalleryProp.Centered) != 0) && !this.scaleInfo.m_bUseXData;

				int scrollAmount = centered ? (this.scaleInfo.m_xyDist / 2) : 0;
				// For example, 2 steps of 1 unit at 15 pixels per unit give -30, which scrolls a
				// vertical chart 30 pixels to the left.
				int value = (int)(-(steps * step * axis.PixelsPerUnit));
				// For example, with 20 pixels between marks and 10 marks, the area is 180 pixels
				// when centered and 200 otherwise.
				int wideArea = centered ? this.scaleInfo.m_xyDist * (this.scaleInfo.m_nNumMark - 1) : this.scaleInfo.m_xyDist * this.scaleInfo.m_nNumMark;

				int axisSize;
				if (includeLabels)
				{
					GraphicsEx graphics = new GraphicsEx(this.CreateGraphics());
					axisSize = axis.GetRequiredSize(this.scaleInfo, graphics);
					graphics.Dispose();
				}
				else
				{
					axisSize = 6;
				}

				if (this.scaleInfo.m_bHorizontal)
				{
					chartRect.X -= axisSize;
					chartRect.Width += axisSize;
					chartRect.Height -= scrollAmount;
					chartRect.Y = chartRect.Bottom - wideArea + 1;
					AdornmentPainter.ScrollRectangle(this, 0, -value, chartRect, EditFlags.Invalidate | EditFlags.Erase);
				}
				else
				{
					chartRect.Height += axisSize;
					chartRect.X += scrollAmount + 1;
					chartRect.Width = wideArea - 1;
					AdornmentPainter.ScrollRectangle(this, value, 0, chartRect, EditFlags.Invalidate | EditFlags.Erase);

					Rectangle rect = chartRect;

					// Marker size widens the invalidated edge strips so that markers cut off by
					// the scroll are repainted.
					int width = ((this.scaleInfo.m_dwTypeProp & GalleryProp.Marker) != 0) ? this.chart.AllSeries.Attributes.markerSize : 0;

					if (centered)
					{
						rect.X = chartRect.X - width - 1;
						rect.Width = width + 2;
						Invalidate(rect);
						rect.X = chartRect.Right - 1;
						rect.Width = width + 2;
						Invalidate(rect);
						rect = new Rectangle(chartRect.X - width - 1, chartRect.Y - width - 1, chartRect.Width + ((width + 1) * 2), (width + 1) * 2);
						Invalidate(rect);

						if (!includeLabels)
						{
							rect.Y = chartRect.Bottom;
							Invalidate(rect);
						}
					}

					if (includeLabels)
					{
						rect.Y = this.scaleInfo.m_rcChart.bottom + 1;
						rect.Height = this.scaleInfo.m_rcControl.bottom - rect.Y;

						// Label strips one axis step wide at both ends of the chart are
						// invalidated so partly scrolled labels redraw.
						int adj = (int)Math.Abs(axis.CurrentStep * axis.PixelsPerUnit);
						rect.X = this.scaleInfo.m_rcControl.left;
						rect.Width = this.scaleInfo.m_rcChart.left + adj - rect.X;
						Invalidate(rect);
						rect.X = this.scaleInfo.m_rcChart.right - adj;
						rect.Width = this.scaleInfo.m_rcControl.right - rect.X;
						Invalidate(rect);
					}
				}

				if (this.dragType != TrackMode.None)
					this.DrawLine();
			}
			catch (SecurityException)
			{
				// Without permission to scroll or draw, the code falls back to a full repaint.
				this.OnScaleChanged();
			}
		}

		public override Rectangle DisplayRectangle
		{
			get
			{
				// Holds the value OnResize computed, which has the border message area taken out.
				return this.clientRect;
			}
		}

		internal void SetControlStyle(ControlStyles style, bool enable)
		{
			this.SetStyle(style, enable);
		}

		private void OnTrack(UITrackDirection cursor)
		{
            // None and any other value leave the cursor unchanged.
            switch (cursor)
            {
                case UITrackDirection.Horizontal:
                    Cursor = Cursors.SizeWE;
                    break;

                case UITrackDirection.Vertical:
                    Cursor = Cursors.SizeNS;
                    break;

                case UITrackDirection.HV:
                    Cursor = Cursors.SizeAll;
                    break;

                case UITrackDirection.Split:
                    this.ShowSplitCursor();
                    break;
            }
		}

		private void RestoreCursor()
		{
			this.ResetCursor();
		}

		private void ShowHandCursor()
		{
			Cursor = Cursors.Hand;
		}

		private void ShowSplitCursor()
		{
            Cursor cursor;
            if (this.scaleInfo.m_bHorizontal)
                cursor = Cursors.VSplit;
			else	cursor = Cursors.HSplit;

			this.Cursor = cursor;
		}

		private void ShowZoomCursor()
		{
			Cursor = this.zoomCursor;	
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
            // The tooltip is reattached to this control each time the mouse enters.
            this.toolTips.SetOwner(this, this);

			this.highlight.OnMouseEnter(this);

            //  Notify the user that the mouse has entered the control
            //
            this.chart.OnMouseEnter(e);
		}
	
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave (e);
            // During a track, leaving the control keeps the tooltip timer and highlight as they
            // are.
            if (this.currentTrackObject == null)
            {
                this.toolTips.RestartTimer();

                this.highlight.OnMouseLeave(this);
            }

			//  Notify the user that the mouse has left the control
			//  
			this.chart.OnMouseLeave(e);
		}
	
		protected override void OnMouseHover(EventArgs e)
		{
			base.OnMouseHover (e);
			// Hover highlighting happens only when no track, drag mode or extension drag is
			// active.
			if ((this.currentTrackObject == null) && (this.dragType == TrackMode.None) && !this.dragging)
				this.highlight.OnMouseHover(this, this);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated (e);
			// In design mode the surface takes no input.
			if (this.chart.IsDesignMode)
				this.Enabled = false;
		}
	
		protected override void OnHandleDestroyed(EventArgs e)
		{
            this.toolTips.StopTimer();

            // The overlay animator is released before the handle goes away.
            if (this.popupMenu != null)
            {
                this.popupMenu.Dispose();
                this.popupMenu = null;
            }

			base.OnHandleDestroyed(e);
		}

		internal void RefreshChartLayout()
		{
			this.chart.ReleaseHighlight(true);
		}

		internal void ShowContextMenuAt(Point pt, IUIObject selectedObject, bool screenCoordinates)
		{
			// A null selection means the surface itself, and screen points are converted to client
			// coordinates first.
			if (selectedObject == null)
				selectedObject = this;

			if (screenCoordinates)
				pt = this.PointToClient(pt);

			if (!this.chart.ContextMenus)
				return;

			int contextMenu = selectedObject.GetCommandMenu();

			if (contextMenu == -1)
				return;

			// The menu host is created once. If the unmanaged permission check passes, it is a
			// zero-size child; otherwise the surface hosts the menu itself.
			if (this.menuHost == null)
			{
				if (this.chart.CheckUnmanagedPermission())
					this.CreateMenuHost();
				else
					this.menuHost = this;
			}

			// The pressed object is highlighted only when a separate menu host exists.
			if (this.menuHost != this)
				this.chart.ShowHighlight(this.currentUIObject);

			((ICommandCollection)this.chart.Commands).ShowCommandMenu(null, contextMenu, this.menuHost, pt, null, CommandMenuFlags.ExternalHandler, selectedObject);
			this.chart.UpdateCommandStates(RepaintFlags.Invalidate);
		}

		private void CreateMenuHost()
		{
			this.menuHost = new ResizeEndWatcher(this);
			this.menuHost.Size = new Size(0, 0);
			this.Controls.Add(this.menuHost);
			this.menuHost.Visible = true;
		}

		CommandTabPage[] IElementSource.GetElements(OptionsDialog page)
		{
            CommandTabPage[] items = new CommandTabPage[3];

            // Strings are ensured before the resource sets for the three pages are loaded.
            chart.EnsureStrings();

            items[0] = new ViewOptionsPage(this.chart.LoadResourceSet("UI.GeneralPage", typeof(ResourceSetOptimized)));
            items[1] = new SeriesPropertyPage(this.chart.LoadResourceSet("UI.SeriesPage", typeof(ResourceSetOptimized)));
            items[2] = new AxisPropertiesPanel(this.chart.LoadResourceSet("UI.AxisPage", typeof(ResourceSetOptimized)));

            return items;
		}

		/// <summary>
		/// Invalidates the marker area of one point, widened for scrolling, and marks the scale as
		/// changed so the cached bitmap is not reused.
		/// </summary>
		internal void PaintGalleryElements(int point, GalleryProp typeProp, bool scrolling, bool includeExtra, int inflate)
		{
			SeriesPaintMark paintMark = new SeriesPaintMark(this.chart, false, false);
			paintMark.m_currentPoint = point;
			paintMark.m_dwTypeProp = typeProp;

			Rectangle rect;
			paintMark.HitTestMarker(0, 0, true, out rect, includeExtra);

			bool firstVisible = point == this.scaleInfo.m_nScrollPos;

			// While scrolling, the rectangle grows by one mark spacing toward the previous point.
			// For example, with X 100, width 10 and spacing 20, it becomes X 80 and width 30.
			if (!firstVisible && scrolling)
			{
				if (this.scaleInfo.m_bHorizontal)
				{
					rect.Height += this.scaleInfo.m_xyDist;
				}
				else
				{
					rect.X -= this.scaleInfo.m_xyDist;
					rect.Width += this.scaleInfo.m_xyDist;
				}
			}

			if (inflate != 0)
				rect.Inflate(inflate, inflate);

			this.scaleInfo.m_pendingUpdates |= RepaintFlags.ScaleChanged;
			Invalidate(rect);

			if (firstVisible && scrolling)
			{
				// When the first visible point changes during a scroll, the last visible point is
				// invalidated too. For example, scroll position 5 with 10 marks gives index 14.
				paintMark.m_currentPoint = this.scaleInfo.m_nNumMark + this.scaleInfo.m_nScrollPos - 1;
				paintMark.HitTestMarker(0, 0, true, out rect, includeExtra);

				if (inflate != 0)
					rect.Inflate(inflate, inflate);

				Invalidate(rect);
			}
		}

		internal void HandleDownload(DownloadEventArgs e)
		{
			this.chart.OnDownloadCompleted(e);
		}

		/// <summary>
		/// The kind of surface track in progress, which decides drawing, tooltips, HitType and how
		/// the track ends.
		/// </summary>
		private enum TrackMode
		{
			None,
			Drag,
			Zoom,
		}
	}
}
