namespace ZAP.Device
{
    /// <summary>
    /// Defines the power state options for the device.
    /// </summary>
    internal enum SystemPowerState
    {
        /// <summary>
        /// The device is fully on.
        /// </summary>
        On = 0,

        /// <summary>
        /// The device is in a state in which it can awake from power key and all 
        /// applets remain loaded.
        /// </summary>
        SleepMode = 1,

        /// <summary>
        /// The device is off; this state is flushed to disk and is NOT recoverable.
        /// </summary>
        Off = 2
    }
}
