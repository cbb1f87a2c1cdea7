/*
 * Limits a MixMaster item to its failed form: FailedRequest reads normally, while MediaObject and
 * PendingRequest always throw ZException, so callers must know the item type before reading them.
 */
using System;
using ZAP.Core;

namespace ZAP.MixMaster
{
	public class ZMixMasterFailedItem : ZMixMasterItem
	{
		public ZMixMasterFailedItem (IntPtr obj) : base(obj)
		{
		}
		
		public override ZMixMasterFailedRequest FailedRequest
		{
			get { return base.FailedRequest; }
		}

		public override ZMixMediaObject MediaObject
		{
			get { throw new ZException("Invalid call to ZMixMasterFailedItem.MediaObject"); }
		}

		public override ZMixMasterPendingRequest PendingRequest
		{
			get { throw new ZException("Invalid call to ZMixMasterFailedItem.PendingRequest"); }
		}
	}
}
