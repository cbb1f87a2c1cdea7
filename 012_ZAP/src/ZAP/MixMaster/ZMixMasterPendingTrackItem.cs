using System;
using ZAP.Core;

namespace ZAP.MixMaster
{
	public class ZMixMasterPendingTrackItem : ZMixMasterPendingItem
	{
		/// <summary>
		/// A track-named subtype of ZMixMasterPendingItem that adds nothing to its base.
		/// </summary>
		public ZMixMasterPendingTrackItem (IntPtr obj) : base(obj)
		{
		}
	}
}
