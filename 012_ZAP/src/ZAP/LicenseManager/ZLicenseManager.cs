/*
 * Managed facade over a native license manager. Its static methods pass ZString native pointers
 * straight to entry points bound with "__Internal", which resolves to symbols linked into the
 * running process. Results of asynchronous work come back as events. The static C# events keep
 * their handlers in a per-thread proxy, which registers with the current ZContext for all three
 * event types. Each event type is requested from ZEventDistributor when its first handler is added
 * and unrequested when its last handler is removed. HandleEvent on the proxy casts each incoming
 * event and invokes the matching delegate.
 */
using System;
using System.Collections;
using System.Threading;
using System.Runtime.InteropServices;
using ZAP.Core;
using ZAP.Download;
using ZAP.Storage;
namespace ZAP.LicenseManager
{
	public class ZLicenseManager : ZObject, IEnumerable
	{
		/// <summary>
		/// The numeric values must stay in step with the usage field that ZLicenseFetchEvent casts
		/// from an int.
		/// </summary>
		public enum LicenseUsage
		{
			Download = 0,
			Stream = 1,
			Purchase = 2
		}
		public delegate void LicenseFetchDelegate (
			ZString trackID,
			ZString provider,
			LicenseUsage usage,
			LicenseFetchStatus status);
		public delegate void RootLicenseFetchDelegate (
			LicenseFetchStatus status, 
			ZString provider);
		public delegate void ReportUsageDelegate (
			LicenseFetchStatus status,
			ZString provider);
		/// <summary>
		/// There is one proxy per thread, kept in a thread data slot, and it holds the delegates
		/// for the three public events.
		/// </summary>
		internal sealed class ZLicenseManagerProxy : IZEventHandler
		{
			internal ZString name;
			internal LicenseFetchDelegate licenseFetchDelegate;
			internal RootLicenseFetchDelegate rootLicenseFetchDelegate;
			internal ReportUsageDelegate reportUsageDelegate;
			internal ZLicenseManagerProxy ()
			{
				// The name joins a fixed prefix with the name of the context that was current when
				// the proxy was built.
				this.name = ZString.Concat (
					new ZString ("ZLicenseManager.ZLicenseManagerProxy."),
					ZContext.Context.Name);
				// Registration runs once per proxy, and therefore once per thread, against the
				// context that is current during construction.
				ZContext.Context.RegisterEventHandler (
					this, typeof (ZLicenseFetchEvent));
				ZContext.Context.RegisterEventHandler (
					this, typeof (ZRootLicenseFetchEvent));
				ZContext.Context.RegisterEventHandler (
					this, typeof (ZUsageReportDoneEvent));
				
				// Storing the proxy makes later MyProxy reads on this thread return it instead of
				// building another proxy, which would register with the context again.
				Thread.SetData (proxySlot, this);
			}
			/// <summary>
			/// Lazily creates the calling thread's proxy, so whichever thread first adds or removes
			/// a handler decides which proxy and context hold it.
			/// </summary>
			internal static ZLicenseManagerProxy MyProxy
			{
				get
				{
					
					ZLicenseManagerProxy thisProxy =
						Thread.GetData(proxySlot) as ZLicenseManagerProxy;
					if (thisProxy == null)
						thisProxy = new ZLicenseManagerProxy();
					return thisProxy;
				}
			}
			public ZString Name {
				get {
					return name;
				}
			}
			/// <summary>
			/// Every event is tested against all three types. A type whose delegate is null has no
			/// subscriber, so that event is dropped without any call.
			/// </summary>
			public bool HandleEvent (ZEvent evt)
			{
				ZLicenseFetchEvent licenseEvt = evt as ZLicenseFetchEvent;
				if (licenseEvt != null) {
					if (this.licenseFetchDelegate != null) {
						licenseFetchDelegate (
							licenseEvt.GetTrackID (),
							licenseEvt.GetProvider (),
							licenseEvt.GetUsage (),
							licenseEvt.GetStatus ());
					}
				}
				
				ZRootLicenseFetchEvent rootEvt = evt as ZRootLicenseFetchEvent;
				if (rootEvt != null) {
					if (this.rootLicenseFetchDelegate != null) {
						rootLicenseFetchDelegate  (
							rootEvt.GetStatus (),
							rootEvt.GetProvider ());
					}
				}
				
				ZUsageReportDoneEvent reportEvt = evt as ZUsageReportDoneEvent;
				if (reportEvt != null) {
					if (this.reportUsageDelegate != null) {
						reportUsageDelegate  (
							reportEvt.GetStatus(),
							reportEvt.GetProvider ());
					}
				}
				// Returns false on every path, whether or not a delegate ran.
				return false;
			}
			/// <summary>
			/// The slot is allocated once and shared by all threads, but each thread stores its own
			/// value in it.
			/// </summary>
			private static readonly LocalDataStoreSlot proxySlot =
				Thread.AllocateDataSlot();
		}
		[DllImport ("__Internal", CharSet=CharSet.Ansi)]
		private static extern IntPtr NZLicenseManager_Create();
		
