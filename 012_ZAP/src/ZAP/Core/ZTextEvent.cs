/*
 * Text input event built only in managed code; the shorter constructor stamps it with ZTime.Now.
 */
using System;
using System.Runtime.CompilerServices;
using ZAP.Core;

namespace ZAP.Core {
	public class ZTextEvent : ZUIEvent {
		public readonly ZString Text;

		public override string ToParamString() {
			return String.Format("{0}, Text={1}", base.ToParamString(), this.Text);
		}

		internal ZTextEvent(int deviceID, ZString text, long time) : base(deviceID, time) {
			this.Text = text;
		}

		internal ZTextEvent(int deviceID, ZString text) : this(deviceID, text, ZTime.Now) {
		}
	}
}
