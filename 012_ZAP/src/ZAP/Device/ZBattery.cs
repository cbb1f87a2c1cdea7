/*
 * Exposes a native battery object's fields as typed properties and turns firmware battery-change
 * events into a static .NET event. Instance properties read named native fields on each access, so
 * successive reads may reflect different updates. Subscriptions to OnBatteryChange live on a
 * per-thread BatteryProxy, which the first access on a thread creates and registers with the
 * current context for ZBatteryChangeEvent. The first subscriber asks the event distributor for
 * those events, and removing the last one withdraws the request. The proxy's HandleEvent unpacks
 * each event into the delegate's five arguments.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using ZAP;
using ZAP.Core;

namespace ZAP.Device
{
	public class ZBattery : ZObject
	{
		#region pinvokes

		[DllImport("__Internal")]
		private extern static void NZBatteryChangeHandler_PostChange (int present, int over_temp, int life);

		#endregion

		/// <summary>
		/// Holds the subscribers added on one thread; each thread gets its own instance through
		/// MyProxy.
		/// </summary>
		internal sealed class BatteryProxy : IZEventHandler
		{
			#region instance data

			internal ZString name;
			internal ZBattery.BatteryChangeDelegate batteryChangeDelegates;

			#endregion

			#region public properties

			public ZString Name {
				get {
					return name;
				}
			}

			#endregion

			#region constructor/destructor

			/// <summary>
			/// Registering with the context and storing itself in the slot happen together, so
			/// MyProxy builds at most one proxy per thread; the name joins the prefix with the
			/// current context's name.
			/// </summary>
			internal BatteryProxy() {
                name = sNamePrefix + ZContext.Context.Name;
				ZContext.Context.RegisterEventHandler (this, typeof (ZBatteryChangeEvent));
				Thread.SetData (proxySlot, this);
			}

			#endregion

			#region private/internal properties

			private static readonly ZString sNamePrefix = "ZDock.BatteryProxy.";
			private static readonly LocalDataStoreSlot proxySlot = Thread.AllocateDataSlot ();

			/// <summary>
			/// Returns this thread's proxy, creating one on first access; because the constructor
			/// stores itself in the slot, later calls on the same thread find it there.
			/// </summary>
			internal static ZBattery.BatteryProxy MyProxy {
				get {
					ZBattery.BatteryProxy proxy = Thread.GetData (proxySlot) as ZBattery.BatteryProxy;
					if (proxy == null)
					{
						proxy = new ZBattery.BatteryProxy();
					}
					return proxy;
				}
			}
			#endregion

			#region public event handlers

			/// <summary>
			/// Ignores other event types, and ignores battery events while no delegate is
			/// subscribed on this proxy.
			/// </summary>
			public bool HandleEvent(ZEvent evt) {
				ZBatteryChangeEvent batteryEvent = evt as ZBatteryChangeEvent;
				if (batteryEvent != null && batteryChangeDelegates != null) {
					batteryChangeDelegates(batteryEvent.Percent,
                               batteryEvent.TimeRemaining,
                               batteryEvent.Status,
                               batteryEvent.Temperature, 
                               batteryEvent.OverTemperature);	
				}
				return false;	// this should *not* be the last filter in the event handling chain
			}
			#endregion
		}
		
		#region static data
		
		private static readonly ZString percentField = "percent";
		private static readonly ZString timeRemainingField = "timeRemaining";
		private static readonly ZString statusField = "status";
		private static readonly ZString temperatureField = "temperature";
		private static readonly ZString overTempField = "overTemp";

		/// <summary>
		/// Charged (24) and Charging (20) are combinations: 24 holds Full's bit 8 plus 16, and 20
		/// holds Normal's bit 4 plus 16.
		/// </summary>
		[Flags]
		public enum BatteryStatus {
			Critical = 1,
			Low = 2,
			Charged = 24,
			Normal = 4,
			Full = 8,
            Charging = 20,
			Unknown = 0,
			Conditioning = 32,
		}

		public delegate void BatteryChangeDelegate(int percent,
						TimeSpan timeRemaining,
						BatteryStatus status,
						int temperature,
						bool overTemperature);

		public class Component : ZComponent
		{
			/// <summary>
			/// Declares ZDebug's component as a prerequisite for this one.
			/// </summary>
			private static readonly Type[] dependencies = new Type[] { typeof(ZDebug.Component) };
			
			public Component () {
			}
			
			#region ZComponent implementation

			public override void Init ()
			{
				ZBattery.Init();
			}

			public override Type[] Dependencies {
				get {
					return dependencies;
				}
			}
			
			public override void Shutdown ()
			{
				ZBattery.Shutdown ();
			}

			#endregion
		}

		#endregion

		#region constructor/destructor

		public ZBattery(IntPtr obj) : base(obj)
		{
		}

		#endregion

		#region public properties

		public int PercentFull {
			get {
				return GetIntField(percentField);
			}
		}

		public TimeSpan TimeRemaining {
			get {
				// The native value counts whole seconds; multiplying by 10,000,000 converts it to
				// 100 ns ticks, so 90 becomes 1 minute 30 seconds.
				TimeSpan ts = new TimeSpan(GetLongField(timeRemainingField)*10000000L);
				return ts;
			}
		}
		
		public static event BatteryChangeDelegate OnBatteryChange {
			add {
				BatteryProxy proxy = BatteryProxy.MyProxy;
				// Only the first subscriber on this thread requests the event, so the distributor
				// sees one request per thread.
				if (proxy.batteryChangeDelegates == null) {
					ZEventDistributor.Instance.RequestEvent (typeof (ZBatteryChangeEvent));
				}
				proxy.batteryChangeDelegates += value;
			}
			remove {
				BatteryProxy proxy = BatteryProxy.MyProxy;
				proxy.batteryChangeDelegates -= value;
				// Once the last handler is gone the request is withdrawn, balancing the one made
				// when the first was added.
				if (proxy.batteryChangeDelegates == null) {
					ZEventDistributor.Instance.UnrequestEvent (typeof (ZBatteryChangeEvent));
				}
			}
		}

		public BatteryStatus Status {
			get {
				return (BatteryStatus)GetIntField(statusField);
			}
		}
		
		public bool Charging {
			get {
				// This is exact equality, not a flag test: a status of 21 (Charging plus Critical)
				// reads as false.
				return (GetIntField(statusField) == (int)BatteryStatus.Charging);
			}
		}

		public int Temperature {
			get {
				return GetIntField(temperatureField);
			}
		}
		
		public bool OverTemperature {
			get {
				return (GetIntField(overTempField) != 0);
			}
		}

		#endregion
	
		#region private/internal instance methods

		internal static void Init ()
		{
		}
		
		internal static void Shutdown ()
		{
		}


		#endregion

		#region public instance methods

		/// <summary>
		/// Reads the four fields one after another through the properties, so the values do not
		/// come from a single snapshot.
		/// </summary>
		public void GetStatus (out BatteryStatus status, out int percent, out TimeSpan timeRemaining, out int temperature)
		{
			status = Status;
			percent = PercentFull;
			timeRemaining = TimeRemaining;
			temperature = Temperature;
		}

		#endregion
	}
}
