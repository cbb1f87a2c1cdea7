using System;
using System.Runtime.InteropServices;
using System.Threading;
using ZAP.Core;

namespace ZAP.Network
{
	/// <summary>
	/// Managed handle on the native WiFi interface, created by Component.Init and released by
	/// Component.Shutdown. Properties read the native fields on every access.
	/// </summary>
	public sealed class ZWiFi : ZObject
	{
		public class Component : ZComponent
		{
			public Component()
			{
			}

			private static readonly Type[] dependencies = new Type[]
				{
					typeof(ZAPManager.Component)
				};

			public override Type[] Dependencies
			{
				get { return dependencies; }
			}

			public override void Init()
			{
				ZWiFi.Init();
			}

			public override void Shutdown()
			{
				ZWiFi.Shutdown();
			}
		}

		#region Singleton implementation

		private static ZWiFi instance;

		public static ZWiFi Instance
		{
			get { return instance; }
		}

		private static void Init()
		{
			instance = new ZWiFi(NZWiFi_Instance());
		}

		private static void Shutdown()
		{
			instance.Dispose();
			instance = null;
		}

		#endregion

		#region P/Invoke

		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern IntPtr NZWiFi_Instance();

		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern IntPtr NZWiFi_GetPreferredNetworks();

		/// <summary>
		/// ssid may be NULL for a scan of all networks.
		/// </summary>
		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern ZResultCode NZWiFi_Scanning(IntPtr wifi, int enable, IntPtr ssid);

		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern ZResultCode NZWiFi_Connect(IntPtr wifi, IntPtr accessPoint);

		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern ZResultCode NZWiFi_Disconnect(IntPtr wifi);

		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern ZResultCode NZWiFi_SetScanParams(IntPtr wifi, uint awakeSeconds, uint asleepSeconds);

		#endregion

		#region Fields

		/// <summary>
		/// Field names shared with the WiFi events (ZWiFiEvent.cs).
		/// </summary>
		public static readonly ZString sStatus = "status";
		public static readonly ZString sSignal = "signal";
		public static readonly ZString sBytes = "bytes";
		public static readonly ZString sAccessPoint = "accessPoint";

		private static readonly ZString sConnected = "connected";
		private static readonly ZString sConfigured = "configured";
		private static readonly ZString sPower = "power";
		private static readonly ZString sPowerSave = "powerSave";
		private static readonly ZString sFlightMode = "flightMode";
		private static readonly ZString sDisconnectCause = "disconnectCause";
		private static readonly ZString sMACAddress = "macAddress";

		#endregion

		public delegate void SignalStrengthChangeDelegate(int signal, int bytesPerSecond);
		public delegate void StatusChangeDelegate(ZWiFiStatus status);

		/// <summary>
		/// Authentication of a saved network. Only None, an open network, is named; any other
		/// native value means the network needs a key.
		/// </summary>
		public enum EAuthType
		{
			None = 0,
		}

		public ZWiFi(IntPtr obj) : base(obj)
		{
		}

		#region Properties

		public ZWiFiStatus Status
		{
			get { return (ZWiFiStatus)GetIntField(sStatus, (int)ZWiFiStatus.Unknown); }
		}

		public bool Connected
		{
			get { return (GetIntField(sConnected) != 0); }
		}

		/// <summary>
		/// Set once the connected network has passed its check; ZWiFiSetup treats an unconfigured
		/// link as not usable yet.
		/// </summary>
		public bool Configured
		{
			get { return (GetIntField(sConfigured) != 0); }
			set { SetIntField(sConfigured, value ? 1 : 0); }
		}

		public bool Power
		{
			get { return (GetIntField(sPower) != 0); }
			set { SetIntField(sPower, value ? 1 : 0); }
		}

		public bool PowerSave
		{
			get { return (GetIntField(sPowerSave) != 0); }
			set { SetIntField(sPowerSave, value ? 1 : 0); }
		}

		public bool FlightMode
		{
			get { return (GetIntField(sFlightMode) != 0); }
			set { SetIntField(sFlightMode, value ? 1 : 0); }
		}

		/// <summary>
		/// Why the last connection ended or failed.
		/// </summary>
		public ZWiFiDisconnectCause DisconnectCause
		{
			get { return (ZWiFiDisconnectCause)GetIntField(sDisconnectCause, (int)ZWiFiDisconnectCause.Unknown); }
		}

		/// <summary>
		/// The signal strength percentage. 0 = no signal, 100 = best signal.
		/// </summary>
		public int Signal
		{
			get { return GetIntField(sSignal, 0); }
		}

		/// <summary>
		/// MAC address of the device's own WiFi interface, or null when unknown.
		/// </summary>
		public ZString MACAddress
		{
			get { return GetStringField(sMACAddress, null); }
		}

