#region

using System;
using System.Collections;
using System.Threading;
using ZAP.Core;

#endregion

namespace ZAP.Device
{
    #region ZResourceManagerEvent
    /// <summary>
    ///     event which is distributed to allow the resource manager to inform us
    /// </summary>
    public class ZResourceManagerEvent : ZEvent
    {
    }
    #endregion


    #region ZResourceRequestEvent
    /// <summary>
    ///     Event which is distcribuyted when someone requests a resource.
    /// </summary>
    public class ZResourceRequestEvent : ZResourceManagerEvent
    {
        public ZString requestIdM;
        public ZString requestProxyM;
        public ZString requestedDeviceM;
        public ZResourceManager.RequestReason reasonM;

        public ZResourceRequestEvent(ZString requestId, ZString proxyName, ZString device,
                                     ZResourceManager.RequestReason reason)
        {
            requestIdM = requestId;
            requestProxyM = proxyName;
            requestedDeviceM = device;
            this.reasonM = reason;
        }
    }
    #endregion


    #region ZResourceResponseEvent
    /// <summary>
    ///     Event which is distributed to answer a resource request.
    /// </summary>
    public class ZResourceResponseEvent : ZResourceManagerEvent
    {
        public ZString requestIdM;
        public ZString requestProxyM;
        public ZString requestedDeiviceM;
        public bool successfulM;

        public ZResourceResponseEvent(ZString requestId, ZString proxyName, ZString device, bool successful)
        {
            requestIdM = requestId;
            requestProxyM = proxyName;
            requestedDeiviceM = device;
            successfulM = successful;
        }
    }
    #endregion


    #region ZResourceReleaseNotificationEvent
    /// <summary>
    ///     Event which is distributed to notify clients that a resource has been released.
    /// </summary>
    internal sealed class ZResourceReleaseNotificationEvent : ZResourceManagerEvent
    {
        public ZString deviceM;
        public ZResourceReleaseNotificationEvent(ZString device)
        {
            this.deviceM = device;
        }
    }
    #endregion


    #region ZResourceConflictEvent
    /// <summary>
    ///     Specialized event generated when there would be a resource conflict if a 
    ///     resource request was routed instead to the original applet that was sent the
    ///     resource request event.  Clients of ZResourceRequestEvents may enter the context
    ///     of this event and decide which resource request takes priority and allow the
    ///     resource manager to know their choice.  If this event is not handled then the handler for
    ///     the first ZResourceRequestEvent will be required to resolve the conflict
    /// </summary>
    public class ZResourceConflictEvent : ZEvent
    {
        internal ZString requestIdM;
        public ZString requestedDeviceM;
        public ZString conflictDevicM;
        public ZResourceManager.RequestReason reasonM;

        public ZResourceConflictEvent(ZString requestId, ZString requestedDevice, ZString conflictDevice,
                                      ZResourceManager.RequestReason reason)
        {
            requestIdM = requestId;
            requestedDeviceM = requestedDevice;
            conflictDevicM = conflictDevice;
            reasonM = reason;
        }

        /// <summary>
        /// Called by the ZEvent's receiver to signal if the resource request is granted.
        /// </summary>
        /// <param name="granted">If set to <c>true</c> true = resource request event is granted.</param>
        public void PostResponse(bool granted)
        {
            ZContext.Context.PostEvent(new ZResourceConflictResolutionEvent(requestIdM, granted, conflictDevicM)); 
        }
        
    }
    #endregion


    #region ZResourceConflictResolutionEvent
    public class ZResourceConflictResolutionEvent : ZEvent
    {
        public ZString requestIdM;
        public bool grantedM;
        public ZString conflictDeviceM;

        internal ZResourceConflictResolutionEvent(ZString requestId, bool granted, ZString conflictDevice)
        {
            requestIdM = requestId;
            grantedM = granted;
            conflictDeviceM = conflictDevice;
        }
    }
    #endregion
	/// <summary>
	///     The resource manager keeps track of which resources are being
	///     consumed and allows removing of said resources.
	/// </summary>
	public class ZResourceManager : ZFacelessApplet
	{
        public static readonly ZString Satellite = "Satellite";
        public static readonly ZString WiFi = "WiFi";
        public static readonly ZString Library = "library";
        public static readonly ZString USB = "usb";
        
        public static ZResourceManager Instance;
	    private IZResourceHandler handler;

        private int currentRequestId;

        /// <summary>
        /// Lock object for resource manager registry information
        /// </summary>
        internal readonly Object resMgrLock = new object(); 

