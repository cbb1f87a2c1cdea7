/*
 * Wheel events from the native queue: ZWheelEvent reads delta and speed on first property access,
 * while ZVolumeWheelEvent decodes its delta from the data word as soon as it is built.
 */
using System;
using System.Runtime.CompilerServices;
using ZAP.Core;

namespace ZAP.Core {
	public class ZWheelEvent : ZUIEvent {
		private static readonly ZString deltaField = (ZString)"delta";
		private static readonly ZString speedField = (ZString)"speed";
		internal int delta;
		internal int speed;

		public ZSpinDirection Direction {
			get {
				this.Load();
				if (delta > 0) {
					return ZSpinDirection.Clockwise;
				} else if (delta < 0) {
					return ZSpinDirection.Counterclockwise;
				}
				return ZSpinDirection.None;
			}
		}
		public int Delta {
			get {
				this.Load();
				return delta;
			}
		}
		public int Speed {
			get {
				this.Load();
				return speed;
			}
		}

		public ZWheelEvent(IntPtr obj) : base(obj) {}

		/// <summary>
		/// Runs only while a native object is held. It copies both fields and then disposes the
		/// object, so later calls return the copied values.
		/// </summary>
		internal void Load() {
			if (_obj != IntPtr.Zero) {
				GetIntField(deltaField, out delta);
				GetIntField(speedField, out speed);
				Dispose();
			}
		}
	}

	public class ZVolumeWheelEvent : ZUIEvent {
		public readonly int Delta;

		public override string ToParamString() {
			return String.Format("{0}, Delta={1}", base.ToParamString(), this.Delta);
		}

		public ZVolumeWheelEvent(IntPtr obj) : base(obj) {
			// The low 16 bits are read as a signed value, so 0xFFFE gives -2 and 0x0003 gives 3.
			Delta = (short)(data & 0xffff);
			this.Dispose();
		}

		internal ZVolumeWheelEvent(int deviceID, int delta, long time) : base(deviceID, time) {
			this.Delta = delta;
		}

		internal ZVolumeWheelEvent(int deviceID, int delta) : this(deviceID, delta, ZTime.Now) {
		}
	}
}
