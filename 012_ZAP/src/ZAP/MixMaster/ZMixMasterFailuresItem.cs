/*
 * Reads how many failures a native data item reports, from its "FailureCount" integer field.
 */
using System;
using ZAP.Core;

namespace ZAP.MixMaster
{
	public class ZMixMasterFailuresItem : ZDataItem
	{
		public ZMixMasterFailuresItem (IntPtr obj) : base(obj)
		{
		}
		
		protected static readonly ZString FailureCountField = "FailureCount";

		public int Count
		{
			get { return GetIntField(FailureCountField); }
		}
   
	}
}
