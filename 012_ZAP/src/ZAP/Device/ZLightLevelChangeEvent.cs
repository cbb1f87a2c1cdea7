/*
 * Wraps a native light level change event. The constructor copies its sensor object and integer
 * level into read-only fields, which ZLightLevelSensor's proxy passes to subscribers.
 */
using System;

using ZAP.Core;

namespace ZAP.Device
{
	public sealed class ZLightLevelChangeEvent : ZEvent
	{
		public ZLightLevelChangeEvent(IntPtr obj) : base(obj)
		{
            Sensor = (ZLightLevelSensor)GetZObjectField(sensorField);
            LightLevel = GetIntField(lightLevelField);
        }

        private static readonly ZString sensorField = (ZString)"sensor";
        private static readonly ZString lightLevelField = (ZString)"lightLevel";

        public readonly ZLightLevelSensor Sensor;
        public readonly int LightLevel;
	}
}