		public ZResourceManager()
		{
			ZContext context = new ZContext(ZAPManager.Instance.RootContext, "ZResourceManager", this, ThreadPriority.BelowNormal, null);
			context.WaitForRunning = true;
			context.Start();
		}

        public bool ResourceHandlerRegistered 
        { 
            get
            { 
                return handler != null; 
            } 
        }

		#region Request/Response IPC
		public enum RequestReason
		{
            eUser,               // user requested action
			eRecording,          // recording using feature
		}

		public delegate void ResourceResponseDelegate(ZString device, bool granted);
		public delegate void ResourceReleaseDelegate();

		/// <summary>
		///     Notification when the resource is relinquished.
		/// </summary>
		/// <param name="device">Device that was released</param>
		public delegate void ResourceReleaseNotificationDelegate(ZString device);

        #region ZResourceManagerProxy
        /// <summary>
        /// One proxy per thread, so response and release callbacks run on the thread that made the
        /// request.
        /// </summary>
        internal sealed class ZResourceManagerProxy : IZEventHandler
        {
            private static readonly LocalDataStoreSlot proxySlot = Thread.AllocateDataSlot();
            internal ZResourceManagerProxy()
            {
                name = ZString.Concat("ZResourceManagerProxy.Proxy.", ZContext.Context.Name);
                ZContext.Context.RegisterEventHandler(this, typeof(ZResourceResponseEvent));
                ZContext.Context.RegisterEventHandler(this, typeof(ZResourceReleaseNotificationEvent));
                Thread.SetData(proxySlot, this);

                responseDelegates = new Hashtable();
                notifactionDelegates = new Hashtable(); 
            }

            internal static ZResourceManagerProxy MyResourceManagerProxy
            {
                get
                {
                    ZResourceManagerProxy proxy = (ZResourceManagerProxy)Thread.GetData(proxySlot);
                    if (proxy == null)
                    {
                        proxy = new ZResourceManagerProxy();
                    }
                    return proxy;
                }
            }

            internal ZString name;
            public ZString Name
            {
                get { return name; }
            }

            internal Hashtable responseDelegates;
            internal Hashtable notifactionDelegates; 

            internal void AddDelegate(ZString requestId, ResourceResponseDelegate method)
            {
                this.responseDelegates[requestId] = method; 
            }
			
			#region IZEventHandler Implementation
            public bool HandleEvent(ZEvent evt)
            {
                ZResourceResponseEvent devResponse;
                devResponse = evt as ZResourceResponseEvent;
                // The response event goes to every thread, so each proxy answers only those whose
                // proxy name matches its own.
                if (devResponse != null && responseDelegates.Count != 0)
                {
                    if (!devResponse.requestProxyM.Equals(Name))
                    {
                        return false;
                    }
                    ResourceResponseDelegate m = (ResourceResponseDelegate) responseDelegates[devResponse.requestIdM];
                    if (m != null)
                    {
                        m(devResponse.requestedDeiviceM, devResponse.successfulM);

                        // request complete, clean out the callback.
                        responseDelegates.Remove(devResponse.requestIdM); 
                    }
                }

                ZResourceReleaseNotificationEvent notifEvent;
				notifEvent = evt as ZResourceReleaseNotificationEvent; 
				if (notifEvent != null && notifactionDelegates.Count != 0)
				{
					// Listeners are keyed by device name, so a release reaches only listeners for
					// that device.
					ResourceReleaseNotificationDelegate notif = (ResourceReleaseNotificationDelegate) notifactionDelegates[notifEvent.deviceM];
					if (notif == null)
					{
						return false;
					}
					notif(notifEvent.deviceM); 
				}
                return false;
            }
			#endregion
        }
        #endregion

        public void RequestResource(ZString device, RequestReason reason, ResourceResponseDelegate method)
        {
			ZResourceManagerProxy proxy = ZResourceManagerProxy.MyResourceManagerProxy;

			// The event type is requested only while this thread has no pending responses, and
			// RequestResource never unrequests it.
			if (proxy.responseDelegates.Count == 0)
			{
				ZEventDistributor.Instance.RequestEvent(typeof (ZResourceManagerEvent));
			}

            // The id is registered before the request is sent, because a handler may answer
            // synchronously.
            ZString requestId = AllocateRequestId(); 
            proxy.AddDelegate(requestId, method);

            if (handler != null)
            {
                handler.RequestResource(new ZResourceRequestEvent(requestId, proxy.Name, device, reason));
            }
            else
            {
                // With no handler installed, every request is denied at once through the same
                // response path.
                SendRequestResponse(new ZResourceRequestEvent(requestId, proxy.Name, device, reason), false); 
            }
        }

