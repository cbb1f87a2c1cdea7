using System;
using ZAP.Core;

namespace ZAP.MixMaster
{
	/// <summary>
	/// A playlist-named subtype of ZMixMasterFailedItem that adds nothing to its base.
	/// </summary>
	public class ZMixMasterFailedPlaylistItem : ZMixMasterFailedItem
	{
		public ZMixMasterFailedPlaylistItem (IntPtr obj) : base(obj)
		{
		}
	}
}
