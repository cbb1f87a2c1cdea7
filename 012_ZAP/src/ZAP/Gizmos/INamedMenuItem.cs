using ZAP.Core;
using ZAP.Graphics;
using ZAP.Device;
using ZAP.LicenseManager;
using ZAP.MediaUtils;
using ZAP.MediaProvider;

namespace ZAP.Gizmos
{
    /// <summary>
    /// An interface that represents any object in the platform that has a unique page
    /// string to be added to traversal behavior collections or the browsing capabilities.
    /// </summary>
    public interface INamedMenuItem
    {
        #region Fields

        /// <summary>
        /// The name of the item.
        /// </summary>
        string Name
        {
            // Plain string, not ZString.
            get;
        }

        /// <summary>
        /// The string to insert into the BEHAVIOR collection if this item is present.
        /// </summary>
        string Page
        {
            get;
        }

        #endregion
    }
}
