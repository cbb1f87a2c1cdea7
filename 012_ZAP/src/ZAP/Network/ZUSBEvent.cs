using System;
using ZAP;
using ZAP.Core;

namespace ZAP.Network
{
	public class ZUSBEvent : ZEvent
	{
		public static readonly ZString zConnected = "connected";

		/// <summary>
		/// Indicates whether USB is connected
		/// </summary>
		public readonly bool Connected;

		/// <summary>
		/// Create a USB event from the native object.
		/// </summary>
		/// <param name="obj">The native object</param>
		public ZUSBEvent(nint obj) : base(obj)
		{
			// Connected is true only when the field equals ZStrings.True exactly. Any other value,
			// or a missing field, gives false.
			Connected = (GetStringField(zConnected) == ZStrings.True);

			// This is a 'notification' event, so get rid of it once done.
			Dispose();
		}
	}
}
