using System;
using ZAP.Core;

namespace ZAP.MixMaster
{
	/// <summary>
	/// A playlist-named subtype of ZMixMasterPendingItem that adds nothing to its base.
	/// </summary>
	public class ZMixMasterPendingPlaylistItem : ZMixMasterPendingItem
	{
		public ZMixMasterPendingPlaylistItem (IntPtr obj) : base(obj)
		{
		}
	}
}
