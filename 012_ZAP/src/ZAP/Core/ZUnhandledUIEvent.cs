/*
 * Wraps a UI event that no handler took, loading any wheel data from its native object first.
 */
using ZAP.Core;

namespace ZAP.Core {
	public class ZUnhandledUIEvent : ZEvent {
		public readonly ZUIEvent Event;
		public ZUnhandledUIEvent(ZUIEvent evt) {
			this.Event = evt;
			ZWheelEvent s = evt as ZWheelEvent;
			if (s != null) {
				s.Load();
			}
		}
	}
}
