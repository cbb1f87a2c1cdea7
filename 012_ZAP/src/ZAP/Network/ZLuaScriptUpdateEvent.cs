using System;
using ZAP.Core;

namespace ZAP.Network
{
	/// <summary>
	/// Sent when new network provider scripts have been downloaded, so they get loaded again.
	/// </summary>
	public sealed class ZLuaScriptUpdateEvent : ZEvent
	{
		/// <summary>
		/// Create a script update event from the native object.
		/// </summary>
		/// <param name="obj">The native object</param>
		public ZLuaScriptUpdateEvent(IntPtr obj) : base(obj)
		{
			// This is a 'notification' event, so get rid of it once done.
			Dispose();
		}
	}
}
