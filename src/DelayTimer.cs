/*
 * A Windows Forms Timer driven through ITimerControl. SetFlag stops it, changes Interval unless
 * given -1, and disposes it on request, while Reset starts it.
 */
using System;
using System.Windows.Forms;

namespace DravoTec.NetIEClient {
	internal sealed class DelayTimer : Timer, ITimerControl {
		public DelayTimer(EventHandler handler, int interval) {
			Interval = interval;
			Tick += handler;
		}
		void ITimerControl.SetFlag(int interval, bool dispose) {
			Stop();
			if (interval != -1) {
				Interval = interval;
			}
			if (dispose) {
				Dispose();
			}
		}
		void ITimerControl.Reset() {
			Start();
		}
		int ITimerControl.Interval {
			get { return Interval; }
			set { Interval = value; }
		}
	}
}