		[DllImport ("__Internal", CharSet=CharSet.Ansi)]
		private static extern void
		NZLicenseManager_GetTrackLicenseAsync(
			IntPtr trackID, IntPtr provider);
		
		[DllImport ("__Internal", CharSet=CharSet.Ansi)]
		private static extern void
		NZLicenseManager_RefreshRootLicense(
			IntPtr provider);
		
		[DllImport ("__Internal", CharSet=CharSet.Ansi)]
		private static extern void
		NZLicenseManager_ReportUsage(
			IntPtr provider);
		
		[DllImport ("__Internal", CharSet=CharSet.Ansi)]
		private static extern ZResultCode
		NZLicenseManager_CleanLicenseStore();
		
		[DllImport ("__Internal", CharSet=CharSet.Ansi)]
		private static extern int
		NZLicenseManager_GetNumLicensesInStore();
		
		[DllImport ("__Internal", CharSet=CharSet.Ansi)]
		private static extern int
		NZLicenseManager_IsSecureClockSet();
		
		[DllImport ("__Internal", CharSet=CharSet.Ansi)]
		private static extern void
		NZLicenseManager_InitClockSet();
		
		[DllImport ("__Internal", CharSet=CharSet.Ansi)]
		private static extern void
		NZLicenseManager_FetchSecureClock();
		
		[DllImport ("__Internal", CharSet=CharSet.Ansi)]
		private static extern void
		NZLicenseManager_HammerIttiamDRMTest();
		
		[DllImport ("__Internal", CharSet=CharSet.Ansi)]
		private static extern void
		NZLicenseManager_HammerMultContextsTest();
		
		[DllImport ("__Internal", CharSet=CharSet.Ansi)]
		private static extern void
		NZLicenseManager_HammerGetSecureClockTest();

		[DllImport ("__Internal", CharSet=CharSet.Ansi)]
		private static extern ZResultCode
		NZLicenseManager_PauseAll();
		
		[DllImport ("__Internal", CharSet=CharSet.Ansi)]
		private static extern ZResultCode
		NZLicenseManager_ResumeAll();

		/// <summary>
		/// On success the native call fills licenseID with a native string pointer that
		/// ParseLicenseID wraps.
		/// </summary>
		[DllImport ("__Internal", CharSet=CharSet.Ansi)]
		private static extern ZResultCode
		NZMimeTypes_GetLicenseIdFromSong (IntPtr uri, out IntPtr licenseID);
		
		[DllImport ("__Internal", CharSet=CharSet.Ansi)]	
		private static extern IntPtr
		NZLicenseManager_GetNeedsLicenseList();
		
		[DllImport ("__Internal", CharSet=CharSet.Ansi)]	
		private static extern void
		NZLicenseManager_ReportExpectedSongFailures();
		
		[DllImport ("__Internal", CharSet=CharSet.Ansi)]	
		private static extern void
		NZLicenseManager_PruneLicenses();
		
		/// <summary>
		/// The check before += means RequestEvent fires only for the first handler on this thread's
		/// proxy. The check after -= means UnrequestEvent fires once that proxy has no handlers
		/// left. Because MyProxy is per thread, a handler must be removed on the same thread that
		/// added it.
		/// </summary>
		public static event LicenseFetchDelegate OnLicenseFetch {
			add {
				ZLicenseManagerProxy proxy = ZLicenseManagerProxy.MyProxy;
				if (proxy.licenseFetchDelegate == null) {
					ZEventDistributor.Instance.RequestEvent (
						typeof (ZLicenseFetchEvent));
				}
				proxy.licenseFetchDelegate += value;
			}
			remove {
				ZLicenseManagerProxy proxy = ZLicenseManagerProxy.MyProxy;
				proxy.licenseFetchDelegate -= value;
				if (proxy.licenseFetchDelegate == null) {
					ZEventDistributor.Instance.UnrequestEvent (
						typeof (ZLicenseFetchEvent));
				}
			}
		}
		public static event RootLicenseFetchDelegate OnRootLicenseFetch {
			add {
				ZLicenseManagerProxy proxy = ZLicenseManagerProxy.MyProxy;
				if (proxy.rootLicenseFetchDelegate == null) {
					ZEventDistributor.Instance.RequestEvent (
						typeof (ZRootLicenseFetchEvent));
				}
				proxy.rootLicenseFetchDelegate += value;
			}
			remove {
				ZLicenseManagerProxy proxy = ZLicenseManagerProxy.MyProxy;
				proxy.rootLicenseFetchDelegate -= value;
				if (proxy.rootLicenseFetchDelegate == null) {
					ZEventDistributor.Instance.UnrequestEvent (
						typeof (ZRootLicenseFetchEvent));
				}
			}
		}
		public static event ReportUsageDelegate OnReportUsageDone {
			add {
				ZLicenseManagerProxy proxy = ZLicenseManagerProxy.MyProxy;
				if (proxy.reportUsageDelegate == null) {
					ZEventDistributor.Instance.RequestEvent (
						typeof (ZUsageReportDoneEvent));
				}
				proxy.reportUsageDelegate += value;
			}
			remove {
				ZLicenseManagerProxy proxy = ZLicenseManagerProxy.MyProxy;
				proxy.reportUsageDelegate -= value;
				if (proxy.reportUsageDelegate == null) {
					ZEventDistributor.Instance.UnrequestEvent (
						typeof (ZUsageReportDoneEvent));
				}
			}
		}
		/// <summary>
		/// Wraps an existing native license manager pointer; the parameterless constructor below
		/// asks native code to create a new one.
		/// </summary>
		public ZLicenseManager (IntPtr nzLM) : base(nzLM)
		{
		}
		public ZLicenseManager() : this(NZLicenseManager_Create())
		{}
		
