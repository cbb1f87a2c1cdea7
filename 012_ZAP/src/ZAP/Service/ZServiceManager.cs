/*
 * Singleton service manager whose instance is created by its component's Init and cleared by
 * Shutdown. The constructor asks for network-connected events on the root context and registers
 * itself to handle them. On a connect it creates a timer and schedules a GET to the login service,
 * using three registry values: the last connect time, a delay (default 120 s) and an interval
 * (default 48 h). On a disconnect it cancels and drops the timer. The other methods forward to
 * native service and upgrade calls.
 */
using ZAP.Core;
using ZAP.Storage;
using ZAP.Network;

using System;
using System.Runtime.InteropServices;

namespace ZAP.Service
{
	public class ZServiceManager : ZObject, IZEventHandler
	{
		public class Component : ZComponent
		{
			private static readonly Type[] dependencies = new Type[] {
				typeof (ZRegistry.Component),
				typeof (ZAPManager.Component),
				typeof (ZLoginManager.Component),
			};
			public override Type[] Dependencies {
				get {
					return dependencies;
				}
			}

			public override void Init()
			{
				ZServiceManager.Init();
			}
			public override void Shutdown()
			{
				ZServiceManager.Shutdown();
			}
		}
		
		[DllImport ("__Internal", CharSet=CharSet.Ansi)]
		private static extern IntPtr NZServiceManager_Instance();
	
		[DllImport ("__Internal", CharSet=CharSet.Ansi)]
		private static extern void NZServiceManager_SetDefaultService(IntPtr defaultService, IntPtr emergencyService);
		[DllImport ("__Internal", CharSet=CharSet.Ansi)]
		private static extern IntPtr NZServiceManager_GetDefaultService();
		[DllImport ("__Internal", CharSet=CharSet.Ansi)]
		private static extern ZResultCode NZServiceManager_RegisterDevice();
		[DllImport ("__Internal", CharSet=CharSet.Ansi)]
		private static extern ZResultCode NZServiceManager_UploadLogs();
		[DllImport ("__Internal", CharSet=CharSet.Ansi)]
		private static extern ZResultCode NZServiceManager_ExtendForceLogin(int secondsToExtend);
		[DllImport ("__Internal", CharSet=CharSet.Ansi)]
		private static extern int NZUpgradeManager_DoBasebandUpgrade();
		
		private ZServiceManager() :
			base(NZServiceManager_Instance())
		{
			reg = ZRegistry.Instance;
			ZEventDistributor.Instance.RequestEvent (
				typeof (ZNetworkConnectedEvent), ZAPManager.Instance.RootContext);
			ZAPManager.Instance.RootContext.RegisterEventHandler (
				this, typeof (ZNetworkConnectedEvent));
		}
		
		/// <summary>
		/// Null before Component.Init runs and again after Shutdown.
		/// </summary>
		public static ZServiceManager Instance {
			get {
				return instance;
			}
		}
		
		private static readonly ZString sServiceConnectLast =
			new ZString ("Service.connect.last");
		private static readonly ZString sServiceConnectDelay =
			new ZString ("Service.connect.delay");
		private static readonly ZString sServiceConnectInterval =
			new ZString ("Service.connect.interval");
		private ZTimer timer;
		private ZRegistry reg;
		private static ZServiceManager instance;
		public static readonly ZString GET = new ZString ("GET");
		
		private static readonly ZString ssvcAuthLogin =
			new ZString ("svc://Auth/Login");
		private static readonly ZString sServiceManager =
			new ZString ("ServiceManager");
		public ZString Name { get {
			return sServiceManager;
		} }
		private static readonly ZString sNetworkManager =
			new ZString ("NetworkManager");
	
	
		public ZString DefaultService {
			get {
				IntPtr svc = NZServiceManager_GetDefaultService ();
				// A zero native pointer means no default service is set and is reported as null.
				return svc == IntPtr.Zero ? null : new ZString (svc);
			}
		}
		
		public DateTime LastConnection {
			get {
				// A stored time of 0 is read as "never connected" and throws instead of returning
				// a date.
				uint lastConn = reg.GetTime (sServiceConnectLast, 0);
				if (lastConn == 0) {
					throw new InvalidOperationException ("No service connection");
				}
				return ZTime.Managed (lastConn);
			}
		}
		
		public static void Init()
		{
			instance = new ZServiceManager ();
		}
		
		public static void Shutdown()
		{
			instance = null;
		}
		
		public void PingService ()
		{
			// Any exception from building or sending the request is swallowed. Unlike the
			// scheduled request in CheckConnect, this one sets Force.
			try {
				ZServiceRequest req = new ZServiceRequest (GET, ssvcAuthLogin);
				req.Force= true;
				req.SendAsync ();
			} catch {}
		}

		public void RegisterDevice()
		{
			NZServiceManager_RegisterDevice();
		}
		
		public void UploadLogs()
		{
			NZServiceManager_UploadLogs();
		}
		
		public void SetDefaultService (ZString defaultService, ZString emergencyService)
		{
			// A null ZString is passed to native code as IntPtr.Zero instead of dereferencing
			// _obj.
			NZServiceManager_SetDefaultService (defaultService == null ? IntPtr.Zero : defaultService._obj,
			emergencyService == null ? IntPtr.Zero : emergencyService._obj);
		}

		public bool HandleEvent (ZEvent evt)
		{
			ZNetworkConnectedEvent connEvt = evt as ZNetworkConnectedEvent;
			if (connEvt != null) {
				if (connEvt.Connected) {
					// The timer and its handler are created only once per connected period;
					// repeated connect events reuse the timer and only reschedule it.
					if (timer == null) {
						timer = new ZTimer (sNetworkManager);
						timer.OnTimerExpire += TimerFired;
					}
					CheckConnect (reg.GetInt (sServiceConnectDelay, 120));
				} else if (timer != null) {
					// Cancelling, disposing and nulling the timer makes the next connect build a
					// fresh timer with a single handler.
					timer.Cancel();
					timer.Dispose();
					timer = null;	
				}
			}
			
			return false;
		}
		
		private void TimerFired (ZTimer timer, long time)
		{
			// A delay of 0 means only the last connect time plus the interval decides whether the
			// request is due.
			CheckConnect (0);
		}
		
		private void CheckConnect (int delay)
		{
			uint lastTime = reg.GetTime (sServiceConnectLast, 0);
			// The default interval is 48*60*60 = 172800 seconds.
			int interval = reg.GetInt (sServiceConnectInterval, 48*60*60);
			uint now = ZTime.Unix (DateTime.Now);
			
			// Example: on connect with now=500000, last=100000 and delay=120, next=max(500120,
			// 272800)=500120, so the timer waits 120 s. When it fires with delay 0, next=max(now,
			// 272800)=now, so the request is sent and the timer is reset to 172800000 ms. A
			// connect event never sends immediately when its delay is positive, because now+delay
			// is always later than now.
			uint next = Math.Max ((uint) (now + delay),
				(uint) (lastTime + interval));
			if (now >= next) {
				ZServiceRequest req = new ZServiceRequest (GET, ssvcAuthLogin);
				req.SendAsync ();
				timer.Reset (interval*1000);
			} else {
				timer.Reset ((int) (next - now) * 1000);
			}
		}
		
		public void ExtendForceLogin(int secondsToExtend)
		{
			NZServiceManager_ExtendForceLogin(secondsToExtend);
		}
		
		public bool DoBasebandUpgrade()
		{
			// Any nonzero native result is reported as true.
			return NZUpgradeManager_DoBasebandUpgrade () != 0;
		}
	}
}
