/*
 * Runs a WiFi setup state machine on top of the shared ZWiFi device. Callers start, list, connect,
 * log in, cancel or finish, and incoming WiFi status and access point events move the status
 * forward. Access point events fill a table keyed by MAC address that keeps the strongest entry
 * for each matching network. A finished scan then either connects to a preferred network or moves
 * to Listing. Each status change is broadcast as a ZWiFiSetupEvent, which a per-thread proxy
 * passes to subscribed delegates. Component.Init must run before Instance returns anything but
 * null.
 */
namespace ZAP.Network
{

using System;
using System.Collections;
using System.Threading;
using ZAP.Core;
using ZAP.Device;

/// <summary>
/// One instance is created by Component.Init, and it handles WiFi status and access point events in
/// the context that constructs it.
/// </summary>
public class ZWiFiSetup : IZEventHandler
{
	private ZWiFi wifi;
	/// <summary>
	/// Unknown until the first WiFi event or Start; Done means no setup is running.
	/// </summary>
	private ZWiFiSetupStatus status;
	private Hashtable accesspoints;
	/// <summary>
	/// When true, a finished scan goes to Listing instead of picking a preferred network.
	/// </summary>
	private bool listing;
	private bool reconnect;
	/// <summary>
	/// When true, a scan that ends without a usable preferred network is reported as Failed instead
	/// of Listing.
	/// </summary>
	private bool quiet;
	/// <summary>
	/// Set by Relist so the next Scanned event only re-broadcasts the current status.
	/// </summary>
	private bool relisting;
	/// <summary>
	/// Stops the WiFi resource from being requested twice while a grant is pending.
	/// </summary>
	private bool requestedResource;
	
	private ZWiFiAccessPoint accesspoint;
	/// <summary>
	/// SSID passed to List; access points with this ESSID are marked Hidden, and after the scan the
	/// matching one is kept in hiddenAP.
	/// </summary>
	private ZString hiddenTarget;
	private ZWiFiAccessPoint hiddenAP;
	
	private static readonly ZString sZWiFiSetup = "ZWiFiSetup";
	/// <summary>
	/// When true, a new connection is verified through the network provider (Checking) before it is
	/// reported as Connected.
	/// </summary>
	private static bool wifiPing = true;
	
	private ZWiFiSetup()
	{
		wifi = ZWiFi.Instance;
		accesspoints = new Hashtable();
		listing = false;
		quiet = false;
		relisting = false;
		requestedResource = false;
		status = ZWiFiSetupStatus.Unknown;

		ZEventDistributor.Instance.RequestEvent(typeof(ZWiFiStatusEvent));
		ZContext.Context.RegisterEventHandler(this, typeof(ZWiFiStatusEvent));
		ZEventDistributor.Instance.RequestEvent(typeof(ZWiFiAccessPointEvent));
		ZContext.Context.RegisterEventHandler(this, typeof(ZWiFiAccessPointEvent));
		ZEventDistributor.Instance.RequestEvent(typeof(ZHTTPResponse));
	}
	
	public static ZWiFiSetup Instance
	{
		get {
			return instance;
		}
	}
	
	/// <summary>
	/// Enable the network manager to switch back into foreground.
	/// </summary>
	public bool Quiet 
	{
		get {
			return quiet;
		}
		set {
			// Setting true is ignored; only clearing quiet has an effect.
			if (value == false) {
				quiet = false;
				if (wifi.FlightMode) {
					SetStatus(ZWiFiSetupStatus.FlightMode);
					return;
				}
				// From a finished or failed state, leaving quiet starts a fresh scan; otherwise
				// the current status is re-broadcast so listeners catch up.
				switch (status)
				{
				/* don't surprise the user when recovering from all badness. */
				case ZWiFiSetupStatus.Failed:
				case ZWiFiSetupStatus.BadPassword:
				case ZWiFiSetupStatus.AuthNeeded:
				case ZWiFiSetupStatus.AuthFailed:
				case ZWiFiSetupStatus.Done:
					wifi.Scanning(true);
					SetStatus(ZWiFiSetupStatus.Looking);
					break;
				default:
					ZEventDistributor.Instance.DistributeEvent(new ZWiFiSetupEvent(this));
					break;
				}
			}
		}
	}
	
	public ZWiFiSetupStatus Status {
		get {
			return status;
		}
	}
	
	public bool Listing {
		get {
			return listing;
		}
	}
	
