namespace ZAP.Core
{
    public enum ZDataStatus
    {
        /// <summary>
        /// Error is the default (0) value, so an uninitialised status reads as Error.
        /// </summary>
        Error,
        Loading,
        Expired,
        Ready
    }

    /// <summary>
    /// Receives the data object and the status it has just moved to.
    /// </summary>
    public delegate void ZDataStateDelegate(IZDataState data, ZDataStatus status);

    /// <summary>
    /// Any avaiable data state object that can be updated.  As such, it is able
    /// to notify interested parties that they can update the view that is mapped
    /// to this state object.
    /// </summary>
    public interface IZDataState
    {

        #region Properties

        /// <summary>
        /// The status of our data, which we need to notify listeners about.
        /// </summary>
        ZDataStatus Status
        {
            get;
        }

        #endregion

        #region Events

        /// <summary>
        /// We need to let listeners to know when the state has changed.  They can then
        /// look at the current state and update their view if necessary.
        /// </summary>
        event ZDataStateDelegate OnStateChange;

        #endregion

        #region Procedures

        /// <summary>Ask the source of this data to refresh its value.</summary>
        void Refresh();

        #endregion


    }
}
