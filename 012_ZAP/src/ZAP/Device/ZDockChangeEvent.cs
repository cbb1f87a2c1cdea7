/*
 * Builds dock and antenna change events from native event objects, copying each needed field into
 * a readonly member and then calling Dispose, so the values stay readable after the native handle
 * is released.
 */
using System;
using ZAP;
using ZAP.Core;

namespace ZAP.Device
{
	// This class records the properties of a ZDockChangeEvent.
	public class ZDockChangeEvent : ZEvent
    {
		#region static data

		private static readonly ZString dockField = "dock";
		#endregion

		#region constructor/destructor
		
		public ZDockChangeEvent (IntPtr obj) : base (obj)
		{
			Dock = (ZDock)GetZObjectField (dockField);
			Dispose ();
		}
		
		#endregion
		
		#region public data

		public readonly ZDock Dock;

		#endregion
	}
	
	// This class records the properties of a ZDockAntennaChangeEvent.
	public class ZDockAntennaChangeEvent : ZEvent
    {
		#region static data

		private static readonly ZString connectedField = "connected";
		#endregion

		#region constructor/destructor

		public ZDockAntennaChangeEvent (IntPtr obj) : base (obj)
		{
			// Only a positive field value counts as connected; zero or a negative value gives
			// false.
			Connected = (GetIntField (connectedField) > 0 ? true : false);
			Dispose ();
		}
		
		#endregion
		
		#region public data

		public readonly bool Connected;

		#endregion
	}
}
