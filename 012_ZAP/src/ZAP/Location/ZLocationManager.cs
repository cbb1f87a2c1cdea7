/*
 * Keeps the device's current and previous geographic location by asking a web service for it,
 * based on the nearby WiFi access points. A lookup starts either from RequestUpdate, which
 * refreshes the access point list and submits once WiFi setup reports Done, or from a
 * network-connected event. SubmitLocationRequest then registers for HTTP responses and posts an
 * XML body built from the access points. HandleEvent matches the response to the stored request,
 * HandleLocationResponse parses it into a ZGeoLocation, and assigning Current shifts the old value
 * into Previous and broadcasts a location event. The static Init and Shutdown, called by the
 * nested Component, create and clear the singleton and its network-event subscription.
 */
using ZAP.Core;
using ZAP.Device;
using ZAP.Network;
using ZAP.Service;
using System;

namespace ZAP.Location
{
    /// <summary>
    /// New Location Manager implemented in C#.
    /// </summary>
    public class ZLocationManager : ZObject, IZEventHandler
    {
        private static readonly ZString sLocationManager = "LocationManager";

        /* Registry keys */
        private static readonly ZString kSimulatedLocationKey = "wifi.location.simulated";
        private static readonly ZString kLocationEnabledKey = "wifi.location.enabled";

        /// <summary>
        /// Service address that SubmitLocationRequest posts the access point list to.
        /// </summary>
        private static readonly ZString sLocationURI = "svc://WiFi/GetLocation";

        /// <summary>
        /// The request in flight. HandleEvent compares each HTTP response against it, so it is
        /// assigned before SendAsync is called.
        /// </summary>
        private ZHTTPRequest locationRequest;
        /// <summary>
        /// Set from submission until the matching response is handled. While it is set,
        /// SubmitLocationRequest returns without sending, so at most one request is outstanding and
        /// the HTTP response subscription is made only once.
        /// </summary>
        private bool registered;
        /// <summary>
        /// Fixed at construction. Init, Shutdown and RequestUpdate all check it.
        /// </summary>
        private bool enabled;

        private ZLocationManager()
        {
            current = null;
            previous = null;
            locationRequest = null;
            registered = false;
            // Kept in a field so RequestUpdate and WiFiStatusChanged add and remove the same
            // delegate instance.
            wfsDelegate = new ZWiFiSetup.StatusChangeDelegate(WiFiStatusChanged);
            // Location is on when the device name starts with "ZSim", when the device is in dev
            // mode, or when the registry key is true. A missing key counts as true.
            enabled = ZDevice.Device.Name.StartsWith("ZSim")
                || ZDevice.Device.InDevMode
                || ZRegistry.Instance.GetBoolean(kLocationEnabledKey, true);
        }

        /// <summary>
        /// The singleton instance.
        /// </summary>
        private static ZLocationManager instance;

        /* XML constants */
        private static readonly ZString kWiFiSchema = "http://schemas.example/wifi.xsd";

        /* HTTP constant. */
        private static readonly ZString sFormUrlEncode = "application/x-www-form-urlencoded";

        private static readonly ZString kXmlns = "xmlns";
        private static readonly ZString kAPMetaItem = "AccessPointMetaData";
        private static readonly ZString kAPSItem = "AccessPoints";
        private static readonly ZString kAPItem = "AccessPoint";
        private static readonly ZString kSimulatedAttr = "simulated";
        private static readonly ZString kSelectedAttr = "selected";
        private static readonly ZString kEssidItem = "SSID";
        private static readonly ZString kSignalItem = "SignalStrength";
        private static readonly ZString kMacItem = "MacAddress";
        private static readonly ZString kMacValueZero = "000000000000";
        private static readonly ZString kLocationItem = "zsi:Location";
        private static readonly ZString kAddressItem = "zsi:Address";
        private static readonly ZString kUnknownItem = "zsi:Unknown";

        /// <summary>
        /// Return the current instance GeolocationLocationManager.
        /// </summary>
        /// <returns>Singleton Location Manager instance.</returns>
        public static ZLocationManager Instance
        {
            get
            {
                return ZLocationManager.instance;
            }
        }

