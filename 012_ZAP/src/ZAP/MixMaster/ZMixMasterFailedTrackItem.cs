using System;
using ZAP.Core;

namespace ZAP.MixMaster
{
	/// <summary>
	/// A track-named subtype of ZMixMasterFailedItem that adds nothing to its base.
	/// </summary>
	public class ZMixMasterFailedTrackItem : ZMixMasterFailedItem
	{
		public ZMixMasterFailedTrackItem (IntPtr obj) : base(obj)
		{
		}
	}
}