	public ZString ESSID {
		get {
			if (accesspoint == null) {
				return null;
			}
			return accesspoint.ESSID;
		}
	}
	
	public ZString NetworkName {
		get {
			if (accesspoint == null) {
				return null;
			}
			return accesspoint.Name;
		}
	}
	
	public ZWiFiAccessPoint AccessPoint {
		get {
			return accesspoint;
		}
	}
	
	public ZWiFiAccessPoint HiddenAP {
		get {
			return hiddenAP;
		}
	}
	
	/// <summary>
	/// Builds a new sorted list on each call, so callers can change it without touching the table;
	/// the order comes from the access points' own comparison.
	/// </summary>
	public ArrayList AccessPoints {
		get {
			ArrayList array = new ArrayList(accesspoints.Values);
			array.Sort();
			return array;
		}
	}
	
    public ZString Name
    {
        get { return sZWiFiSetup; }
    }

    /// <summary>
    /// Delegates are stored per thread in the proxy, not on this instance; the first subscriber on
    /// a thread requests ZWiFiSetupEvent, and removing the last one unrequests it.
    /// </summary>
    public event StatusChangeDelegate OnStatusChange
    {
        add
        {
			WiFiSetupProxy proxy;
			
			proxy = WiFiSetupProxy.MyWiFiSetupProxy;
    	    if (proxy.statusChangeDelegates == null)
	            ZEventDistributor.Instance.RequestEvent(typeof(ZWiFiSetupEvent));
	        proxy.statusChangeDelegates += value;
		}

        remove
        {
			WiFiSetupProxy proxy;
			
			proxy = WiFiSetupProxy.MyWiFiSetupProxy;
			proxy.statusChangeDelegates -= value;
	        if (proxy.statusChangeDelegates == null)
	            ZEventDistributor.Instance.UnrequestEvent(typeof(ZWiFiSetupEvent));
		}
    }

	private static ZWiFiSetup instance;

	private static void Init()
	{
		instance = new ZWiFiSetup();
	}

	private static void Shutdown()
	{
		instance = null;
	}

	public void Start()
	{
		Start(false, false, null);
	}
	
	public void Start(bool listing, bool quiet)
	{
		Start(listing, quiet, null);
	}
	
	public void Start(bool listing, bool quiet, ZString ssid)
	{
		// Unknown and Requesting count as idle so Start can proceed; ResourceDelegate re-enters
		// Start while the status is still Requesting.
		if (status == ZWiFiSetupStatus.Unknown || status == ZWiFiSetupStatus.Requesting)
		{
			status = ZWiFiSetupStatus.Done;
		}
		if (status == ZWiFiSetupStatus.Done || status == ZWiFiSetupStatus.FlightMode)
		{
			this.quiet = quiet;
			this.listing = listing;
			if (wifi.FlightMode) {
				SetStatus(ZWiFiSetupStatus.FlightMode);
				return;
			}
			// Enabled or Failed clears state and scans; Connecting only reports; Connected rescans
			// when listing or else checks the configuration; any other WiFi state requests the
			// WiFi resource once.
			switch (wifi.Status)
			{
				case ZWiFiStatus.Enabled:
				case ZWiFiStatus.Failed:
					requestedResource = false;
					accesspoint = null;
					accesspoints.Clear();
					wifi.Scanning(true, ssid);
					SetStatus(ZWiFiSetupStatus.Looking);
					break;
				case ZWiFiStatus.Connecting:
				case ZWiFiStatus.Reconnecting:
					SetStatus(ZWiFiSetupStatus.Connecting);
					break;
				case ZWiFiStatus.Connected:
					if (listing) {
						accesspoints.Clear();
						wifi.Scanning(true, ssid);
						SetStatus(ZWiFiSetupStatus.Looking);
						break;
					}
					if (wifi.Configured) {
						SetStatus(ZWiFiSetupStatus.Connected);
					} else {
						ConfigureNetwork();
					}
					break;
				default:
					if (! requestedResource) {
						requestedResource = true;
						SetStatus(ZWiFiSetupStatus.Requesting);
						ZResourceManager.Instance.RequestResource(ZResourceManager.WiFi, new ZResourceManager.ResourceResponseDelegate(ResourceDelegate));
					}
					break;
			}
		} else {
			/* already going */
			Quiet = quiet;
		}
	}
	
