/*
 * Adapts a ZUIEventDelegate to IZEventHandler under a given name. Any event passed in must be a
 * ZUIEvent or the cast throws.
 */
using ZAP.Core;

namespace ZAP.Core {
	public class ZUIEventHandler : IZEventHandler {
		private ZString name;
		private ZUIEventDelegate eventDelegate;

		public ZString Name { get { return name; } }
		public bool HandleEvent(ZEvent evt) {
			return eventDelegate((ZUIEvent)evt);
		}

		public ZUIEventHandler(ZString name, ZUIEventDelegate eventDelegate) {
			this.name = name;
			this.eventDelegate = eventDelegate;
		}
	}
}
