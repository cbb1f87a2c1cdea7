namespace MediaBrowser
{
    using ZAP.Core;
    using ZAP.Gizmos;

    /// <summary>
    /// Defines a Gizmo for displaying thumbnail images,
    /// used for flick photos.
    /// </summary>
    public class ThumbnailCacheGizmo : ImageCacheGizmo
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public ThumbnailCacheGizmo() : base() { }

        /// <summary>
        /// Work around the CacheGizmo that keeps us from releoading when a thumbnail
        /// does not come back form the cache server or there is a shift with regards
        /// to deleting an element from the array.
        /// </summary>
        public override ZString URL
        {
            set
            {
                // If the thumb image is deleted, then we need to move along with the process
                if (value == ZStrings.Empty)
                {
                    // Let the system know that we have not loaded an image - gives us a
                    // big white box to indicate an unloaded thumbnail.
                    this.loaded = false;

                    // Tell DisplayGizmo's to update their assetName...
                    ApplyAssetChange();
                }

                // Empty URLs still reach the base class after the reset above.
                base.URL = value;
            }
        }
    }
}
