using System;

using ZAP;
using ZAP.Core;

namespace ZAP.Network
{
	/// <summary>
	/// Sent by the native WiFi layer for each access point seen during a scan.
	/// </summary>
	public sealed class ZWiFiAccessPointEvent : ZWiFiEvent
	{
		/// <summary>
		/// Create an access point event from the native object.
		/// </summary>
		/// <param name="obj">The native object</param>
		public ZWiFiAccessPointEvent(nint obj) : base(obj)
		{
		}

		/// <summary>
		/// Get the access point that was seen.
		/// </summary>
		public ZWiFiAccessPoint AccessPoint
		{
			get { return (ZWiFiAccessPoint)GetZObjectField(ZWiFi.sAccessPoint); }
		}

		public override string ToParamString()
		{
			return string.Format("ap={0}", AccessPoint);
		}
	}
}