	internal void SetStatus(ZWiFiSetupStatus status)
	{
		// Broadcasts only on a real change. Failed without a configured network drops the link,
		// and Cancelled clears requestedResource so a later Start can request again.
		if (this.status != status) {
			this.status = status;
			if (status == ZWiFiSetupStatus.Failed && ! wifi.Configured) {
				wifi.Disconnect();
			}
			if (status == ZWiFiSetupStatus.Cancelled) {
				requestedResource = false;
			}
			ZEventDistributor.Instance.DistributeEvent(new ZWiFiSetupEvent(this));
		}
	}

	public bool HandleEvent(ZEvent evt)
	{
		ZWiFiAccessPointEvent wape;
		ZWiFiStatusEvent wse;

		wape = (evt as ZWiFiAccessPointEvent);
		if (wape != null) {
			return HandleWiFiAccessPointEvent(wape);
		}
		wse = (evt as ZWiFiStatusEvent);
		if (wse != null) {
			return HandleWiFiStatusEvent(wse);
		}
		return false;
	}
	
	private bool HandleWiFiStatusEvent(ZWiFiStatusEvent evt)
	{	
		// When idle with nothing pending, status events are left unhandled.
		if (status == ZWiFiSetupStatus.Done && ! requestedResource && ! relisting)
			return false;
		
		switch (evt.Status)
		{
		case ZWiFiStatus.Disabled:
		case ZWiFiStatus.Disabling:
			// WiFi turning off fails any running setup and empties the table.
			if (status != ZWiFiSetupStatus.Done && status != ZWiFiSetupStatus.Unknown) {
				SetStatus(ZWiFiSetupStatus.Failed);
			}
			accesspoints.Clear();
			accesspoint = null;
			return true;
		case ZWiFiStatus.Enabling:
			return true;
		case ZWiFiStatus.Enabled:
			// Unknown and Connected become Done, Listing becomes Cancelled, and Failed stays; any
			// other status, such as Requesting after a grant, resets and starts a scan.
			switch (status)
			{
			default:
				break;
			case ZWiFiSetupStatus.Unknown:
				SetStatus(ZWiFiSetupStatus.Done);
				return true;
			case ZWiFiSetupStatus.Failed:
				return true;
			case ZWiFiSetupStatus.Listing:
				SetStatus(ZWiFiSetupStatus.Cancelled);
				return true;
			case ZWiFiSetupStatus.Connected:
				SetStatus(ZWiFiSetupStatus.Done);
				return true;
			}
			requestedResource = false;
			accesspoint = null;
			hiddenAP = null;
			accesspoints.Clear();
			SetStatus(ZWiFiSetupStatus.Looking);
			wifi.Scanning(true);
			return true;
		case ZWiFiStatus.Connected:
			// A connection this setup did not choose is ignored; otherwise the device's auth mode
			// is copied onto the chosen access point.
			if (accesspoint == null) {
				return true;
			}
			accesspoint.Auth = wifi.AccessPoint.Auth;
			if (listing) {
				accesspoints.Clear();
				wifi.Scanning(true);
				SetStatus(ZWiFiSetupStatus.Looking);
				return true;
			}
			ConfigureNetwork();
			return true;
		case ZWiFiStatus.Failed:
			// A bad password is reported directly and stops any pending reconnect.
			if (wifi.DisconnectCause == ZWiFiDisconnectCause.BadPassword) {
				reconnect = false;
				SetStatus(ZWiFiSetupStatus.BadPassword);
			} else if (reconnect) {
				reconnect = false;
				SetStatus(ZWiFiSetupStatus.Looking);
				accesspoints.Clear();
				wifi.Scanning(true);
			} else {
				SetStatus(ZWiFiSetupStatus.Failed);
			}
			return true;
		case ZWiFiStatus.Scanned:
			// A hidden-network scan goes straight to Listing, with hiddenAP set to the first
			// access point with that ESSID in sorted order, or left null.
			if (hiddenTarget != null) {
				ZString ssid;
				
				ssid = hiddenTarget;
				hiddenTarget = null;
				hiddenAP = null;
				foreach (ZWiFiAccessPoint ap2 in AccessPoints)
				{
					if (ap2.ESSID == ssid) {
						hiddenAP = ap2;
						break;
					}
				}
				SetStatus(ZWiFiSetupStatus.Listing);
				return true;
			}
			hiddenAP = null;
			if (relisting) {
				relisting = false;
				/* just trigger the listing again, to get new signal strength. */
				ZEventDistributor.Instance.DistributeEvent(new ZWiFiSetupEvent(this));
				return true;
			}
			// Example: Start(false, false) with a preferred network in range connects to it; with
			// listing true, or with no match, the status becomes Listing, or Failed if quiet.
			if (status == ZWiFiSetupStatus.Looking) {
				if (listing || ! PickNetwork()) {
					listing = false;
					if (quiet) {
						SetStatus(ZWiFiSetupStatus.Failed);
					} else {
						SetStatus(ZWiFiSetupStatus.Listing);
					}
				}
			}
			return true;
		}
		
		return false;
	}
	
