/*
 * Wraps a native download and exposes its media object, read from the "MediaObject" field and cast
 * to ZMixMediaObject.
 */
using System;
using ZAP.Core;
using ZAP.MediaUtils;
using ZAP.Download;

namespace ZAP.MixMaster
{
	public class ZMixMasterDownload : ZDownload
	{
		public ZMixMasterDownload (IntPtr obj) : base(obj)
		{
		}
		
		protected static readonly ZString MediaObjectField 		= "MediaObject";
		
		public ZMixMediaObject MediaObject
		{
			get { return (ZMixMediaObject)GetZObjectField(MediaObjectField); }
		}
		
	}
}
