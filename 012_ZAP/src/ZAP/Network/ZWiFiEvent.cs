using System;

using ZAP;
using ZAP.Core;

namespace ZAP.Network
{
	public class ZWiFiEvent : ZEvent
	{
		/// <summary>
		/// Create a generic ZWiFiEvent.
		/// </summary>
		public ZWiFiEvent()
		{
		}

		/// <summary>
		/// Create a WiFi event from the native object.
		/// </summary>
		/// <param name="obj">The native object</param>
		public ZWiFiEvent(nint obj) : base(obj)
		{
		}
	}

	public sealed class ZWiFiStatusEvent : ZWiFiEvent
	{
		/// <summary>
		/// Create a WiFi status event from the native object.
		/// </summary>
		/// <param name="obj">The native object</param>
		public ZWiFiStatusEvent(nint obj) : base(obj)
		{
		}

		/// <summary>
		/// Get the WiFi status.
		/// </summary>
		public ZWiFiStatus Status
		{
			// A missing status field gives ZWiFiStatus.Unknown. Each read goes to the native
			// object, so it must still be alive.
			get { return (ZWiFiStatus)GetIntField(ZWiFi.sStatus, (int)ZWiFiStatus.Unknown); }
		}

		/// <summary>
		/// Convert to a string.
		/// </summary>
		/// <returns>The string.</returns>
		public override string ToParamString()
		{
			return string.Format("status={0}", Status);
		}
	}

	/// <summary>
	/// Unlike the status and preferred-network events, fields here are copied once in the
	/// constructor. Reading them later does not touch the native object.
	/// </summary>
	public sealed class ZWiFiSignalEvent : ZWiFiEvent
	{
		/// <summary>
		/// Create a signal strength event from the native object.
		/// </summary>
		/// <param name="obj">The native object</param>
		public ZWiFiSignalEvent(nint obj) : base(obj)
		{
			// These are read without defaults, so what a missing field returns depends on
			// GetIntField.
			Signal = GetIntField(ZWiFi.sSignal);
			BytesPerSecond = GetIntField(ZWiFi.sBytes);
		}

		/// <summary>
		/// Create a signal strength event.
		/// </summary>
		/// <param name="signal">The signal strength percentage. 0 = no signal, 100 = best signal.</param>
		/// <param name="bps">The number of bytes per second processed by the NIC.</param>
		public ZWiFiSignalEvent(int signal, int bps)
		{
			Signal = signal;
			BytesPerSecond = bps;
		}

		/// <summary>
		/// The signal strength percentage. 0 = no signal, 100 = best signal.
		/// </summary>
		public readonly int	Signal;

		/// <summary>
		/// Get the number of bytes per second processed by the NIC.
		/// </summary>
		public readonly int BytesPerSecond;
	}

	public sealed class ZWiFiPrefNetworkEvent : ZWiFiEvent
	{
		/// <summary>
		/// Create a preferred network event from the native object.
		/// </summary>
		/// <param name="obj">The native object</param>
		public ZWiFiPrefNetworkEvent(nint obj) : base(obj)
		{
		}

		/// <summary>
		/// Get the access point that has become the preferred network.
		/// </summary>
		public ZWiFiAccessPoint AccessPoint
		{
			// The access point is fetched again from the native object on each access, including
			// from ToParamString.
			get { return (ZWiFiAccessPoint)GetZObjectField(ZWiFi.sAccessPoint); }
		}

		/// <summary>
		/// Convert to a string.
		/// </summary>
		/// <returns>The string.</returns>
		public override string ToParamString()
		{
			// Formats the access point, which may be null if the native field is absent.
			return string.Format("ap={0}", AccessPoint);
		}
	}
}