	private bool HandleWiFiAccessPointEvent(ZWiFiAccessPointEvent evt)
	{
		ZWiFiAccessPoint ap;
		ZWiFiNetwork match;
		
		ap = evt.AccessPoint;
		if (hiddenTarget != null && ap.ESSID == hiddenTarget) {
			ap.Hidden = true;
		}
		// If a stored access point matches the same network, the stronger signal wins: stored 40
		// and incoming 60 replaces it, while incoming 30 is dropped. The change inside the loop is
		// followed directly by return, so enumeration stops before the changed table is read
		// again.
		match = new ZWiFiNetwork(ap);
		foreach (ZWiFiAccessPoint ap2 in accesspoints.Values)
		{
			if (match.Match(ap2)) {
				if (ap2.Signal < ap.Signal) {
					accesspoints.Remove(ap2.MACAddress);
					accesspoints[ap.MACAddress] = ap;
				}
				return true;
			}
		}
		accesspoints[ap.MACAddress] = ap;
		return true;
	}
	
	public static ZWiFiNetworkList GetPreferredNetworks()
	{
		return ZWiFi.GetPreferredNetworks();
	}
	
	internal bool PickNetwork()
	{
		ZWiFiNetworkList preferred;
		ZWiFiNetwork match;
		
		preferred = GetPreferredNetworks();
		// Walks the access points in sorted order; the first one that matches a preferred network
		// is configured from it and connected.
		foreach (ZWiFiAccessPoint ap in AccessPoints)
		{
			match = preferred.Match(ap);
			if (match != null) {
				ap.Configure(match);
				Connect(ap);
				return true;
			}
		}
		return false;
	}
	
	private void ConfigureNetwork()
	{
		// Returns early when a check or login is under way or finished, so repeated Connected
		// events do not start a second check.
		if (status == ZWiFiSetupStatus.Authorizing || status == ZWiFiSetupStatus.Checking || status == ZWiFiSetupStatus.Connected || status == ZWiFiSetupStatus.AuthNeeded)
			return;
		
		if (wifiPing) {
			// A connection the setup did not pick adopts the device's access point, and an
			// unsupported provider fails the setup.
			if (accesspoint == null) {
				accesspoint = wifi.AccessPoint;
			}
			if (! ZNetworkProvider.Instance.IsSupported(accesspoint.Provider)) {
				SetStatus(ZWiFiSetupStatus.Failed);
				return;
			}
			
			SetStatus(ZWiFiSetupStatus.Checking);
			ZNetworkProvider.Instance.CheckNetwork();
		} else {
			SetStatus(ZWiFiSetupStatus.Connected);
		}
	}
	
	public void Connect(ZWiFiAccessPoint ap)
	{
		if (wifi.FlightMode) {
			SetStatus(ZWiFiSetupStatus.FlightMode);
			return;
		}
		listing = false;
		accesspoint = ap;
		// An encrypted access point with an empty key fails before any connect attempt.
		if (ap.Cipher != ZWiFiCipher.Clear && ap.Key.Length == 0) {
			SetStatus(ZWiFiSetupStatus.Failed);
			return;
		}
		wifi.Connect(ap);
		SetStatus(ZWiFiSetupStatus.Connecting);
	}
	
	public void Login(ZString username, ZString password)
	{
		// Requires accesspoint to be set. After AuthNeeded or AuthFailed the credentials are
		// rechecked through the provider without reconnecting; otherwise the access point is
		// connected again with them.
		accesspoint.Username = username;
		accesspoint.Password = password;
		if (status == ZWiFiSetupStatus.AuthNeeded || status == ZWiFiSetupStatus.AuthFailed) {
			SetStatus(ZWiFiSetupStatus.Authorizing);
			ZNetworkProvider.Instance.CheckNetwork();
		} else {
			Connect(accesspoint);
		}
	}
	
	public void List()
	{
		List(null);
	}
	
