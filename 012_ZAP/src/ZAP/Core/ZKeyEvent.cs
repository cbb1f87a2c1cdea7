/*
 * Key events built from a native object keep only the raw data word and leave Key as Unknown
 * before disposing the object. The managed constructors set the key directly.
 */
using System;
using System.Runtime.CompilerServices;
using ZAP.Core;

namespace ZAP.Core {
	public class ZKeyEvent : ZUIEvent {
		private static readonly ZString dataField = (ZString)"data";
		public readonly ZKey Key;
		public readonly int Raw;

		public override string ToParamString() {
			return String.Format("{0}, Key={1}, Raw={2}", base.ToParamString(), this.Key, this.Raw);
		}

		public ZKeyEvent(IntPtr obj) : base(obj) {
			Raw = GetIntField(dataField);
			Key = ZKey.Unknown;
			Dispose();
		}

		internal ZKeyEvent(int deviceID, ZKey key, int raw) : base(deviceID) {
			this.Key = key;
			this.Raw = raw;
		}

		internal ZKeyEvent(int deviceID, ZKey key) : this(deviceID, key, 0) {
		}
	}
}