		public IEnumerator GetEnumerator()
		{
			return null;
		}
		
		/// <summary>
		/// Inflate turns the native pointer into a managed object. The cast throws
		/// InvalidCastException if that object is not a ZHashtable.
		/// </summary>
		public static ZHashtable GetListOfSongsWithExpiredOrMissingLicenses()
		{
			ZHashtable retval;
			IntPtr nativeRetval = NZLicenseManager_GetNeedsLicenseList ();
			retval = (ZHashtable) ZObject.Inflate (nativeRetval);
			return retval;
		}
		
		public static void DumpListOfExpectedLicenseExpieryTimes()
		{
			NZLicenseManager_ReportExpectedSongFailures();
		}		

		/// <summary>
		/// Returns without any result. Reading _obj on a null trackID or provider throws
		/// NullReferenceException before the native call.
		/// </summary>
		public static void GetTrackLicenseAsync(
			ZString trackID, ZString provider)
		{
			NZLicenseManager_GetTrackLicenseAsync(trackID._obj, provider._obj);
		}
		public static void RefreshRootLicense(ZString provider)
		{
			NZLicenseManager_RefreshRootLicense(provider._obj);
		}
		public static void ReportUsage(ZString provider)
		{
			NZLicenseManager_ReportUsage(provider._obj);
		}
		public static void FetchSecureClock()
		{
			NZLicenseManager_FetchSecureClock();
		}
		
		public static void HammerGetSecureClockTest()
		{
			NZLicenseManager_HammerGetSecureClockTest ();
		}
		
		public static void HammerIttiamDRMTest()
		{
			NZLicenseManager_HammerIttiamDRMTest ();
		}
		public static void HammerMultDRMContextsTest()
		{
			NZLicenseManager_HammerMultContextsTest ();
		}
		
		public static bool IsSecureClockSet()
		{
			// Only a native return of exactly 1 gives true; 0, or any other value such as 2, gives
			// false.
			return ( 1 == NZLicenseManager_IsSecureClockSet() );
		}
		public static ZResultCode CleanLicenseStore()
		{
			return NZLicenseManager_CleanLicenseStore ();
		}
		
		public static int GetNumLicensesInStore()
		{
			return NZLicenseManager_GetNumLicensesInStore ();
		}
		public static void InitSecureClock()
		{
			NZLicenseManager_InitClockSet ();
		}
		
		public static void PruneLicense()
		{
			NZLicenseManager_PruneLicenses();
		}
		
		/// <summary>
		/// PauseAll and ResumeAll are instance methods, but both call process-wide native functions
		/// and ignore this object's pointer.
		/// </summary>
		public ZResultCode
		PauseAll()
		{
			return NZLicenseManager_PauseAll ();
		}
		
		public ZResultCode
		ResumeAll()
		{
			return NZLicenseManager_ResumeAll ();
		}
		/// <summary>
		/// licenseID is set to a new ZString only when the result is OK; any other code leaves it
		/// null, so callers should test the returned code before using it.
		/// </summary>
		public static ZResultCode
		ParseLicenseID (ZString uri, out ZString licenseID)
		{
			IntPtr nativeLicenseID;
			ZResultCode retVal =
				NZMimeTypes_GetLicenseIdFromSong (uri._obj, out nativeLicenseID);
			licenseID = retVal == ZResultCode.OK
				? new ZString (nativeLicenseID) : null;
			return retVal;
		}
	}
}
