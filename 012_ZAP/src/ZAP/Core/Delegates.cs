namespace ZAP.Core
{
    /// <summary>
    /// Raised when data has changed.
    /// </summary>
    public delegate void ZDataChangedDelegate();

    /// <summary>
    /// A debug task to run.
    /// </summary>
    public delegate void ZDebugTask();

    /// <summary>
    /// Signature used to handle ZUIEvent objects.
    /// </summary>
    /// <param name="evt">The ZUIEvent to process.</param>
    /// <returns>True if the event was handled.</returns>
    public delegate bool ZUIEventDelegate(ZUIEvent evt);
}
