using ZAP.Core;

namespace ZAP.Device
{
    /// <summary>
    /// Reason the device has woken up.
    /// </summary>
    public enum WakeReason
    {
        /// <summary>
        /// 0 means the reason was not determined.
        /// </summary>
        UnknownWakeReason  = 0,
        ColdPowerOn        = 1,
        HidReset           = 2,
        HidPoweredOff      = 3,

        PowerButtonWokeFromSleep    = 4,
        AlarmWokeFromSleep          = 5,
        AlarmExpiredWhileAwake      = 6,
        ThreeFinger                 = 7, // KISS Specific

        WatchDog                    = 8,
        Dock                        = 9,
        WiFiWake                    = 10, // GOAT Specific
        /// <summary>
        /// No hardware wake took place for this reason.
        /// </summary>
        WakeFromFakeSleep           = 11 // No actual hardware wake, just wake from fake sleep.
    }
}