        public void RequestResource(ZString device, ResourceResponseDelegate method)
        {
            RequestResource(device, RequestReason.eUser, method); 
        }

        /// <summary>
        ///     Asks the resource manager if the resource is available.
        /// </summary>
        /// <param name="device">device to request</param>
        public void RequestResource(ZString device)
        {
            // The dummy callback keeps the response path uniform for callers that ignore the
            // result.
            RequestResource(device, new ResourceResponseDelegate(this.DummyResourceResponseDelegate));  
        }

        public void RequestResource(ZString device, RequestReason reason)
        {
            RequestResource(device, reason, new ResourceResponseDelegate(this.DummyResourceResponseDelegate)); 
        }

        /// <summary>
        /// Will be called by the delegate that is registered to provide resource handling services. 
        /// </summary>
        /// <param name="request"></param>
        /// <param name="granted"></param>
        public void SendRequestResponse(ZResourceRequestEvent request, bool granted)
        {
            ZEventDistributor.Instance.DistributeEvent(new ZResourceResponseEvent(request.requestIdM, request.requestProxyM, request.requestedDeviceM, granted)); 
        }

		/// <summary>
		/// Registers method to receive notification after resource is released. 
		/// </summary>
		/// <param name="device"></param>
		/// <param name="method"></param>
		public void RequestReleaseNotification(ZString device, ResourceReleaseNotificationDelegate method)
		{
			ZResourceManagerProxy proxy = ZResourceManagerProxy.MyResourceManagerProxy;

			if (proxy.notifactionDelegates.Count == 0)
			{
				ZEventDistributor.Instance.RequestEvent(typeof (ZResourceManagerEvent));
			}
			// Delegates for the same device are combined, so one device can have several release
			// listeners.
			if (proxy.notifactionDelegates.ContainsKey(device))
			{
				ResourceReleaseNotificationDelegate notif = (ResourceReleaseNotificationDelegate)proxy.notifactionDelegates[device];
				notif +=  method; 
				proxy.notifactionDelegates[device] = notif; 
			}
			else
			{
				proxy.notifactionDelegates[device] = method;
			}
		}

		public void RemoveReleaseNotification(ZString device, ResourceReleaseNotificationDelegate method)
		{
			ZResourceManagerProxy proxy = ZResourceManagerProxy.MyResourceManagerProxy;

			if (proxy.notifactionDelegates.ContainsKey(device))
			{
				ResourceReleaseNotificationDelegate notif = (ResourceReleaseNotificationDelegate)proxy.notifactionDelegates[device];
				notif -= method; 
				if (notif == null)
				{
					// if no more listeners, clean out device
					proxy.notifactionDelegates.Remove(device); 
				}
				else
				{
					proxy.notifactionDelegates[device] = notif;
				}
			}
			// The event type is unrequested when this thread has no release listeners left, even
			// if responses are still pending.
			if (proxy.notifactionDelegates.Count == 0)
			{
				ZEventDistributor.Instance.UnrequestEvent(typeof (ZResourceManagerEvent)); 
			}
		}
		

        /// <summary>
        ///     Release the given resource
        /// </summary>
        /// <param name="device">Device to release</param>
        public void ReleaseResource(ZString device)
        {
            // Distribute an notification to inform clients that this resource is released. 
			ZEventDistributor.Instance.DistributeEvent(new ZResourceReleaseNotificationEvent(device)); 

            if (handler != null)
            {
                handler.ReleaseResource(device);
            }
        }

        public void InstallHandler(IZResourceHandler newHandler)
        {
            // Only the first handler installed is kept; later calls are ignored.
            if (handler == null)
            {
                handler = newHandler;
            }
        }

        public override void Start(params object[] args)
        {
            currentRequestId = 0;
        }

        private ZString AllocateRequestId()
        {
            int newId;
            lock (resMgrLock)
            {
                // Pre-increment makes the first id 1; Start sets the counter back to 0.
                newId = ++currentRequestId;
            }
            return ZString.Create(newId);
        }

        public static void Init()
        {
            if (Instance == null)
            {
                Instance = new ZResourceManager();
            }
        }

        private void DummyResourceResponseDelegate(ZString device, bool granted)
        {
        }

        #region ResourceManager.Component

        /// <summary>
        ///     Component descriptor for the resource manager.
        /// </summary>
        public class Component : ZComponent
        {
            private static readonly Type[] depends = new Type[] {};

            public override Type[] Dependencies
            {
                get { return depends; }
            }

            public override void Init()
            {
                ZResourceManager.Init();
            }

            public override void Shutdown()
            {
            }
        }

        #endregion
		#endregion
    }
}