	public void List(ZString ssid)
	{
		// Listing starts only from these resting statuses; calls in any other status are ignored.
		if (status == ZWiFiSetupStatus.Failed || status == ZWiFiSetupStatus.Connected || status == ZWiFiSetupStatus.BadPassword || status == ZWiFiSetupStatus.Listing) {
			hiddenTarget = ssid;
			hiddenAP = null;
			listing = true;
			accesspoints.Clear();
			wifi.Scanning(true, ssid);
			SetStatus(ZWiFiSetupStatus.Looking);
		}
	}
	
	public void Relist()
	{
		// Runs only while connected and idle and leaves the status unchanged; the resulting
		// Scanned event re-broadcasts it.
		if (wifi.Connected && status == ZWiFiSetupStatus.Done) {
			hiddenTarget = null;
			accesspoints.Clear();
			relisting = true;
			wifi.Scanning(true, null);
		}
	}
	
	public void Cancel()
	{
		requestedResource = false;
		// Stops scanning, disconnects and reports Cancelled, then Cleanup tells the network
		// manager that setup did not succeed.
		if (status != ZWiFiSetupStatus.Done) {
			accesspoints.Clear();
			wifi.Scanning(false);
			wifi.Disconnect();
			SetStatus(ZWiFiSetupStatus.Cancelled);
			Cleanup();
		}
	}
	
	public void Done()
	{
		// Keeps the connection. When no network is configured it is reported as Cancelled first,
		// so only Done called from Connected reports success.
		if (status != ZWiFiSetupStatus.Done) {
			if (! wifi.Configured) {
				SetStatus(ZWiFiSetupStatus.Cancelled);
			}
			Cleanup();
		}
	}
	
	private void Cleanup()
	{
		ZNetworkManager.Instance.SetupDone(status == ZWiFiSetupStatus.Connected);
		SetStatus(ZWiFiSetupStatus.Done);
	}
	
	private void ResourceDelegate(ZString device, bool granted)
	{
		// A grant restarts with the saved flags; the ssid passed at first is not kept.
		if (granted) {
			Start(listing, quiet);
		} else {
			SetStatus(ZWiFiSetupStatus.Cancelled);
		}
	}

	/*
	 * ZAPManager Component
	 */
	public class Component : ZAP.Core.ZComponent
	{
		public Component() : base()
		{
		}
		
		/// <summary>
		/// ZWiFi is listed because the constructor reads ZWiFi.Instance.
		/// </summary>
		private static readonly Type[] dependencies =
			new Type[] { typeof(ZAP.Core.ZAPManager.Component) ,
						 typeof(ZWiFi.Component) ,
						};
		
		public override Type[] Dependencies
		{
			get { return dependencies; }
		}
		
		public override void Init()
		{
			ZWiFiSetup.Init();
		}
		
		public override void Shutdown()
		{
			ZWiFiSetup.Shutdown();
		}
	}

	internal sealed class WiFiSetupProxy : IZEventHandler
	{
		/// <summary>
		/// Gives one proxy per thread, created on first use and registered for setup events in that
		/// thread's context.
		/// </summary>
		private static readonly LocalDataStoreSlot proxySlot = Thread.AllocateDataSlot();
		
		internal ZString name;
		internal StatusChangeDelegate statusChangeDelegates;
		
		internal WiFiSetupProxy()
		{
			name = ZString.Concat("ZWiFiSetup.Proxy.", ZContext.Context.Name);
			ZContext.Context.RegisterEventHandler(this, typeof(ZWiFiSetupEvent));
			Thread.SetData(proxySlot, this);
		}
		
		internal static ZWiFiSetup.WiFiSetupProxy MyWiFiSetupProxy {
			get {
				ZWiFiSetup.WiFiSetupProxy proxy;
				
				proxy = (WiFiSetupProxy) Thread.GetData(proxySlot);
				if (proxy == null)
					proxy = new ZWiFiSetup.WiFiSetupProxy();
				return proxy;
			}
		}
		
		public ZString Name {
			get {
				return name;
			}
		}
		
		public bool HandleEvent(ZEvent evt)
		{
			ZWiFiSetupEvent wiseEvent;
			
			wiseEvent = (evt as ZWiFiSetupEvent);

			// Returns false so the event is not treated as consumed.
			if (wiseEvent != null && statusChangeDelegates != null) {
				statusChangeDelegates(wiseEvent.Status);
			}
			return false;
		}
		
	}

	public delegate void StatusChangeDelegate(ZWiFiSetupStatus status);

}

}
