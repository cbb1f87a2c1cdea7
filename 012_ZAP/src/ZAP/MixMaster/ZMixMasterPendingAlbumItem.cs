using System;
using ZAP.Core;

namespace ZAP.MixMaster
{
	/// <summary>
	/// An album-named subtype of ZMixMasterPendingItem that adds nothing to its base.
	/// </summary>
	public class ZMixMasterPendingAlbumItem : ZMixMasterPendingItem
	{
		public ZMixMasterPendingAlbumItem (IntPtr obj) : base(obj)
		{
		}
	}
}
