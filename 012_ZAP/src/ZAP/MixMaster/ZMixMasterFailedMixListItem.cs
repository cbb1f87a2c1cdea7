using System;
using ZAP.Core;

namespace ZAP.MixMaster
{
	/// <summary>
	/// A mixlist-named subtype of ZMixMasterFailedItem that adds nothing to its base.
	/// </summary>
	public class ZMixMasterFailedMixListItem : ZMixMasterFailedItem
	{
		public ZMixMasterFailedMixListItem (IntPtr obj) : base(obj)
		{
		}
	}
}
