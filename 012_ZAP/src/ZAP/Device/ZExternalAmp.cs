/*
 * Wraps a native amplifier object, and each property reads or writes one named field on it through
 * the ZObject accessors. Only the level can be written; the maximum, minimum and in-use state are
 * read-only here.
 */
using System;
using ZAP.Core;

namespace ZAP.Device
{
	public class ZExternalAmp : ZObject
	{
        public ZExternalAmp(IntPtr obj)
			: base(obj) { }

		#region Fields

		private static readonly ZString ampLevelField = "ampLevel";
		private static readonly ZString ampMaxLevelField = "ampMax";
		private static readonly ZString ampMinLevelField = "ampMin";
        private static readonly ZString isAmpInUse = "ampInUse";
		#endregion

		#region Accessors
		public int AmpLevel
		{
			get { return GetIntField(ampLevelField); }
			set { SetIntField(ampLevelField, value); }
		}
		public int AmpMaxLevel
		{
			get { return GetIntField(ampMaxLevelField); }
		}
		public int AmpMinLevel
		{
			get { return GetIntField(ampMinLevelField); }
		}
		public bool IsAmpInUse
		{
			// Only a stored value of exactly 1 counts as in use; 2 or -1 read as false.
			get { return GetIntField(isAmpInUse) == 1; }
		}
		#endregion
	}
}