		/// <summary>
		/// The access point currently joined, or null.
		/// </summary>
		public ZWiFiAccessPoint AccessPoint
		{
			get { return (ZWiFiAccessPoint)GetZObjectField(sAccessPoint); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// The list is kept by the native side, so changes made through it persist.
		/// </summary>
		public static ZWiFiNetworkList GetPreferredNetworks()
		{
			return new ZWiFiNetworkList(NZWiFi_GetPreferredNetworks());
		}

		public void Scanning(bool enable)
		{
			Scanning(enable, null);
		}

		/// <summary>
		/// Starts or stops scanning. A non-null ssid also probes for that (hidden) network. Each
		/// access point seen is sent as a ZWiFiAccessPointEvent, and the end of the scan as a
		/// ZWiFiStatusEvent with status Scanned.
		/// </summary>
		public void Scanning(bool enable, ZString ssid)
		{
			ZResultCode result = NZWiFi_Scanning(_obj, enable ? 1 : 0, (ssid == null) ? IntPtr.Zero : ssid._obj);
			if (result != ZResultCode.OK)
			{
				throw new ZException(result, "{0}.Scanning({1}, {2})", this, enable, ssid);
			}
		}

		public void Connect(ZWiFiAccessPoint ap)
		{
			ZResultCode result = NZWiFi_Connect(_obj, ap._obj);
			if (result != ZResultCode.OK)
			{
				throw new ZException(result, "{0}.Connect({1})", this, ap);
			}
		}

		public void Disconnect()
		{
			ZResultCode result = NZWiFi_Disconnect(_obj);
			if (result != ZResultCode.OK)
			{
				throw new ZException(result, "{0}.Disconnect()", this);
			}
		}

		/// <summary>
		/// Background scan intervals in seconds while awake and asleep; zero means no scanning in
		/// that power state.
		/// </summary>
		public void SetScanParams(uint awakeSeconds, uint asleepSeconds)
		{
			ZResultCode result = NZWiFi_SetScanParams(_obj, awakeSeconds, asleepSeconds);
			if (result != ZResultCode.OK)
			{
				throw new ZException(result, "{0}.SetScanParams({1}, {2})", this, awakeSeconds, asleepSeconds);
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Events are requested from the distributor when a thread adds its first listener and
		/// released when its last one is removed.
		/// </summary>
		public event StatusChangeDelegate OnStatusChange
		{
			add
			{
				WiFiProxy proxy = WiFiProxy.MyProxy;
				if (proxy.statusChangeDelegates == null)
					ZEventDistributor.Instance.RequestEvent(typeof(ZWiFiStatusEvent));
				proxy.statusChangeDelegates += value;
			}
			remove
			{
				WiFiProxy proxy = WiFiProxy.MyProxy;
				proxy.statusChangeDelegates -= value;
				if (proxy.statusChangeDelegates == null)
					ZEventDistributor.Instance.UnrequestEvent(typeof(ZWiFiStatusEvent));
			}
		}

		public event SignalStrengthChangeDelegate OnSignalStrengthChange
		{
			add
			{
				WiFiProxy proxy = WiFiProxy.MyProxy;
				if (proxy.signalStrengthChangeDelegates == null)
					ZEventDistributor.Instance.RequestEvent(typeof(ZWiFiSignalEvent));
				proxy.signalStrengthChangeDelegates += value;
			}
			remove
			{
				WiFiProxy proxy = WiFiProxy.MyProxy;
				proxy.signalStrengthChangeDelegates -= value;
				if (proxy.signalStrengthChangeDelegates == null)
					ZEventDistributor.Instance.UnrequestEvent(typeof(ZWiFiSignalEvent));
			}
		}

		/// <summary>
		/// One proxy per thread, kept in a thread-local slot, so listeners are called on the
		/// context of the thread that added them.
		/// </summary>
		internal sealed class WiFiProxy : IZEventHandler
		{
			private static readonly LocalDataStoreSlot proxySlot = Thread.AllocateDataSlot();

			internal ZString name;
			internal StatusChangeDelegate statusChangeDelegates;
			internal SignalStrengthChangeDelegate signalStrengthChangeDelegates;

			internal WiFiProxy()
			{
				name = ZString.Concat("ZWiFi.Proxy.", ZContext.Context.Name);
				ZContext.Context.RegisterEventHandler(this, typeof(ZWiFiStatusEvent));
				ZContext.Context.RegisterEventHandler(this, typeof(ZWiFiSignalEvent));
				Thread.SetData(proxySlot, this);
			}

			internal static WiFiProxy MyProxy
			{
				get
				{
					WiFiProxy proxy = Thread.GetData(proxySlot) as WiFiProxy;
					if (proxy == null)
						proxy = new WiFiProxy();
					return proxy;
				}
			}

			public ZString Name
			{
				get { return name; }
			}

			public bool HandleEvent(ZEvent evt)
			{
				ZWiFiStatusEvent statusEvent = evt as ZWiFiStatusEvent;
				if (statusEvent != null && statusChangeDelegates != null)
				{
					statusChangeDelegates(statusEvent.Status);
				}

				ZWiFiSignalEvent signalEvent = evt as ZWiFiSignalEvent;
				if (signalEvent != null && signalStrengthChangeDelegates != null)
				{
					signalStrengthChangeDelegates(signalEvent.Signal, signalEvent.BytesPerSecond);
				}
				return false;
			}
		}

		#endregion
	}
}
