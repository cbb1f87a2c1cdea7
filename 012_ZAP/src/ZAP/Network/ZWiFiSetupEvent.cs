using System;
using ZAP.Core;

namespace ZAP.Network
{
	/// <summary>
	/// Sent by ZWiFiSetup when its status changes, or to repeat the current status.
	/// </summary>
	public sealed class ZWiFiSetupEvent : ZEvent
	{
		/// <summary>
		/// The setup status when the event was created.
		/// </summary>
		public readonly ZWiFiSetupStatus Status;

		public ZWiFiSetupEvent(ZWiFiSetup setup)
		{
			Status = setup.Status;
		}

		public override string ToParamString()
		{
			return string.Format("status={0}", Status);
		}
	}
}
