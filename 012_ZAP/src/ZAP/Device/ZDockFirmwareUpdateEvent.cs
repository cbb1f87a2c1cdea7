/*
 * Reports dock firmware update progress. The constructor copies the dock object and the integer
 * percent field out of the native event into read-only fields, then calls Dispose, so handlers
 * read the copies.
 */
using System;

using ZAP.Core;

namespace ZAP.Device
{
	public sealed class ZDockFirmwareUpdateEvent : ZEvent
	{
        private static readonly ZString dockField = "dock";
        private static readonly ZString percentField = "percent";

        public readonly ZDock Dock;

        public readonly int Percent;

        public ZDockFirmwareUpdateEvent(IntPtr obj) : base(obj)
		{
            Dock = (ZDock)GetZObjectField(dockField);
            Percent = GetIntField(percentField);
            Dispose();
		}
    }
}
