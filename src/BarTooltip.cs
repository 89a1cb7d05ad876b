/*
 * Shows tooltips for a control that follow the mouse. A DelayTimer fires _Timer_Tick, which asks
 * the point formatter for text at the cursor's client position and then either sets the ToolTip
 * text or hides it. The tick then stops the timer and stores the reshow or initial delay as its
 * next interval; DismissTooltip is what starts it again. m_displayed, set by SetTooltipText and
 * ShowTooltip, makes the next DismissTooltip call only consume that flag. StopTimer and Dispose
 * release the timer and clear the field, so later calls skip it.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace DravoTec.NetIEClient {
	internal sealed class BarTooltip : IDisposable {
		private ToolTip m_toolTip;
		private ITimerControl m__Timer;
		private string m_toolTipText;
		private bool m_displayed;
		private Control m_ctrl;
		private IPointFormatter m_spot;

		public BarTooltip(Control ctrl, IPointFormatter spot, int initialDelay, int autoPopDelay) {
			m_ctrl = ctrl;
			m_spot = spot;
			m_toolTip = new ToolTip();
			m_toolTip.Active = true;
			m_toolTip.ShowAlways = true;
			// A non-positive autoPopDelay keeps the ToolTip's default.
			if (autoPopDelay > 0)
				m_toolTip.AutoPopDelay = autoPopDelay;
			// A negative initialDelay, as DockableBarControl passes with -1, falls back to the
			// ToolTip's own InitialDelay for the first timer interval.
			if (initialDelay < 0)
				initialDelay = m_toolTip.InitialDelay;
			m__Timer = new DelayTimer(new EventHandler(_Timer_Tick), initialDelay);
		}

		public void Dispose() {
			if (m_toolTip != null)
				m_toolTip.Dispose();
			if (m__Timer != null) {
				m__Timer.Dispose();
				m__Timer = null;
			}
		}

		public void SetTooltipText(string text) {
			m_displayed = true;
			m_toolTipText = text;
			m_toolTip.SetToolTip(m_ctrl, text);
		}

		public void ShowTooltip(string text) {
			m_displayed = true;
			m_toolTipText = text;
			Point pos = m_ctrl.PointToClient(Control.MousePosition);
			// The tip appears 1 pixel right of and 21 pixels below the cursor's client position.
			pos.Offset(1, 21);
			m_toolTip.Show(text, m_ctrl, pos);
		}

		public void HideTooltip() {
			m_toolTipText = null;
			// Errors from Hide are swallowed, and the stored text is cleared before the try either
			// way.
			try {
				m_toolTip.Hide(m_ctrl);
			} catch {
			}
		}

		private void _Timer_Tick(object sender, EventArgs e) {
			Point pos = m_ctrl.PointToClient(Control.MousePosition);
			string text = this.m_spot.FormatPoint(pos);
			int delay;

			if (!string.IsNullOrEmpty(text)) {
				// The ToolTip is reset only when the text changed, so staying on the same spot
				// does not set identical text again.
				if (m_toolTipText != text)
					SetTooltipText(text);
				delay = m_toolTip.ReshowDelay;
			} else {
				HideTooltip();
				delay = m_toolTip.InitialDelay;
			}
			// SetFlag with false stops the timer and stores the interval without starting it.
			if (m__Timer != null)
				m__Timer.SetFlag(delay, false);
		}

		public void StopTimer() {
			if (m__Timer != null) {
				// An interval of -1 leaves the interval unchanged and true disposes the timer; the
				// field is cleared so no later call touches it.
				m__Timer.SetFlag(-1, true);
				m__Timer = null;
			}
		}

		/// <summary>
		/// Returns true on the first call after a tip was set or shown. Otherwise it restarts the
		/// timer when the formatter is ready, or removes all tips when it is not, and returns
		/// false.
		/// </summary>
		public bool DismissTooltip() {
			if (m_displayed) {
				m_displayed = false;
				return true;
			}

			if (m_spot.IsReady()) {
				if (m__Timer != null)
					m__Timer.Reset();
			} else {
				m_toolTip.RemoveAll();
			}
			return false;
		}

		public void SetOwner(Control ctrl, object spot) {
			m_ctrl = ctrl;
			// A spot that is not an IPointFormatter leaves m_spot null.
			m_spot = spot as IPointFormatter;
		}

		public void RestartTimer() {
			if (m__Timer != null) {
				m__Timer.SetFlag(m_toolTip.InitialDelay, false);
			}
			HideTooltip();
		}
	}
}
