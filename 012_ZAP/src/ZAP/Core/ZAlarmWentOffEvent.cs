/*
 * Event for a fired alarm; its constructor reads the native alarm field into Alarm, which
 * HandleEvent matches against.
 */
using System;

namespace ZAP.Core
{
	public class ZAlarmWentOffEvent : ZEvent
	{
		private static readonly ZString alarmField = (ZString)"alarm";

		public readonly ZAlarm Alarm;
      
		public ZAlarmWentOffEvent(IntPtr obj) : base(obj)
		{
		   Alarm = (ZAlarm)GetZObjectField(alarmField);
		}
	}
}
