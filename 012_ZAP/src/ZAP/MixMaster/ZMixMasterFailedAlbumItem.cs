/*
 * An album-named subtype of ZMixMasterFailedItem that adds nothing to its base.
 */
using System;
using ZAP.Core;

namespace ZAP.MixMaster
{
	public class ZMixMasterFailedAlbumItem : ZMixMasterFailedItem
	{
		public ZMixMasterFailedAlbumItem (IntPtr obj) : base(obj)
		{
		}
	}
}
