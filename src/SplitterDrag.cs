/*
 * Drags a dockable bar's resize border. The constructor draws a 4-pixel gray reversible strip over
 * the border edge in screen coordinates. Each move erases the strip and redraws it shifted by the
 * pointer delta, and mouse up or cancel erases it. On mouse up, the total movement from the start
 * position changes the bar's width or height, at least MIN_BAR_HEIGHT, then turns off auto-size
 * and recalculates the frame layout. Every bool handler returns false.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Security;
using System.Runtime.CompilerServices;
using DravoTec.NetIEClient.Internal;

namespace DravoTec.NetIEClient {
	internal sealed class SplitterDrag : IDockableBarMouse {
		private const int MIN_BAR_HEIGHT = 10;
		private DockableBar m_bar;
		private Rectangle m_rect;
		private int m_lastPos;
		private int m_startPos;

		public SplitterDrag(DockableBar bar, int x, int y) {
			m_bar = bar;
			// ControlPaint's reversible drawing works in screen coordinates, so the strip is
			// converted to screen space here.
			m_rect = m_bar.Control.RectangleToScreen(m_bar.Control.ClientRectangle);
			if (m_bar.IsVertical) {
				// A left-docked bar has its border at the right edge, so the strip moves there;
				// other docks keep the strip at the left or top edge.
				if (m_bar.Dock == DockArea.Left)
					m_rect.X = m_rect.Right - 4;
				m_rect.Width = 4;
				m_lastPos = x;
			} else {
				if (m_bar.Dock == DockArea.Top)
					m_rect.Y = m_rect.Bottom - 4;
				m_rect.Height = 4;
				m_lastPos = y;
			}
			m_startPos = m_lastPos;
			
			// Reversible fills invert the screen, so drawing the same rectangle again erases it,
			// which is why every draw needs a matching one.
			ControlPaint.FillReversibleRectangle(m_rect, Color.Gray);
			try {
				// Focus lets Escape reach OnKeyDown to cancel the drag; a SecurityException is
				// ignored.
				bar.Control.Focus();
			} catch (SecurityException) {
			}
		}

		bool IDockableBarMouse.OnMouseDown(MouseEventArgs e) { return false; }

		bool IDockableBarMouse.OnMouseMove(MouseEventArgs e) {
			Point oldPt = new Point(0, 0);

			int x = e.X;
			int y = e.Y;
			if (m_bar.IsVertical) {
				oldPt.X = x - m_lastPos;
				m_lastPos = x;
				m_bar.Control.Cursor = Cursors.VSplit;
			} else {
				oldPt.Y = y - m_lastPos;
				m_lastPos = y;
				m_bar.Control.Cursor = Cursors.HSplit;
			}

			// Without movement along the drag axis, the strip stays where it is.
			if (oldPt.IsEmpty)
				return false;

			ControlPaint.FillReversibleRectangle(m_rect, Color.Gray);
			m_rect.Offset(oldPt);
			ControlPaint.FillReversibleRectangle(m_rect, Color.Gray);
			return false;
		}

		bool IDockableBarMouse.OnMouseUp(MouseEventArgs e) {
			ControlPaint.FillReversibleRectangle(m_rect, Color.Gray);

			int x = e.X;
			int y = e.Y;
			Rectangle displayRect = m_bar.DisplayRectangleWithBorders;

			if (m_bar.IsVertical) {
				int dx;
				// A release at the start position leaves the size unchanged.
				if (x != m_startPos)
					dx = x - m_startPos;
				else
					return false;
				// For a right-docked bar, dragging left grows the bar, so the delta is negated.
				// For example, width 100, start 50 and release 30 give dx -20, negated to 20, for
				// a new width of 120.
				if (m_bar.Dock == DockArea.Right)
					dx = -dx;
				dx = displayRect.Width + dx;
				displayRect.Width = Math.Max(dx, MIN_BAR_HEIGHT);
			} else  {
				int dy;
				if (y != m_startPos)
					dy = y - m_startPos;
				else
					return false;
				// A bottom-docked bar grows when dragged up, so its delta is negated in the same
				// way.
				if (m_bar.Dock == DockArea.Bottom)
					dy = -dy;
				dy = displayRect.Height + dy;
				displayRect.Height = Math.Max(dy, MIN_BAR_HEIGHT);
			}
			m_bar.DisplayRectangleWithBorders = displayRect;
			
			m_bar.AutoSize = false;
			m_bar.RecalcFrameLayout(false);
			return false;
		}

		void IDockableBarMouse.OnMouseLeave() {}
		void IDockableBarMouse.OnMouseHover() {}
		void IDockableBarMouse.OnMouseEnter() {}

		void IDockableBarMouse.OnCancel() {
			// Erases the strip and leaves the bar's size unchanged.
			ControlPaint.FillReversibleRectangle(m_rect, Color.Gray);
		}
	}
}
