using System;
using ZAP;
using ZAP.Core;

namespace ZAP.Device
{
	// This class records the properties of a ZBatteryChangeEvent.
	public sealed class ZBatteryChangeEvent : ZEvent
    {
		#region static data

		/// <summary>
		/// The firmware's event carries its values in these fields; the other constructor takes
		/// them as arguments.
		/// </summary>
		private static readonly ZString percentField = "percent";
		private static readonly ZString timeRemainingField = "timeRemaining";
		private static readonly ZString statusField = "status";
		private static readonly ZString temperatureField = "temperature";
		private static readonly ZString overTempField = "overTemp";
		#endregion

		#region public data

		public readonly int Percent;
		public readonly TimeSpan TimeRemaining;
		public readonly ZBattery.BatteryStatus Status;
		public readonly int Temperature;
		public readonly bool OverTemperature;

		#endregion

		#region constructor/destructor

		/// <summary>
		/// An immutable snapshot of the battery state, delivered to BatteryChangeDelegate
		/// subscribers.
		/// </summary>
		public ZBatteryChangeEvent (int percent,
                                    TimeSpan remaining,
                                    ZBattery.BatteryStatus status,
                                    int temp,
                                    bool over)
		{
			Percent = percent;
			TimeRemaining = remaining;
			Status = status;
			Temperature = temp;
			OverTemperature = over;
		}
		 
		/// <summary>
		/// The firmware's event: its fields are copied, then the native handle is released.
		/// </summary>
		public ZBatteryChangeEvent(IntPtr obj)
			: base(obj)
		{
			Percent = GetIntField(percentField);
			// whole seconds, as ZBattery.TimeRemaining reads them
			TimeRemaining = new TimeSpan(GetLongField(timeRemainingField) * 10000000L);
			Status = (ZBattery.BatteryStatus)GetIntField(statusField);
			Temperature = GetIntField(temperatureField);
			OverTemperature = GetIntField(overTempField) != 0;
			Dispose();
		}

		#endregion
	}
}
