namespace ZAP.Core
{
    /// <summary>
    /// The statuses of an applet.
    /// </summary>
    public enum ZAppletStatus
    {
        /// <summary>
        /// Invalid must stay first so that it is 0, matching code that treats a zero manager value
        /// as absent.
        /// </summary>
        Invalid,    // for backward compatibility with the old Status enum. (In Yahoo, some places check whether a manager is null, and XXXManagers are defined to have 0 value in their headers.)
        Loading,
        Starting,
        Started,
        Running,
        Suspended,
        Stopping,
        Stopped,
        Disposed,
        Error
    }
}
