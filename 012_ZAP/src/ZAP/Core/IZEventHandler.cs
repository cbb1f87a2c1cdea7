namespace ZAP.Core
{
    /// <summary>
    /// HandleEvent()'s signature used to handle ZEvent objects.
    /// </summary>
    /// <param name="evt">The ZEvent to process.</param>
    /// <returns>True if the event was handled.</returns>
    public delegate bool ZEventDelegate(ZEvent evt);

    /// <summary>
    /// Classes that want invoked on maching events should implement this interface.
    /// </summary>
    public interface IZEventHandler
    {
        #region Properties
        /// <summary>Name of the object, used when debugging.</summary>
        /// <value>A <c>ZString</c> containing the name.</value>
        ZString Name
        {
            // Used only for debugging; implementations may return null, as ValrolioStorageCard
            // does.
            get;
        }
        #endregion

        #region Procedures
        /// <summary>
        /// Invoked on matching events.
        /// </summary>
        /// <param name="evt">A matching ZEvent.</param>
        bool HandleEvent(ZEvent evt);
        #endregion
    }
}
