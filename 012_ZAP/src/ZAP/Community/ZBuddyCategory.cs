using ZAP.Gizmos;
using ZAP.Core;

namespace ZAP.Community
{
    /// <summary>
    /// Declares the types of ZBuddyCategory that are available
    /// </summary>
    public enum ZBuddyCategory
    {
        /// <summary>
        /// Refers to all buddies (online and offline).
        /// </summary>
        All,

        /// <summary>
        /// Refers to all buddies that are online.
        /// </summary>
        Online,

        /// <summary>
        /// Refers to all buddies that are offline.
        /// </summary>
        Offline,

        /// <summary>
        /// Refers to all buddies that have media.
        /// </summary>
        WithMedia,

        /// <summary>
        /// Refers to all buddies that do not have media.
        /// </summary>
        WithoutMedia
    }
}