        public ZString Name
        {
            get
            {
                return sLocationManager;
            }
        }
        
        private static void Init()
        {
            ZLocationManager.instance = new ZLocationManager();
            // Only an enabled manager listens for network connections; a disabled one still
            // becomes the singleton.
            if (ZLocationManager.instance.Enabled)
            {
                // Both the distributor request and the handler registration are needed, and
                // Shutdown undoes both under the same condition.
                ZEventDistributor.Instance.RequestEvent(typeof(ZNetworkConnectedEvent));
                ZContext.Context.RegisterEventHandler(ZLocationManager.instance, typeof(ZNetworkConnectedEvent));
            }
        }

        private static void Shutdown()
        {
            // Uses the same Enabled check as Init, so it only unsubscribes what Init subscribed.
            if (ZLocationManager.instance.Enabled)
            {
                ZEventDistributor.Instance.UnrequestEvent(typeof(ZNetworkConnectedEvent));
                ZContext.Context.UnregisterEventHandler(ZLocationManager.instance, typeof(ZNetworkConnectedEvent));
            }
            ZLocationManager.instance = null;
        }

        /// <summary>
        /// Both stay null until the first successful lookup.
        /// </summary>
        private ZGeoLocation current = null;
        private ZGeoLocation previous = null;

        public ZGeoLocation Current
        {
            get
            {
                return this.current;
            }
            set
            {
                // The first assignment leaves Previous null. Assigning null still moves the old
                // location into Previous.
                if (this.current != null)
                {
                    this.previous = this.current;
                }
                this.current = value;
                // Every assignment raises a ZGeoLocationEvent, even when the new value is null or
                // the same object.
                ZEventDistributor.Instance.DistributeEvent(new ZGeoLocationEvent(this.current));
            }
        }

        public ZGeoLocation Previous
        {
            get
            {
                return this.previous;
            }
        }

        public double Distance
        {
            get
            {
                // Returns zero until two locations have been recorded, for example right after the
                // first lookup.
                if (this.current != null && this.previous != null)
                {
                    return this.current.Distance(this.previous);
                }
                return 0.0;
            }
        }

        public bool Enabled
        {
            get
            {
                return this.enabled;
            }
        }

        /// <summary>
        /// A "ZSim" device is always simulated and a dev-mode device never is; otherwise the
        /// registry value decides, defaulting to true. The setter only writes the registry key, so
        /// it changes nothing in the first two cases.
        /// </summary>
        public bool Simulated
        { 
            get
            {
                if (ZDevice.Device.Name.StartsWith("ZSim")) 
                { 
                    return true;
                }
                // Dev Mode never simulated.
                else if (ZDevice.Device.InDevMode)
                {
                    return false;
                }
                return ZRegistry.Instance.GetBoolean(kSimulatedLocationKey, true);
            }
            set
            {
                ZRegistry.Instance.SetBoolean(kSimulatedLocationKey, value);
            }
        }

        public delegate void LocationChangedDelegate(ZGeoLocation location);

        /// <summary>
        /// Request updates when the location changes.
        /// </summary>
        public event LocationChangedDelegate OnLocationChanged
        {
            // The first subscriber makes the distributor start sending location events. The
            // delegate list lives on the shared proxy rather than on this instance.
            add
            {
                ZGeoLocationProxy proxy = ZGeoLocationProxy.MyZGeoLocationProxy;
                if (proxy.locationChangedDelegates == null)
                {
                    ZEventDistributor.Instance.RequestEvent(typeof(ZGeoLocationEvent));
                }
                proxy.locationChangedDelegates += value;
            }
            remove
            {
                ZGeoLocationProxy proxy = ZGeoLocationProxy.MyZGeoLocationProxy;
                proxy.locationChangedDelegates -= value;
                // Removing the last subscriber leaves the multicast delegate null, which releases
                // the event subscription.
                if (proxy.locationChangedDelegates == null)
                {
                    ZEventDistributor.Instance.UnrequestEvent(typeof(ZGeoLocationEvent));
                }
            }
        }

