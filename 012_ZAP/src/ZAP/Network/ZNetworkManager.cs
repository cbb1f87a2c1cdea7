using System;
using System.Collections;
using Interop = System.Runtime.InteropServices;

using ZAP.Core;

namespace ZAP.Network
{
	/// <summary>
	/// Tracks which non-USB interfaces are up and announces ZNetworkConnectedEvent only when the
	/// count of up interfaces changes.
	/// </summary>
	public class ZNetworkManager : IZEventHandler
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
				ZNetworkManager.Init();
			}

			public override void Shutdown()
			{
				ZNetworkManager.Shutdown();
			}
		}
		
		
		#region Singleton implementation

		private static ZNetworkManager	instance;

		public static ZNetworkManager Instance
		{
			get { return instance; }
		}

		#endregion


		#region Delegate definitions for callbacks

		public delegate void NetworkConnectedDelegate(bool connected);
		public delegate void USBPowerDelegate(USBPowerState state);

		#endregion


		#region IZEventHandler implementation

		private Hashtable		networks;

		public static readonly ZString sWiFiIntf	= "wifi0";
		public static readonly ZString sUsbIntf		= "usb0";

		private static readonly ZString sNetworkManager	= "NetworkManager";

		public ZString			Name
		{ 
			get { return sNetworkManager; }
		}

		/// <summary>
		/// Events for interfaces whose names start with "usb0" are dropped before they reach the
		/// table, so USB never counts as up here.
		/// </summary>
		public bool HandleEvent(ZEvent evt)
		{
			ZNetworkEvent nEvt = evt as ZNetworkEvent;
			if (nEvt != null)
			{
				if (nEvt.Interface.StartsWith(sUsbIntf))
				{
					// Ignore USB network state
					return false;
				}

				// Keep track of transitions up and down for this interface
				ZNetworkEvent oldEvt = (ZNetworkEvent)networks[nEvt.Interface];

				// Log that the old is now gone
				if (oldEvt != null && ZLog.LogPreflight(ZLog.ID.IP))
				{
					// Time the previous state for this interface lasted, logged before the table
					// changes.
					long up = (ZTime.Now - oldEvt.Time);
					ZLog.Log(ZLog.ID.IP, ZString.Format("{0},1,{1},{2}", nEvt.Interface, up, oldEvt.Address));
				}

				// The count is taken before the change. If an interface already up reports up
				// again, or one already down reports down, the count does not move and no event is
				// sent.
				int old = networks.Count;

				// Add or remove network
				if (nEvt.IsUp)
				{
					if (oldEvt == null && ZLog.LogPreflight(ZLog.ID.IP))
					{
						ZLog.Log(ZLog.ID.IP, ZString.Format("{0},1,0,{1}", nEvt.Interface, nEvt.Address));
					}
					networks[nEvt.Interface] = nEvt;
				}
				else
				{
					networks.Remove(nEvt.Interface);
					if (ZLog.LogPreflight(ZLog.ID.IP))
					{
						ZLog.Log(ZLog.ID.IP, ZString.Format("{0},0,0,0.0.0.0", nEvt.Interface));
					}
				}

				// As long as a change has occurred, distribute event
				if (old != networks.Count)
				{
					// Carries true while at least one interface remains up. For example, with two
					// links up, losing one sends nothing, and losing the second sends false.
					ZEventDistributor.Instance.DistributeEvent(new ZNetworkConnectedEvent((networks.Count > 0)));
				}
			}

			return false;
		}

		#endregion


		#region Constructor and protected data

		/// <summary>
		/// Registers on the root context, so interface tracking runs there. The native callback is
		/// added as an OnNetworkConnected listener on the thread that calls Init.
		/// </summary>
		private ZNetworkManager()
		{
			ZEventDistributor.Instance.RequestEvent(typeof(ZNetworkEvent), ZAPManager.Instance.RootContext);
			
			ZAPManager.Instance.RootContext.RegisterEventHandler(this, typeof(ZNetworkEvent));

			this.networks = new Hashtable();

			OnNetworkConnected += new NetworkConnectedDelegate(CallNativeOnNetworkConnected);
		}

		#endregion


		#region Properties

		public bool NetworkPresent
		{
			get { return networks.Count > 0; }
		}

		/// <summary>
		/// Returns the live table keyed by interface name, with the latest up event as each value.
		/// Callers see changes as they happen and can alter it.
		/// </summary>
		public Hashtable Addresses
		{
			get { return networks; }
		}

		#endregion


		#region Lifecycle management

		private static void Init()
		{
			instance = new ZNetworkManager();
		}

		private static void Shutdown()
		{
			instance = null;
		}

		#endregion


		/// <summary>
		/// When ignoreUsb is true, a sole "usb0" entry counts as no network. HandleEvent never adds
		/// that key, so this check only matters if the table is filled some other way.
		/// </summary>
		public bool IsNetworkPresent(bool ignoreUsb)
		{
			if (ignoreUsb && networks.Count == 1 && this.IsUp(sUsbIntf))
			{
				return false;
			}
			return networks.Count > 0;
		}

		public bool IsUp(ZString intf)
		{
			return (networks[intf] != null);
		}

		public void SetupQuietly()
		{
			// Sends the setup request only when no non-USB link is up.
			if (!IsNetworkPresent(true)) // Do not setup network due to USB networking
			{
				ZContext.Context.WriteLine("ZNetworkManager: Setup network quietly");
				ZEventDistributor.Instance.DistributeEvent(new ZNetworkSetupEvent(false, true));
			}
		}

		/// <summary>
		/// USB networking is ignored by default.
		/// </summary>
		public bool Setup()
		{
			return Setup(true);
		}

		/// <summary>
		/// The device can be configured to set up a secondary network when
		/// on the cradle/usb/power. If this is enabled, it means that the
		/// USB network may be present even if the device does not have an IP
		/// address configured. A software engineer can ignore the USB networks
		/// by passing true for the "ignoreUsb" parameter. Unfortunately, this
		/// will also ignore the situation where USB networking is enabled and
		/// the device does have a legit DHCP lease.
		/// </summary>
		/// <param name="ignoreUsb">True will cause this to ignore USB networking</param>
		/// <returns>True if network is present false if not</returns>
		public bool Setup(bool ignoreUsb)
		{
			if (!IsNetworkPresent(ignoreUsb))
			{
				ZEventDistributor.Instance.DistributeEvent(new ZNetworkSetupEvent(false, false));
				return false;
			}
			return true;
		}

		public void List()
		{
			ZEventDistributor.Instance.DistributeEvent(new ZNetworkSetupEvent(true, false));
		}

		/// <summary>
		/// After a failed setup, the current state is re-announced so that listeners waiting on
		/// setup still get an answer.
		/// </summary>
		internal void SetupDone(bool success)
		{
			if (!success)
			{
				ZEventDistributor.Instance.DistributeEvent(new ZNetworkConnectedEvent(this.NetworkPresent));
			}
		}

		public void FlushDNS()
		{
			ZResultCode rc = NZNetworkManager_FlushDNS();
			if (rc != ZResultCode.Success)
			{
				throw new ZException(rc, "ZNetworkManager.FlushDNS()");
			}
		}

		[Interop::DllImport("__Internal", CallingConvention=Interop::CallingConvention.Winapi, CharSet=Interop::CharSet.Ansi)] private static extern void NZUSB_Set_IP_Mode();
		[Interop::DllImport("__Internal", CallingConvention=Interop::CallingConvention.Winapi, CharSet=Interop::CharSet.Ansi)] private static extern void NZUSB_Set_MTP_Mode();
		[Interop::DllImport("__Internal", CallingConvention=Interop::CallingConvention.Winapi, CharSet=Interop::CharSet.Ansi)] private static extern int GetUSBMode();
		[Interop::DllImport("__Internal", CallingConvention=Interop::CallingConvention.Winapi, CharSet=Interop::CharSet.Ansi)] private static extern void NZNetworkManager_USBPowerGet(out USBPowerState state);
		[Interop::DllImport("__Internal", CallingConvention=Interop::CallingConvention.Winapi, CharSet=Interop::CharSet.Ansi)] private static extern void NZNetworkManager_USBConnected(out int connected);
		[Interop::DllImport("__Internal", CallingConvention=Interop::CallingConvention.Winapi, CharSet=Interop::CharSet.Ansi)] private static extern void NZNetworkManager_USBPowerSet(USBPowerState state);
		[Interop::DllImport("__Internal", CallingConvention=Interop::CallingConvention.Winapi, CharSet=Interop::CharSet.Ansi)] private static extern void NZNetworkManager_CallOnNetworkConnected(int connected);
		[Interop::DllImport("__Internal", CallingConvention=Interop::CallingConvention.Winapi, CharSet=Interop::CharSet.Ansi)] private static extern ZResultCode NZNetworkManager_FlushDNS();
		[Interop::DllImport("__Internal", CallingConvention=Interop::CallingConvention.Winapi, CharSet=Interop::CharSet.Ansi)] private static extern void NZNetworkManager_ExtendDisconnectTimeout(int seconds);
		[Interop::DllImport("__Internal", CallingConvention=Interop::CallingConvention.Winapi, CharSet=Interop::CharSet.Ansi)] private static extern int	 NZNetworkManager_IsIPAddress(nint str);

		public enum USBPowerState
		{
			Off = 0,
			On = 1,
		}

		/// <summary>
		/// Setting the value both applies it natively and announces it. Power listeners therefore
		/// hear every set, even when the value does not change.
		/// </summary>
		public USBPowerState USBPower
		{
			get
			{
				USBPowerState state;
				NZNetworkManager_USBPowerGet(out state);
				return state;
			}
			set
			{
				NZNetworkManager_USBPowerSet(value);
				ZEventDistributor.Instance.DistributeEvent(new ZUSBPowerEvent(value));
			}
		}

		/// <summary>
		/// Events from the distributor are requested only when a thread's first listener is added
		/// and released when its last one is removed. Adding and removing must be balanced per
		/// thread.
		/// </summary>
		public static event NetworkConnectedDelegate OnNetworkConnected
		{
			add
			{
				ZNetworkConnectedProxy proxy = ZNetworkConnectedProxy.MyZNetworkConnectedProxy;

				if (proxy.networkConnectedDelegates == null)
				{
					ZEventDistributor.Instance.RequestEvent(typeof(ZNetworkConnectedEvent));
				}
				proxy.networkConnectedDelegates += value;
			}
			remove
			{
				ZNetworkConnectedProxy proxy = ZNetworkConnectedProxy.MyZNetworkConnectedProxy;

				proxy.networkConnectedDelegates -= value;
				if (proxy.networkConnectedDelegates == null)
				{
					ZEventDistributor.Instance.UnrequestEvent(typeof(ZNetworkConnectedEvent));
				}
			}
		}


		/// <summary>
		/// Power listeners also need ZUSBEvent, because the proxy turns a USB disconnect into Off.
		/// </summary>
		public static event USBPowerDelegate OnUSBPower
		{
			add
			{
				ZNetworkConnectedProxy proxy = ZNetworkConnectedProxy.MyZNetworkConnectedProxy;

				if (proxy.usbPowerDelegates == null)
				{
					ZEventDistributor.Instance.RequestEvent(typeof(ZUSBPowerEvent));
					ZEventDistributor.Instance.RequestEvent(typeof(ZUSBEvent));
				}
				proxy.usbPowerDelegates += value;
			}
			remove
			{
				ZNetworkConnectedProxy proxy = ZNetworkConnectedProxy.MyZNetworkConnectedProxy;

				proxy.usbPowerDelegates -= value;
				if (proxy.usbPowerDelegates == null)
				{
					ZEventDistributor.Instance.UnrequestEvent(typeof(ZUSBPowerEvent));
					ZEventDistributor.Instance.UnrequestEvent(typeof(ZUSBEvent));
				}
			}
		}


		public bool USBCableConnected()
		{
			int connected = 0;
			NZNetworkManager_USBConnected(out connected);

			// Any native value other than 1 means not connected.
			return (connected == 1);
		}

		public void SetIpMode()
		{
			NZUSB_Set_IP_Mode();
		}


		/// <summary>
		/// The native mode 1 means IP and 0 means MTP. Any other value makes both getters false.
		/// </summary>
		public bool GetIpMode()
		{
			return (GetUSBMode() == 1);
			
		}
		public void SetMtpMode()
		{
			NZUSB_Set_MTP_Mode();
		}


		public bool GetMtpMode()
		{
			return (GetUSBMode() == 0);
			
		}

		void CallNativeOnNetworkConnected(bool connected)
		{
			NZNetworkManager_CallOnNetworkConnected(connected ? 1 : 0);
		}

		/// <summary>
		/// Extend the amount of inactive time before the network driver will shut down.
		/// </summary>
		/// <param name="appNameForDebugging">Application name to log</param>
		/// <param name="seconds">Minimum number of seconds to remain on before shutting down.</param>
		public void RequestMoreSecondsOfWifi(ZString appNameForDebugging, uint seconds)
		{
			// Values above int.MaxValue become negative after the cast. The app name is not used.
			NZNetworkManager_ExtendDisconnectTimeout((int)seconds);
		}

		private static readonly ZString sWiFiCertificationModeRegKey = "zap.znetworkmanager.wifiCertificationMode";

		/// <summary>
		/// Sets whether WiFi certification mode should be enabled upon reboot.
		/// </summary>
		/// <param name="enable">True if WiFi certification parameter should be enabled</param>
		public void EnableWiFiCertificationMode(bool enable)
		{
			ZRegistry.Instance.SetLong(sWiFiCertificationModeRegKey, (enable ? 1 : 0));
		}
		
		/// <summary>
		/// Determines if the WiFi Certification mode flag is set in the registry.
		/// Please call EnableWiFiCertificationMode to enable this mode on next reboot.
		/// </summary>
		/// <returns>Whether WiFi certification mode is set</returns>
		public bool IsWifiCertificationModeEnabled()
		{
			long result = ZRegistry.Instance.GetLong(sWiFiCertificationModeRegKey, 0);
			// Any nonzero stored value counts as enabled. A missing key defaults to 0, which means
			// disabled.
			return !(result == 0);
		}

		// Returns whether or not a string is a valid IP address
		public bool IsIPAddress(ZString str)
		{
			if (str == null)
			{
				return false;
			}

			// Passes the native string handle directly. A null string returns false before any
			// native call.
			return (NZNetworkManager_IsIPAddress(str._obj) != 0);
		}

	}
}
