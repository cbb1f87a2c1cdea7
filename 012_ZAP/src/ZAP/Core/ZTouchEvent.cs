/*
 * Touch event carrying a position and a force, built only in managed code and stamped with
 * ZTime.Now through ZUIEvent.
 */
using System;
using System.Runtime.CompilerServices;
using ZAP.Core;

namespace ZAP.Core {
	public class ZTouchEvent : ZUIEvent {
		public readonly int X;
		public readonly int Y;
		public readonly int Force;

		public override string ToParamString() {
			return String.Format("{0}, X={1}, Y={2}, Force={3}", base.ToParamString(), this.X, this.Y, this.Force);
		}

		internal ZTouchEvent(int deviceID, int x, int y, int force) : base(deviceID) {
			this.X = x;
			this.Y = y;
			this.Force = force;
		}
	}
}
