/*
 * Settings page showing WiFi state: status message, network name, IP address, MAC address, BSSID
 * and the Lua scripts version. The rows are filled in the constructor and again on each WiFi
 * status change while the node is active. That refresh comes through a delegate subscribed on
 * activation and removed on deactivation. The page also supplies a drawer with connect or
 * disconnect and choose-network options, and a one-line status for list display.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.Lua;
using ZAP.Network;
using Valrolio.Gizmos;
using Products.Settings;

namespace Valrolio.Settings
{

public class ValrolioSetWifiStatus : SettingsNodeInfoWithStatus, IDrawerProvider
{
	ZString sOn = new ZString("On");
	ZString	sOff = new ZString("Off");
	ZString	sNone = new ZString("None");
	ZString	sNa = new ZString("NA");
	ZString	sConnected = new ZString("Connected");
	ZString	sNotConnected = new ZString("Not connected");
	ZString	sPasswordFailed = new ZString("Password failed");
	ZString	sIpAddressFailed = new ZString("IP Address failed");
	ZString	sOutOfRange = new ZString("Network Lost");
	ZString	sAccessPointErr = new ZString("Cannot connect to AP");
	ZString	sBadProfileErr = new ZString("Security Mismatch");
	ZString sFlightMode = new ZString("FlightMode");
	ZString	sNetAuthFailErr = new ZString("Network login failed");
	ZString	sNetBadPortalErr = new ZString("Network check failed");
	ZString	sNetUnknownErr = new ZString("Internet check failed");

	/// <summary>
	/// Created once in the constructor so that the same delegate instance can be both added to and
	/// removed from OnStatusChange.
	/// </summary>
	ZWiFi.StatusChangeDelegate	myStatusChangeDelegate;


	SettingsInfo WifiStatus = new SettingsInfoType3(new ZString("Status:"));
	SettingsInfo WifiNetwork = new SettingsInfoType3(new ZString("Network:"));
	SettingsInfo WifiIpAddress = new SettingsInfoType3(new ZString("IP Address:"));
	SettingsInfo WifiMacAddressTitle = new SettingsInfoType3(new ZString("MAC Address:"));
	SettingsInfo WifiMacAddressValue = new SettingsInfoType3();
	SettingsInfo WifiBssIdTitle = new SettingsInfoType3(new ZString("BSSID:"));
	SettingsInfo WifiBssIdValue = new SettingsInfoType3();
	SettingsInfo WifiLuaVersion = new SettingsInfoType3(new ZString("Scripts Version:"));


	public ValrolioSetWifiStatus()
	{
		SettingsInfo dotted = new SettingsInfoType1();

		Info.Add(WifiStatus);
		Info.Add(WifiNetwork);
		Info.Add(dotted);
		Info.Add(WifiIpAddress);
		Info.Add(dotted);
		Info.Add(WifiMacAddressTitle);
		Info.Add(WifiMacAddressValue);
		Info.Add(dotted);
		Info.Add(WifiBssIdTitle);
		Info.Add(WifiBssIdValue);
		Info.Add(dotted);
		Info.Add(WifiLuaVersion);
		
		myStatusChangeDelegate = new ZWiFi.StatusChangeDelegate(HandleStatusChange);
		
		// Fills the rows right away so the page has values before any status change arrives.
		UpdateInfo();
	}

	public override ZString Status
	{
		get
		{
			// A connection without an access point counts as not connected, so ConnectedStatus
			// only runs when an access point is present.
			if (!ZWiFi.Instance.Connected || ZWiFi.Instance.AccessPoint == null)
				return sNotConnected;
			return ConnectedStatus();
		}
	} 

	bool WifiPowered
	{
		get { return ZWiFi.Instance.Power; }  
	}

	bool WifiConnected 
	{
		get{ return ZWiFi.Instance.Connected; }
	}
	
	/// <summary>
	/// Checks run in priority order: flight mode, power off, connected with an access point, then
	/// network-check failures, then the recorded disconnect cause.
	/// </summary>
	ZString WifiStatusMsg
	{
		get
		{
			if (ZWiFi.Instance.FlightMode)
				return sFlightMode;
			if (!WifiPowered)
				return sOff;
			if (WifiPowered && WifiConnected && (ZWiFi.Instance.AccessPoint != null) )
				return sConnected;

			ZCheckNetworkStatus nwStatus = ZNetworkProvider.Instance.NetworkCheckStatus;
			// Network-check results other than the three listed fall through to the disconnect
			// cause.
			if (WifiPowered && !WifiConnected && nwStatus != ZCheckNetworkStatus.Success )
			{
				switch (nwStatus)
				{
					case ZCheckNetworkStatus.AuthFailed: 	return sNetAuthFailErr;
					case ZCheckNetworkStatus.BadPortal:		return sNetBadPortalErr;
					case ZCheckNetworkStatus.Unknown:		return sNetUnknownErr;
				}
			}
			
			switch(ZWiFi.Instance.DisconnectCause)
			{
				// Unknown, self-initiated and unlisted causes all show plain not-connected.
				case ZWiFiDisconnectCause.Unknown: 			return sNotConnected; 
				case ZWiFiDisconnectCause.BadPassword: 		return sPasswordFailed;
				case ZWiFiDisconnectCause.DHCPFailure: 		return sIpAddressFailed;
				case ZWiFiDisconnectCause.OutOfRange: 		return sOutOfRange;
				case ZWiFiDisconnectCause.AccesspointError: return sAccessPointErr;
				case ZWiFiDisconnectCause.BadProfile: 		return sBadProfileErr;
				case ZWiFiDisconnectCause.SelfDisconnect: 	return sNotConnected;
				default: 									return sNotConnected;
			}
		}
	}

	#region IZEventHandler Members

	public override void NodeActivated()
	{
		ZWiFi.Instance.OnStatusChange += myStatusChangeDelegate;
	}

	public override void NodeDeactivated()
	{
		ZWiFi.Instance.OnStatusChange -= myStatusChangeDelegate;
	}
	
	public void HandleStatusChange(ZWiFiStatus status)
	{
		UpdateInfo();
	}

	#endregion

	#region SettingsManager.Page

	public override void UpdateInfo()
	{
		// Collect latest status
		WifiMacAddressValue.Value = ZWiFi.Instance.MACAddress != null ? ZWiFi.Instance.MACAddress : sNa;
		WifiLuaVersion.Value = ZLuaState.GetVersion();
		WifiStatus.Value = WifiStatusMsg;
		
		// Get the access point.
		ZWiFiAccessPoint ap = ZWiFi.Instance.AccessPoint;
		// Network, IP and BSSID come from the access point only when connected to one; otherwise
		// all three show None.
		if (WifiConnected && ap != null)
		{
			WifiNetwork.Value = ap.ESSID;
			WifiIpAddress.Value = ap.IPAddress;
			WifiBssIdValue.Value = ap.MACAddress;
		} else {
			WifiNetwork.Value = sNone;
			WifiIpAddress.Value = sNone;
			WifiBssIdValue.Value = sNone;
		}
		// Signals the page to redraw with the new row values.
		DataChanged();	
	}

	ZString ConnectedStatus()
	{
		ZWiFiAccessPoint ap = ZWiFi.Instance.AccessPoint;
		return ZString.Format("Connected to \"{0}\"", ap.ESSID.ToString());
	}
	
	#endregion

	#region ZAP.Gizmos.IDrawerProvider Members

	/// <summary>
	/// The first option depends on the connection state at the moment the drawer is built:
	/// Disconnect when connected, Connect otherwise. Choose Network is always offered.
	/// </summary>
	public DrawerAlertArgs GetDrawerAlertArgs(int whichDrawer)
	{
		ValrolioDrawerAlertArgs args = new ValrolioDrawerAlertArgs(whichDrawer);

		if (WifiConnected)
		{	args.AddOption(new DrawerOption("Disconnect WiFi", HandlePowerOffWiFiOption, null));
		} 
		else
		{	args.AddOption(new DrawerOption("Connect WiFi", HandlePowerOnWiFiOption, null));
		}
		
		args.AddOption(new DrawerOption("Choose Network...", HandleChooseNetworkOption, null));
		
		return args;
	}

	public bool ShouldShowDrawerTab(int whichDrawer)
	{
		// Only drawer 0 shows a tab.
		return whichDrawer == 0;
	}
	
	public void	HandlePowerOnWiFiOption(object ignore)
	{
		ZNetworkManager.Instance.Setup();
	}

	/// <summary>
	/// Powering WiFi off also pops this page off the settings stack.
	/// </summary>
	public void	HandlePowerOffWiFiOption(object ignore)
	{
		ZWiFi.Instance.Power = false;
		ValrolioSettingsNavigation.Instance.PageStack.Pop();
	}

	public void	HandleChooseNetworkOption(object ignore)
	{
		ZNetworkManager.Instance.List();
	}

	#endregion
}

}
