/*
 * Gives two static temperature readings for the satellite. The current reading comes from the
 * device battery with an offset added, and the maximum comes from native code, which throws on
 * failure.
 */
using System.Runtime.InteropServices;
using ZAP.Core;

namespace ZAP.Device
{
	public class ZTemperature
	{
        #region cwrapper

        [DllImport("__Internal", CharSet=CharSet.Ansi)]
        private static extern ZResultCode NZTemperature_GetSatelliteTemperature(out int temp);

        [DllImport("__Internal", CharSet=CharSet.Ansi)]
        private static extern ZResultCode NZTemperature_GetSatelliteMaxTemperature(out int temp);

        #endregion

        public ZTemperature() {}

        public static int SatelliteTemperature
        {
            get
            {
                // The current reading does not call native code. It returns the battery
                // temperature plus 3, for example 30 becomes 33, and it returns 0 when there is no
                // battery.
                ZBattery battery = ZDevice.Device.Battery;
                if (battery == null)
                    return 0;
                int temp = battery.Temperature;
                int newtemp = temp + 3;
                return newtemp;
            }
        }

        public static int MaxSatelliteTemperature
        {
            get
            {
                int temp;
                ZResultCode result = NZTemperature_GetSatelliteMaxTemperature(out temp);
                // Any nonzero code throws, so a value is returned only when the native call
                // succeeds.
                if (result != 0)
                    throw new ZException(result, "Failed to get maximum satellite temperature allowed.");
                return temp;
            }
        }
	}
}
