namespace ZAP.Core
{
    public enum ZDataListUpdate
    {
        /// <summary>
        /// Kind of change reported through ZDataListDelegate.
        /// </summary>
        Insert = 0,
        Delete = 1,
        Replace = 2,
        StateChanged = 3
    }

    /// <summary>
    /// pos is the first index affected and nitems is how many items are affected. Example: Insert
    /// with pos 3 and nitems 2 adds items at indices 3 and 4.
    /// </summary>
    public delegate void ZDataListDelegate(IZDataList list, ZDataListUpdate update, int pos, int nitems);
    /// <summary>
    /// Interface to allow any type of list that is updateable to be viewed within the UI
    /// </summary>
    public interface IZDataList
    {
        #region Properties

        /// <summary>
        /// Get the number of items in this data list
        /// </summary>
        int Count
        {
            // Valid indices for the indexer run from 0 to Count minus 1.
            get;
        }

        /// <summary>This collection's indexer.</summary>
        IZDataItem this[int index]
        {
            get;
        }
        #endregion

        #region Events
        /// <summary>Raised when anything significant happens to our list.</summary>
        event ZDataListDelegate OnListUpdate;
        #endregion

    }
}
