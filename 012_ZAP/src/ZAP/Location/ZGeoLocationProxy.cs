using System;
using System.Threading;
using ZAP.Core;

namespace ZAP.Location
{
    /// <summary>
    /// This proxy class allows each thread to listen to the ZGeoLocationEvent.
    /// </summary>
    sealed class ZGeoLocationProxy : IZEventHandler
    {
        private static readonly LocalDataStoreSlot proxySlot = Thread.AllocateDataSlot();

        /// <summary>
        /// Each thread gets its own proxy on first access, so listeners are called from the
        /// context of the thread that added them.
        /// </summary>
        internal static ZGeoLocationProxy MyZGeoLocationProxy
        {
            get
            {
                ZGeoLocationProxy proxy = Thread.GetData(proxySlot) as ZGeoLocationProxy;

                if (proxy == null)
                {
                    proxy = new ZGeoLocationProxy();
                }
                return proxy;
            }
        }

        private static readonly ZString sZGeoLocationProxy = "ZGeoLocation.Proxy";

        public ZString Name
        {
            get { return sZGeoLocationProxy; }
        }

        public bool HandleEvent(ZEvent evt)
        {
            ZGeoLocationEvent locationEvent = evt as ZGeoLocationEvent;
            if (locationEvent != null && locationChangedDelegates != null)
            {
                locationChangedDelegates(locationEvent.Location);
            }
            return false;
        }

        internal ZGeoLocationProxy()
        {
            ZContext.Context.RegisterEventHandler(this, typeof(ZGeoLocationEvent));
            Thread.SetData(proxySlot, this);
        }

        internal ZLocationManager.LocationChangedDelegate locationChangedDelegates;
    }
}
