namespace ZAP.Core
{
    /// <summary>
    /// Defines the sleep mode states of the device.
    /// </summary>
    public enum ZSleepMode
    {
        /// <summary>
        /// The device is awake.
        /// </summary>
        Wake = 0,
         
        /// <summary>
        /// There is an applet that wants to sleep but is vetoing using it's rights.
        /// </summary>
        Requested = 1,
         
        /// <summary>
        /// The device will sleep even if there is an applet vetoing it's right to sleep.
        /// </summary>
        Obligatory = 2,
        
        /// <summary>
        /// The device is sleeping.
        /// </summary>
        Coma = 3
    }
}
