using System;
using ZAP.Core;

namespace ZAP.Location
{
    /// <summary>
    /// Sent by ZLocationManager each time Current is assigned; carries the new location, which
    /// may be null.
    /// </summary>
    public sealed class ZGeoLocationEvent : ZEvent
    {
        public readonly ZGeoLocation Location;

        public ZGeoLocationEvent(ZGeoLocation current)
        {
            Location = current;
        }
    }
}
