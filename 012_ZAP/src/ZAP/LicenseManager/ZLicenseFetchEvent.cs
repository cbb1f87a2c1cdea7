/*
 * Three event types copy their fields out of a native event object in the constructor and then
 * call Dispose, so every getter afterwards returns only those copied values. All three carry a
 * result and a provider, and the per-track event also carries a track ID and a usage kind.
 * GetStatus turns a result of zero into Complete and any other value into Failed.
 * ZLicenseManager's proxy casts incoming events to these types and passes the getter values to the
 * subscribed delegates.
 */
using System;
using ZAP.Core;
namespace ZAP.LicenseManager
{
	public class ZLicenseFetchEvent : ZEvent
	{
		private readonly ZString mTrackID;
		private readonly ZString mProvider;
		private readonly int mResult;
		private readonly ZLicenseManager.LicenseUsage mUsage;
		public ZLicenseFetchEvent (IntPtr obj) : base(obj)
		{
			mResult = GetIntField (resultField);
			mTrackID = (ZString) GetZObjectField (trackIDField);
			mProvider = (ZString) GetZObjectField (providerField);
			// The raw int is cast to the enum without a range check: 0, 1 and 2 map to Download,
			// Stream and Purchase, while a value such as 7 becomes an unnamed LicenseUsage value.
			mUsage = (ZLicenseManager.LicenseUsage) GetIntField (usageField);
			// All field reads come before this call, so no getter needs the native object
			// afterwards.
			Dispose();
		}
		private static readonly ZString resultField = new ZString ("result");
		private static readonly ZString usageField =
			new ZString ("usage");
		private static readonly ZString trackIDField =
			new ZString ("trackID");
		private static readonly ZString providerField =
			new ZString ("provider");
		public LicenseFetchStatus GetStatus()
		{
			// Only an exact zero counts as success: a result of -1 or 5 both report Failed.
			if (mResult == 0) {
				return LicenseFetchStatus.Complete;
			}
			return LicenseFetchStatus.Failed;
		}
		public ZString GetTrackID()
		{
			return mTrackID;
		}
		public ZString GetProvider()
		{
			return mProvider;
		}
		public ZLicenseManager.LicenseUsage GetUsage()
		{
			return mUsage;
		}
	}
	public class ZRootLicenseFetchEvent : ZEvent
	{
		/// <summary>
		/// Unlike the per-track event, the raw result is public here, so callers can read the
		/// native code as well as the Complete/Failed mapping.
		/// </summary>
		public readonly int mResult;
		private readonly ZString mProvider;
		public ZRootLicenseFetchEvent (IntPtr obj) : base(obj)
		{
			mResult = GetIntField (resultField);
			mProvider = (ZString) GetZObjectField (providerField);
			Dispose();
		}
		private static readonly ZString resultField = new ZString ("result");
		private static readonly ZString providerField =
			new ZString ("provider");
		public LicenseFetchStatus GetStatus()
		{
			if (mResult == 0) {
				return LicenseFetchStatus.Complete;
			}
			return LicenseFetchStatus.Failed;
		}
		public ZString GetProvider()
		{
			return mProvider;
		}
	}
	public class ZUsageReportDoneEvent : ZEvent
	{
		public readonly int mResult;
		private readonly ZString mProvider;
		public ZUsageReportDoneEvent (IntPtr obj) : base(obj)
		{
			mResult = GetIntField (resultField);
			mProvider = (ZString) GetZObjectField (providerField);
			Dispose();
		}
		private static readonly ZString resultField = new ZString ("result");
		private static readonly ZString providerField =
			new ZString ("provider");
		public LicenseFetchStatus GetStatus()
		{
			if (mResult == 0) {
				return LicenseFetchStatus.Complete;
			}
			return LicenseFetchStatus.Failed;
		}
		public ZString GetProvider()
		{
			return mProvider;
		}
	}
}
