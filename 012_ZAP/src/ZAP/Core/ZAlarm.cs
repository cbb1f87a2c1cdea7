/*
 * Schedules a native alarm at a UTC time and delivers its firing to managed code. Each alarm
 * registers as a handler for ZAlarmWentOffEvent, and HandleEvent picks out its own event by
 * reference. A per-thread list holds a strong reference to each pending alarm, since the
 * cached-object table holds it only weakly; firing or cancelling removes it from the list and
 * unregisters the handler.
 */
using System;
using System.Collections;
using System.Threading;

namespace ZAP.Core
{
	/// <summary>
	/// An alarm that goes off at a given time.
	/// </summary>
	public class ZAlarm : ZCachedObject, IZEventHandler
	{
		public delegate void AlarmWentOffDelegate(ZAlarm alarm, long time);

		/// <summary>
		/// Component that must be added to the context
		/// to run alarms.
		/// </summary>
		public class Component : ZComponent
		{
			public Component() 
			{
			}
			
			static readonly Type[] dependencies = new Type[] {};
			public override Type[] Dependencies 
			{
				get { return dependencies; }
			}
			public override void Init() 
			{
				// Do nothing
			}
			public override void Shutdown() 
			{
				// Do nothing
			}
		}

		[System.Runtime.InteropServices.DllImport("__Internal")]
		static extern IntPtr NZAlarmManager_CreateAlarm(IntPtr contextPtr, uint utcTimeInSeconds);

		[System.Runtime.InteropServices.DllImport("__Internal")]
		static extern ZResultCode NZAlarm_Cancel(IntPtr alarmPtr);

		private static readonly LocalDataStoreSlot alarmProxySlot = Thread.AllocateDataSlot();

		public AlarmWentOffDelegate OnAlarm;

		public ZAlarm(DateTime utc)
			: this(ZContext.Context, utc)
		{
		}

		public ZAlarm(DateTime utc, AlarmWentOffDelegate alarmDelegate)
			: this(ZContext.Context, utc)
		{
			OnAlarm += alarmDelegate;
		}
		
		/// <summary>
		/// Creates the native alarm from the time converted by ZTime.Unix, then adds the proxy to
		/// this thread's list and registers for went-off events; the pointer constructor does
		/// neither.
		/// </summary>
		public ZAlarm(ZContext context, DateTime when)
			: base(NZAlarmManager_CreateAlarm(context._obj, ZTime.Unix(when)))
		{
			ArrayList proxies = (ArrayList)Thread.GetData(alarmProxySlot);
			if (proxies == null)
			{
				proxies = new ArrayList();
				Thread.SetData(alarmProxySlot, proxies);
			}
			proxies.Add(this);
			
			context.RegisterEventHandler(this, typeof(ZAlarmWentOffEvent));
		}
		
		public ZAlarm(IntPtr obj) 
			: base(obj)
		{
		}
		
		public ZString Name
		{
			get { return null; }
		}

		public void Cancel()
		{
			Cancel(ZContext.Context);
		}

		public void Cancel(ZContext context)
		{
			// A zero native pointer is taken as already cancelled. The handler is unregistered
			// before the native cancel, so it stays unregistered even if that call fails; ENOENT
			// becomes InvalidOperationException, and other failures become ZException.
			if (this._obj != IntPtr.Zero)
			{
				context.UnregisterEventHandler(this);
    
				ZResultCode result = NZAlarm_Cancel(this._obj);
				if (result != ZResultCode.OK)
				{
					if (result == ZResultCode.ENOENT)
						throw new InvalidOperationException("ZAlarm.Cancel() alarm not active, maybe it already went off?");
					throw new ZException(result, "ZAlarm.Cancel() in context {0}", context.Name);
				}
				
				ArrayList proxies = (ArrayList)Thread.GetData(alarmProxySlot);
				if (proxies != null)
					proxies.Remove(this);

				Dispose();
			}
			else
			{
				throw new InvalidOperationException("ZAlarm.Cancel() alarm has already been cancelled.");
			}
		}

		public static void CleanUpAlarm(ZAlarm toClean)
		{
			if (toClean != null)
			{
				// Swallows only InvalidOperationException, so cleaning an alarm that already fired
				// or was cancelled is silent while other failures still propagate; the cancel uses
				// ZContext.Context.
				try
				{
					toClean.Cancel();
					toClean.Dispose();
				}
				catch (InvalidOperationException)
				{
				}
				finally
				{
					toClean = null;
				}
			}
		}
		
		public bool HandleEvent(ZEvent evt)
		{
			ZAlarmWentOffEvent alarmWentOffEvent = evt as ZAlarmWentOffEvent;
			// Matches on the event's Alarm by reference and returns false for any other event;
			// because the list is per thread, the removal below only finds the alarm on the thread
			// that created it.
			if (alarmWentOffEvent != null && alarmWentOffEvent.Alarm == this)
			{
				ArrayList proxies = (ArrayList)Thread.GetData(alarmProxySlot);
				if (proxies != null)
					proxies.Remove(this);
				// Unregisters from the current ZContext.Context, which need not be the context
				// given at construction, before calling OnAlarm with the event's time.
				ZContext.Context.UnregisterEventHandler(this);
				
				if (OnAlarm != null)
					OnAlarm(alarmWentOffEvent.Alarm, alarmWentOffEvent.Time);

				return true;
			}
			return false;
		}
	}
}
