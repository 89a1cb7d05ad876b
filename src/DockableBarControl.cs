/*
 * Client area of a dockable bar that routes input to it. Each mouse event is hit-tested and
 * offered first to the hit-test handler, and an event the handler marks Handled goes no further.
 * Otherwise the event goes to m_mouse, which is normally the bar but is replaced by a SplitterDrag
 * while the bar's border is being dragged. The Highlighted state flag marks that drag, and
 * ResetCapture ends it. Painting, resizing, visibility and parent changes are forwarded to the
 * bar, which is also the tooltip's point formatter.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Security;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient {
	/// <summary>Represents the client area of a <see cref="DockableBar"/>.</summary>
	internal sealed class DockableBarControl : Control {
		/// <summary>Variable to hold a parent dockable-bar.</summary>
		private DockableBar	    m_bar;
		private IDockableBarMouse m_mouse;
		private IHitTestHandler       m_iFace;

		private IHitTestElement  m_hit;
		private BarTooltip   m_toolTip;
		/// <summary>Initializes a new instance of the <see cref="DockableBarControl"/> class with the specified parent bar.</summary>
		/// <param name="bar">The <see cref="DockableBar"/> that is used as a parent for the new <see cref="DockableBarControl"/>.</param>
		public DockableBarControl(DockableBar bar) {
			// Passing -1 for both delays keeps the ToolTip's default initial and auto-pop delays.
			m_toolTip = new BarTooltip(this, bar, -1, -1);
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
			this.SetStyle(ControlStyles.Selectable, false);
			this.Visible = false;

			m_bar = bar;
			// m_mouse is null when the bar does not implement IDockableBarMouse, so the mouse
			// handlers check it before use.
			m_mouse = bar as IDockableBarMouse;
			this.SetHitTestSink(bar.Ambient as IHitTestHandler);
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				m_toolTip.Dispose();
			}
			base.Dispose(disposing);
		}

		[System.Runtime.CompilerServices.SpecialName()]
		internal DockableBar GetDockBar() {
			return m_bar;
		}

		internal void ResetMouseState() {
			ResetMouseEventArgs();
		}

		internal void SetDoubleBuffer(bool on) {
			SetStyle(ControlStyles.OptimizedDoubleBuffer, on);
		}

		internal void SetHitTestSink(IHitTestHandler value) {
			m_iFace = value;
		}

		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);

			// Escape during a border drag cancels it: the drag erases its outline and ResetCapture
			// makes the bar the mouse target again.
			if (e.KeyCode == Keys.Escape 
					&& (m_bar.State & TextStyles.Highlighted) != 0) {
				m_mouse.OnCancel();
				ResetCapture();
				return;
			}
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);

			// The element hit on mouse down is kept in m_hit, so mouse up, click and double click
			// report that element even after the pointer has moved.
			HitTestEventArgs hitTest = this.HitTest(e);
			m_hit = hitTest.Object as IHitTestElement;
			if (m_iFace != null) {
				m_iFace.HandleHitDown(hitTest);
				if (hitTest.Handled)
					return;
			}
			if (m_mouse != null && m_mouse.OnMouseDown(e))
				return;
			// Only resizable bars start a border drag, and SetCapture starts one only when the
			// press lands in the border zone.
			if ((m_bar.Flags & BarFlags.Resizeable) != 0)
					SetCapture(e);
		}

		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);

			// Moves skip the bar's hit test and pass a null element.
			HitTestEventArgs hitTest = this.HitTest(e, null);
			if (m_iFace != null) {
				m_iFace.HandleHitMove(hitTest);
				if (hitTest.Handled)
					return;
			}
			// Each move that the handler leaves unhandled lets the tooltip consume its displayed
			// flag or restart its timer.
			m_toolTip.DismissTooltip();

			// With no drag active, hovering the border shows a split cursor and swallows the move;
			// during a drag the move reaches the SplitterDrag.
			if ((m_bar.Flags & BarFlags.Resizeable) != 0
						&& (m_bar.State & TextStyles.Highlighted) == 0
						&& SetCursor(e.X, e.Y))
				return;
			if (m_mouse != null)
				m_mouse.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp(e);

			HitTestEventArgs hitTest = this.HitTest(e, m_hit);
			if (m_iFace != null) {
				m_iFace.HandleHitUp(hitTest);
				if (hitTest.Handled)
					return;
			}

			bool bRestart = false;
			if (m_mouse != null) {
				// A true return from the target suppresses the context menu. ResetCapture runs
				// afterwards, so a drag ends on release.
				bRestart = m_mouse.OnMouseUp(e);
				this.ResetCapture();
			}
			if (!bRestart && e.Button == MouseButtons.Right) {
				Point pt = new Point(e.X, e.Y);
				pt = this.PointToScreen(pt);
				// The menu opens at the screen position of the release, with the hit object, or
				// null when that object is not an IUIObject.
				m_bar.Ambient.ShowContextMenu(pt, hitTest.Object as IUIObject, true);
			}
			m_hit = null;
		}

		protected override void OnMouseClick(MouseEventArgs e) {
			base.OnMouseClick(e);

			if (m_iFace != null) {
				m_iFace.HandleHitClick(this.HitTest(e, m_hit));
			}
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e) {
			base.OnMouseDoubleClick(e);

			if (m_iFace != null) {
				m_iFace.HandleHitDoubleClick(this.HitTest(e, m_hit));
			}
		}

		protected override void OnMouseEnter(EventArgs e) {
			if (m_mouse != null)
				m_mouse.OnMouseEnter();
		}

		protected override void OnMouseLeave(EventArgs e) {
			base.OnMouseLeave(e);

			// Leaving the control hides the tooltip and sets the timer's interval back to the
			// initial delay.
			m_toolTip.RestartTimer();
			if (m_mouse != null)
				m_mouse.OnMouseLeave();
		}

		protected override void OnMouseHover(EventArgs e) {
			base.OnMouseHover(e);
			if (m_mouse != null)
				m_mouse.OnMouseHover();
		}

		protected override void OnParentChanged(EventArgs e) {
			base.OnParentChanged (e);
			m_bar.RecalcFrameLayout(true);
		}

		/// <summary>
		/// The bar is told its client area changed, with false passed while its IgnoreResize is
		/// set.
		/// </summary>
		protected override void OnResize(EventArgs e) {
			base.OnResize (e);
			((IDockableBar)m_bar).BarEvent(BarEvent.ChangeClient, !m_bar.IgnoreResize);
		}

		protected override void OnPaint(PaintEventArgs e) {
			IGraphicsEx graphics = new GraphicsEx(e.Graphics);
			m_bar.PaintWithInfo(graphics, PaintBar.Client);
		}

		/// <summary>
		/// The bar's client pass in OnPaint paints no background, so the bar paints it here.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e) {
			m_bar.PaintBackground(new GraphicsEx(e.Graphics), ClientRectangle);
		}

		private void ResetCapture() {
			// Ends a border drag: the bar becomes the mouse target again and the Highlighted flag
			// is cleared.
			if ((m_bar.State & TextStyles.Highlighted) != 0) {
				m_mouse = m_bar as IDockableBarMouse;
				m_bar.State &= ~TextStyles.Highlighted;
			}
		}

		private Rectangle CalcDisplayRectangle() {
			Rectangle rectClient = this.ClientRectangle;
			// An empty client area is returned as is, without being deflated by the bar's insets.
			if (rectClient.Width == 0 || rectClient.Height == 0)
				return rectClient;
			m_bar.DeflateByInsets(ref rectClient, false);
			return rectClient;
		}

		/// <summary>
		/// The border lies at the client width for a vertical bar docked left, at the client height
		/// for a horizontal bar docked top, and at 0 otherwise. A point within 3 pixels of it
		/// counts; for example, with a left dock, width 120 and x 118, |118-120| = 2 &lt; 4.
		/// </summary>
		private bool IsOnBorder(int x, int y) {
			int xy = 0;
			bool vertical = m_bar.IsVertical;

			if (vertical && m_bar.Dock == DockArea.Left)
				xy = m_bar.ClientRectangle.Width;
			else if (!vertical && m_bar.Dock == DockArea.Top)
				xy = m_bar.ClientRectangle.Height;
			return Math.Abs((vertical ? x : y) - xy) < 4;
		}

		protected override void OnVisibleChanged(EventArgs e) {
			if (m_bar != null) {
				m_bar.RecalcFrameLayout(true);
			}
		}

		/// <summary>
		/// The bar is told of the change before the base call applies it, and OnVisibleChanged then
		/// recalculates the frame layout.
		/// </summary>
		protected override void SetVisibleCore(bool value) {
			if (m_bar != null) {
				((IDockableBar)m_bar).BarEvent(BarEvent.VisibleChanged, value);
			}
			base.SetVisibleCore(value);
		}

		protected override void OnHandleDestroyed(EventArgs e) {
			// The tooltip timer is disposed before the handle goes, and later tooltip calls skip
			// it.
			m_toolTip.StopTimer();
			base.OnHandleDestroyed(e);
		}

		public override Rectangle DisplayRectangle {
			get {
				return CalcDisplayRectangle();
			}
		}

		private void SetCapture(MouseEventArgs e) {
			if (IsOnBorder(e.X, e.Y)) {
				// The drag object takes over m_mouse until ResetCapture runs, and the Highlighted
				// flag routes key, move and up events to the drag.
				m_mouse = new SplitterDrag(m_bar, e.X, e.Y);
				m_bar.State |= TextStyles.Highlighted;
			}
		}

		private bool SetCursor(int x, int y) {
			if (IsOnBorder(x, y)) {
				this.Cursor = m_bar.IsVertical ? Cursors.VSplit : Cursors.HSplit;
				return true;
			}
			this.Cursor = Cursors.Arrow;
			return false;
		}

		private HitTestEventArgs HitTest(MouseEventArgs e) {
			IHitTestElement hit = null;
			// Only points inside the bar's paint bounds are hit-tested; any other point gives a
			// null element.
			if (m_bar.HitTestPaintBounds(e.X, e.Y)) {
				hit = ((IHitTest)m_bar).HitTest(e.X, e.Y);
			}
			return this.HitTest(e, hit);
		}

		private HitTestEventArgs HitTest(MouseEventArgs e, IHitTestElement hit) {
			return new HitTestEventArgs(e, this, hit);
		}
	}

}
