using ZAP.Gizmos;

namespace ZAP.Core
{
    /// <summary>
    /// Signature for the item's OnUpdate event.
    /// </summary>
    public delegate void IZDataItemDelegate(IZDataItem item);

    /// <summary>
    /// The minimum amount of information for an item avaible in a data list.
    /// </summary>
    public interface IZDataItem
    {

        #region Properties

        /// <summary>
        /// The potential label for this item.
        /// </summary>
        ZString Label
        {
            // Read-only label for display.
            get;
        }

        /// <summary>
        /// The data list that contains this item.
        /// </summary>
        IZDataList Model
        {
            // The list that contains this item.
            get;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when the item's information is updated.
        /// </summary>
        event IZDataItemDelegate OnUpdate;
        #endregion

    }
}
