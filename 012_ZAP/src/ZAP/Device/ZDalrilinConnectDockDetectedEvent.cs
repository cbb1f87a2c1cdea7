/*
 * A native dock-detected event with no fields of its own; its constructor calls Dispose
 * immediately.
 */
using System;

using ZAP.Core;

namespace ZAP.Device
{
	public sealed class ZDalrilinConnectDockDetectedEvent : ZEvent
	{
		public ZDalrilinConnectDockDetectedEvent( IntPtr obj) : base(obj)
		{
			Dispose();
		}
	}
}
