/*
 * Event types for the networking layer. ZHTTPServerEvent, ZNetworkEvent and ZNetworkSetupEvent can
 * wrap a native event handle and read named fields through ZEvent's GetStringField and
 * GetIntField. The other types are built in managed code and hold plain fields. ZHTTPServerEvent
 * reads its fields from the native object on every property access, whereas ZNetworkEvent copies
 * its fields once and then disposes the native object.
 */
using System;
using System.Runtime.InteropServices;
using ZAP.Core;

namespace ZAP.Network
{
	public class ZHTTPServerEvent : ZEvent
	{
		public ZHTTPServerEvent(IntPtr _obj)
			: base(_obj)
		{}

		public ZString URI
		{
			get { return GetStringField(sURI); }
		}

		public ZString Method
		{
			get { return GetStringField(sMethod); }
		}

		public ZString Data
		{
			// The two-argument form with null lets a missing field come back as null, which
			// ZNetworkEvent also relies on for Address.
			get { return GetStringField(sData, null); }
		}

		public ZString ContentType
		{
			get { return GetStringField(sContentType, null); }
		}

		/// <summary>
		/// The header name is used directly as a field name, so it shares one lookup with "uri",
		/// "method", "data" and "content-type".
		/// </summary>
		public ZString GetHeader(ZString header)
		{
			return GetStringField(header);
		}

		/// <summary>
		/// Reads all four fields from the native event each time it is called.
		/// </summary>
		public override string ToParamString()
		{
			return string.Format("method={0}, uri={1}, data={2}, type={3}",
								 Method, URI, Data, ContentType);
		}

		private static readonly ZString sURI = "uri";
		private static readonly ZString sMethod = "method";
		private static readonly ZString sData = "data";
		private static readonly ZString sContentType = "content-type";
	}

	public class ZNetworkEvent : ZEvent
	{
		public readonly ZString Interface;
		public readonly ZString Address;
		public readonly bool IsUp;

		public ZNetworkEvent(IntPtr obj)
			: base(obj)
		{
			// All fields are copied before Dispose so the event stays usable after the native
			// object is released. IsUp is true only when an address is present.
			Interface = GetStringField(zInterface);
			Address = GetStringField(zAddress, null);
			IsUp = Address != null;
			Dispose();
		}

		/// <summary>
		/// Builds the event without a native object. A null address marks the interface as down.
		/// </summary>
		internal ZNetworkEvent(ZString intf, ZString address)
		{
			Interface = intf;
			Address = address;
			IsUp = Address != null;
		}

		public static readonly ZString zInterface = "interface";
		public static readonly ZString zAddress = "address";
	}

	public sealed class ZNetworkSetupEvent : ZResponseEvent
	{
		public ZNetworkSetupEvent(IntPtr obj)
			: base(obj)
		{}

		/// <summary>
		/// The booleans cross to native code as 1 or 0, and ForceListing and Quiet read them back
		/// with a nonzero check.
		/// </summary>
		internal ZNetworkSetupEvent(bool forceListing, bool quiet)
			: base(NZNetworkSetupEvent_Create(forceListing ? 1 : 0, quiet ? 1 : 0))
		{}

		private static readonly ZString sForceListing = "ForceListing";
		private static readonly ZString sQuiet = "Quiet";
		
		public bool ForceListing { get { return (GetIntField(sForceListing) != 0); } }
		public bool Quiet { get { return (GetIntField(sQuiet) != 0); } }

		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern IntPtr NZNetworkSetupEvent_Create(int forceListing, int quiet);
	}

	public sealed class ZUserRequestsWifiDisconnectEvent : ZEvent
	{
	}

	public sealed class ZNetworkConnectedEvent : ZEvent
	{
		internal ZNetworkConnectedEvent(bool connected)
		{
			// Constructing this event also pushes the connected state into the native network
			// manager, so creating it has an effect beyond the event itself.
			Connected = connected; NZNetworkManager_SetNetworkConnected(connected ? 1 : 0);
		}
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern void NZNetworkManager_SetNetworkConnected(int connected);

		public readonly bool Connected;
	}

	internal sealed class ZUSBPowerEvent : ZEvent
	{
		internal ZUSBPowerEvent(ZNetworkManager.USBPowerState state)
		{
			State = state;
		}

		public readonly ZNetworkManager.USBPowerState State;
	}

	// wifi password prompting
	public class NetworkKeyPromptEvent : ZEvent
	{
		/// <summary>
		/// The access point whose key the user is being asked for.
		/// </summary>
		public ZWiFiAccessPoint AccessPoint;
	
		public NetworkKeyPromptEvent(ZWiFiAccessPoint ap)
		{
			AccessPoint = ap;
		}
	}						
}
