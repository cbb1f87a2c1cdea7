using System;
using System.Runtime.CompilerServices;
using ZAP.Core;

namespace ZAP.Core {
	public abstract class ZUIEvent : ZEvent {
		private static readonly ZString dataField = (ZString)"data";
		public readonly int DeviceID;
		protected readonly int data;

		public override string ToParamString() {
			return String.Format("{0}, DeviceID={1}", base.ToParamString(), this.DeviceID);
		}

		public ZUIEvent(IntPtr nzUIEvent) : base(nzUIEvent) {
			data = GetIntField(dataField);
			// The device ID is the high 16 bits of data. For example, 0x00050010 gives device 5.
			DeviceID = (int)((data & 0xffff0000) >> 16);
		}

		public ZUIEvent(int deviceID, long time) : base(time) {
			this.DeviceID = deviceID;
		}
		public ZUIEvent(int deviceID) : this(deviceID, ZTime.Now) {
		}

		/// <summary>
		/// An event that no handler of its context took goes on to the last-chance handlers as a
		/// ZUnhandledUIEvent.
		/// </summary>
		protected override void Handled(ZContext context, bool handled) {
			if (!handled) {
				ZEventDistributor.Instance.DistributeEvent(new ZUnhandledUIEvent(this));
			}
		}
	}
}
