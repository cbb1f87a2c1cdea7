/*
 * Limits a MixMaster item to its pending form: PendingRequest reads normally, while MediaObject
 * and FailedRequest always throw ZException, so callers must know the item type before reading
 * them.
 */
using System;
using ZAP.Core;

namespace ZAP.MixMaster
{
	public class ZMixMasterPendingItem : ZMixMasterItem
	{
		public ZMixMasterPendingItem (IntPtr obj) : base(obj)
		{
		}
		
		public override ZMixMasterPendingRequest PendingRequest
		{
			get { return base.PendingRequest; }
		}

		public override ZMixMediaObject MediaObject
		{
			get { throw new ZException("Invalid call to ZMixMasterPendingItem.MediaObject"); }
		}

		public override ZMixMasterFailedRequest FailedRequest
		{
			get { throw new ZException("Invalid call to ZMixMasterPendingItem.FailedRequest"); }
		}
	}
}
