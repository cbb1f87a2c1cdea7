using System;
using ZAP.Core;
using ZAP.Device;

namespace Products.Settings
{
    public class SetUpTimeInfo : SettingsNodeInfoWithStatus
    {
        private SettingsInfo UpTimeInfo; // for /d and /hh:mm:ss

        public SetUpTimeInfo()
        {
            // create the node data
            UpTimeInfo = new SettingsInfo(new ZString("UpTime:"));

            // place in Node's representation.
            Info.Add(UpTimeInfo);
        }

        public override ZString Status
        {
            get
            {
                // Fractional days to one decimal, for example 1.5 days shows "1.5d".
                return ZString.Format("{0:0.0}d", CurrentTimeSpan.TotalDays);
            }
        }

        private TimeSpan CurrentTimeSpan
        {
            get
            {
                // Uptime is in seconds; one second is 10,000,000 ticks. It is cast to long before
                // multiplying so the product does not overflow int.
                TimeSpan currentUpTime = new TimeSpan((long)(ZDevice.Device.Uptime) * 10000000); // TimeSpan takes 100-nano secs
                return currentUpTime;
            }
        }

        // Update our uptime data and let our view know that it changed
        public override void UpdateInfo()
        {
            TimeSpan currentUpTime = CurrentTimeSpan;
            // Days are not capped, while the other parts wrap, for example "3d 04h 05m 06s".
            UpTimeInfo.Value = ZString.Format("{0}d {1:00}h {2:00}m {3:00}s", currentUpTime.Days, currentUpTime.Hours, currentUpTime.Minutes, currentUpTime.Seconds);

            DataChanged();
        }
    }
}
