/*
 * Wraps a native dock-detect event; the constructor reads the undocked field into a bool (nonzero
 * means undocked), then calls Dispose.
 */
using System;

using ZAP.Core;

namespace ZAP.Device
{
	public sealed class ZDockDetectEvent : ZEvent
	{
        private static ZString undockedField = new ZString("undocked");

		public readonly bool Undocked;
        public ZDockDetectEvent(IntPtr obj) : base(obj)
		{
            Undocked = (GetIntField(undockedField) != 0);
			Dispose();
		}
    }
}
