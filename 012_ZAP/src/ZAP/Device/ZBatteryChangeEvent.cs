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
		/// These field names are not read anywhere in this class. All values come through the
		/// constructor.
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
		 
		#endregion
	}
}
