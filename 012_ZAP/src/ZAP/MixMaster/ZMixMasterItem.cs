/*
 * Wraps a native MixMaster data item and reads its download state, media object, pending request
 * and failed request from named fields. The accessors are virtual, so the pending and failed
 * subclasses can make the ones that don't apply to them throw.
 */
using System;
using ZAP.Core;

namespace ZAP.MixMaster
{
	public class ZMixMasterItem : ZDataItem
	{
		public ZMixMasterItem (IntPtr obj) : base(obj)
		{
		}
		
		/// <summary>
		/// The priority values are spaced 100 apart, and UserRequest has the largest value.
		/// </summary>
		public enum DownloadPriority
		{
			UserRequest = 800,
			Recommendation = 700,
			MixList = 600,
		}
		
		public enum State
		{
			RequestPending = 0,
			DownloadQueued = 1,
			Error = 2,
		}
		
		protected static readonly ZString DownloadStatusField 	= "DownloadStatus";
		protected static readonly ZString MediaObjectField 		= "MediaObject";
		protected static readonly ZString PendingRequestField 	= "PendingRequest";
		protected static readonly ZString FailedRequestField 	= "FailedRequest";

		public virtual ZMixMasterItem.State Status
		{
			// The raw integer is cast without a range check, so a stored value outside 0 to 2
			// becomes an unnamed State value rather than an error.
			get { return (ZMixMasterItem.State)GetIntField(DownloadStatusField); }
		}
		
		public virtual ZMixMediaObject MediaObject
		{
			get { return (ZMixMediaObject)GetZObjectField(MediaObjectField); }
		}
		
		public virtual ZMixMasterPendingRequest PendingRequest
		{
			get { return (ZMixMasterPendingRequest)GetZObjectField(PendingRequestField); }
		}
		
		public virtual ZMixMasterFailedRequest FailedRequest
		{
			get { return (ZMixMasterFailedRequest)GetZObjectField(FailedRequestField); }
		}
				
	}
}