        /// <summary>
        /// Update the current location.
        /// </summary>
        public bool RequestUpdate()
        {
            // Returns false and does nothing when location is disabled or no network is present.
            // True only means a relist has started, not that a location was obtained.
            if (this.enabled && ZNetworkManager.Instance.IsNetworkPresent(true)) 
            {
                // Don't make a location request until we've updated the WiFi access point list.
                ZWiFiSetup.Instance.OnStatusChange += wfsDelegate;
                // The request itself is sent later, when WiFiStatusChanged sees the Done status.
                ZWiFiSetup.Instance.Relist();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Note when the WiFi access point list is updated.
        /// </summary>
        private void WiFiStatusChanged(ZWiFiSetupStatus status)
        {
            // Other statuses are ignored, and the delegate stays subscribed until Done arrives.
            if (status == ZWiFiSetupStatus.Done)
            {
                // Unsubscribing before submitting keeps later status changes from triggering
                // further submissions.
                ZWiFiSetup.Instance.OnStatusChange -= wfsDelegate;
                SubmitLocationRequest();
            }
        }

        private ZWiFiSetup.StatusChangeDelegate wfsDelegate;

        private void DeregisterHandler()
        {
            // The flag check pairs this unrequest with exactly one earlier request made in
            // SubmitLocationRequest.
            if (this.registered)
            {
                ZEventDistributor.Instance.UnrequestEvent(typeof(ZHTTPResponse));
                ZContext.Context.UnregisterEventHandler(this, typeof(ZHTTPResponse));
                this.registered = false;
            }
        }

        /// <summary>
        /// Send a location request if we haven't already.
        /// </summary>
        private void SubmitLocationRequest()
        {
            if (!this.registered)
            {
                // Setting the flag first means a network-connected event arriving before the
                // response returns here without sending a second request.
                this.registered = true;
                ZEventDistributor.Instance.RequestEvent(typeof(ZHTTPResponse));
                ZContext.Context.RegisterEventHandler(this, typeof(ZHTTPResponse));
                this.locationRequest = new ZServiceRequest(ZHTTPRequest.POST, sLocationURI);
                // The body reflects the access point list as it stands at send time.
                ZString body = ConstructPostBody();
                this.locationRequest.SetPostString(body, sFormUrlEncode);
                this.locationRequest.SendAsync();
            }
        }

        /// <summary>
        /// Construct an XML document with current WiFi access point information.
        /// </summary>
        private ZString ConstructPostBody()
        {
            ZWiFiSetup wfs = ZWiFiSetup.Instance;
            ZXML xml = new ZXML();
            ZXMLNode root = xml.Create(kAPMetaItem);
            root.SetAttributeValue(kXmlns, kWiFiSchema);
            // Tells the service whether the device counts as simulated, according to Simulated.
            root.SetAttributeValue(kSimulatedAttr, this.Simulated ? ZStrings.True : ZStrings.False);
            ZXMLNode aps = root.AddChild(kAPSItem);
            foreach (ZWiFiAccessPoint point in wfs.AccessPoints)
            {
                ZString essid = point.ESSID;
                // Access points with an empty ESSID are left out of the body entirely.
                if (essid == ZStrings.Empty)
                {
                    continue;
                }

                ZXMLNode ap = aps.AddChild(kAPItem);
                // Marks the access point that WiFi setup reports as its current one.
                if (point == wfs.AccessPoint)
                {
                    ap.SetAttributeValue(kSelectedAttr, ZStrings.True);
                }

                ZString mac = point.MACAddress;
                if (mac != null && mac != ZStrings.Empty)
                {
                    // For example, "00:1a:2b:3c:4d:5e" splits into six parts and is sent as
                    // "001a2b3c4d5e". Any other part count, and a null or empty address, sends
                    // kMacValueZero instead.
                    ZString[] octets = mac.Split(':');
                    if (octets.Length == 6)
                    {
                        mac = ZString.Format("{0}{1}{2}{3}{4}{5}", octets[0], octets[1], octets[2], octets[3], octets[4], octets[5]);
                    }
                    else
                    {
                        mac = kMacValueZero;
                    }
                }
                else
                {
                    mac = kMacValueZero;
                }
                ap.AddChild(kMacItem).Value = mac;
                ap.AddChild(kEssidItem).Value = essid;
                // The signal strength is sent as the text of the dBm value.
                ap.AddChild(kSignalItem).Value = ZString.Create(point.dBm);
            }
            return xml.ToXMLString();
        }

        /// <summary>
        /// Handle service response to our location request.
        /// </summary>
        private void HandleLocationResponse(ZHTTPResponse response)
        {
            ZXMLNode root = response.GetXml();
            // A response without XML skips the loop and leaves Current unchanged.
            ZXMLNode child = (root == null ? null : root.Child);
            ZXMLNode gchild = null;
            ZGeoLocation location = null;
            for (; child != null; child = child.Next)
            {
                // Only direct children of the root are examined, and a later Location element
                // replaces an earlier one.
                if (child.Name == kLocationItem)
                {
                    gchild = child.Child;
                    // An Unknown first child means the service found no position, so location
                    // keeps its prior value.
                    if (gchild != null && gchild.Name != kUnknownItem)
                    {
                        // The first three children are read by position, not by name: latitude,
                        // then longitude, then radius.
                        ZString latitude = gchild.Value;
                        gchild = gchild.Next;
                        ZString longitude = gchild.Value;
                        gchild = gchild.Next;
                        ZString radius = gchild.Value;
                        location = new ZGeoLocation(latitude, longitude, radius);
                    }
                }
                else if (child.Name == kAddressItem && location != null)
                {
                    // Address data is applied only after a location exists. An Address element
                    // that comes before any readable Location is skipped.
                    ZHashtable assoc = location.Attributes;
                    gchild = child.Child;
                    for (; gchild != null; gchild = gchild.Next)
                    {
                        // Drops the first four characters of each element name. For example,
                        // "zsi:City" becomes "City", one of the keys that
                        // ZGeoLocation.AttributesString joins.
                        ZString key = gchild.Name.Substring(4);
                        assoc[key] = gchild.Value;
                    }
                }
            }
            // A failed lookup keeps Current and Previous as they were and raises no event.
            if (location != null)
            {
                this.Current = location;
            }
        }

        public virtual bool HandleEvent(ZEvent evt)
        {
            ZHTTPResponse resp = evt as ZHTTPResponse;
            if (resp != null)
            {
                // Responses to other requests fall through and return false.
                if (resp.IsResponseTo(this.locationRequest))
                {
                    // A non-200 status skips parsing but still deregisters and closes the
                    // response, so a later request can be submitted.
                    if (resp.HTTPResult == 200)
                    {
                        HandleLocationResponse(resp);
                    }
                    DeregisterHandler();
                    resp.Close();
                    return true;
                }
            }
            else
            {
                ZNetworkConnectedEvent nce = evt as ZNetworkConnectedEvent;
                if (nce != null)
                {
                    // This path submits directly without relisting WiFi, so the body uses whatever
                    // access point list WiFi setup already holds.
                    if (ZNetworkManager.Instance.IsNetworkPresent(true))
                    {
                        SubmitLocationRequest();
                    }
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Object that manages the lifecycle of the ZLocationManager.
        /// </summary>
        public class Component : ZComponent
        {
            /// <summary>
            /// Construct a ZLocationManager component.
            /// </summary>
            public Component() : base() { }

            /// <summary>
            /// Includes the registry, network manager, WiFi setup and device components, whose
            /// instances this class reads.
            /// </summary>
            private static readonly System.Type[] dependencies =
            {
                typeof(ZAPManager.Component),
                typeof(ZRegistry.Component),
                typeof(ZNetworkManager.Component),
                typeof(ZWiFiSetup.Component),
                typeof(ZDevice.Component),
            };

            public override Type[] Dependencies
            {
                get
                {
                    return dependencies;
                }
            }

            public override void Init() { ZLocationManager.Init(); }

            public override void Shutdown() { ZLocationManager.Shutdown(); }

        }
    }
}
