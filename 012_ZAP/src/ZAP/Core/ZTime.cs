/*
 * Wraps the native clock: reading the time and whether it is valid, setting the time and time
 * zone, and converting between unix seconds and DateTime. Managed code can also be told when the
 * time is set. OnTimeSet subscribers live in a per-thread TimeProxy, which registers in that
 * thread's ZContext and calls them on each ZTimeSetEvent.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using ZAP.Core;

namespace ZAP.Core {
	public sealed class ZTimeSetEvent : ZEvent {
		public ZTimeSetEvent(IntPtr obj) : base(obj) {
			Dispose();
		}
	}

	public class ZTime : ZObject {
		#region Primitive native functions
		[DllImport("__Internal", EntryPoint = "NZTime_Now", CharSet = CharSet.Ansi)]
		private static extern long NZTime_Now();
		[DllImport("__Internal", EntryPoint = "NZTime_GetTimeZone", CharSet = CharSet.Ansi)]
		private static extern IntPtr NZTime_GetTimeZone();
		[DllImport("__Internal", EntryPoint = "NZTime_SetTimeZone", CharSet = CharSet.Ansi)]
		private static extern ZResultCode NZTime_SetTimeZone(IntPtr tzValue);
		[DllImport("__Internal", EntryPoint = "NZTime_IsValid", CharSet = CharSet.Ansi)]
		private static extern int NZTime_IsValid();
		[DllImport("__Internal", EntryPoint = "NZTime_SetTime", CharSet = CharSet.Ansi)]
		private static extern ZResultCode NZTime_SetTime(uint utc);
		#endregion

		public static ZTimeZone TimeZone 
		{
			get 
			{
				// Matches the native zone string against the zones loaded by ZTimeZone.Init, where
				// timeZones is null until then. An unknown string throws ZException.
				ZString data = (ZString)Inflate(NZTime_GetTimeZone());
				foreach(ZTimeZone tz in ZTimeZone.timeZones)
				{
					if(tz.tzValue == data)
					{
						return tz;
					}
				}
				throw new ZException("No such time zone: {0}", data);
			}
			set
			{
				ZTime.SetTimeZone(value);
			}
		}

		public static bool Valid { get { return NZTime_IsValid() != 0; } }

		public delegate void TimeSetDelegate();
		public static event TimeSetDelegate OnTimeSet {
			add {
				TimeProxy proxy = TimeProxy.MyProxy;
				// Distribution of ZTimeSetEvent is requested when the first delegate is added on
				// this thread and withdrawn when the last one is removed.
				if (proxy.timeSetDelegates == null) {
					ZEventDistributor.Instance.RequestEvent(typeof(ZTimeSetEvent));
				}
				proxy.timeSetDelegates += value;
			}
			remove {
				TimeProxy proxy = TimeProxy.MyProxy;
				proxy.timeSetDelegates -= value;
				if (proxy.timeSetDelegates == null) {
					ZEventDistributor.Instance.UnrequestEvent(typeof(ZTimeSetEvent));
				}
			}
		}

		internal sealed class TimeProxy : IZEventHandler {
			private static readonly LocalDataStoreSlot proxySlot = Thread.AllocateDataSlot();
			internal static TimeProxy MyProxy {
				get {
					// The proxy is created on first use, and its constructor stores it in the
					// thread slot, so later calls on the same thread reuse it.
					TimeProxy p = (TimeProxy)Thread.GetData(proxySlot);
					if (p == null)
						p = new TimeProxy();
					return p;
				}
			}

			internal ZString name;
			public ZString Name { get { return name; } }

			internal TimeProxy() {
				name = sNamePrefix + ZContext.Context.Name;
				ZContext.Context.RegisterEventHandler(this, typeof(ZTimeSetEvent));
				Thread.SetData(proxySlot, this);
			}

			internal TimeSetDelegate timeSetDelegates;

			public bool HandleEvent(ZEvent evt) {
				ZTimeSetEvent timeEvent = evt as ZTimeSetEvent;
				if (timeEvent != null && timeSetDelegates != null)
					timeSetDelegates();
				// Returning false leaves the event open to other handlers.
				return false;
			}
		}

		public static readonly ZString sNamePrefix = new ZString("Time.Category.");

		public static long Now {
			get {
				return NZTime_Now();
			}
		}
		public static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1);

		/// <summary>
		/// Whole seconds since 1970-01-01, truncated; 1970-01-02 12:00 gives 129600.
		/// DateTime.MinValue maps to 0 and 0 maps back to it, so 0 stands for no time.
		/// </summary>
		public static uint Unix(DateTime managed) {
			if (managed == DateTime.MinValue) {
				return 0;
			}
			return (uint)((managed - UnixEpoch).Ticks / TimeSpan.TicksPerSecond);
		}

		public static DateTime Managed(uint unix) {
			if (unix == 0) {
				return DateTime.MinValue;
			}
			// A uint multiplied by a long is computed as a long, so even the largest uint value
			// does not overflow the tick count.
			return UnixEpoch.AddTicks(unix * TimeSpan.TicksPerSecond);
		}

		public static void SetTime(DateTime current) {
			ZResultCode ret = NZTime_SetTime(Unix(current));
			if (ret != ZResultCode.OK) {
				throw new ZException(ret, "ZTime.SetTime({0})", current);
			}
		}

		public static void SetTimeZone(ZTimeZone zone) {
			ZResultCode ret = NZTime_SetTimeZone(zone.tzValue._obj);
			if (ret != ZResultCode.OK) 
			{
				throw new ZException(ret, "ZTime.SetTimeZone({0})", zone);
			}

			// Clearing cached culture data makes later culture-based date and time formatting use
			// the new zone.
			CultureInfo.CurrentCulture.ClearCachedData();
		}
	}
}
