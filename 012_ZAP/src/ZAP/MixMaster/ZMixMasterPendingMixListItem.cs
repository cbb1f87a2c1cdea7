using System;
using ZAP.Core;

namespace ZAP.MixMaster
{
	/// <summary>
	/// A mixlist-named subtype of ZMixMasterPendingItem that adds nothing to its base.
	/// </summary>
	public class ZMixMasterPendingMixListItem : ZMixMasterPendingItem
	{
		public ZMixMasterPendingMixListItem (IntPtr obj) : base(obj)
		{
		}
	}	
}
