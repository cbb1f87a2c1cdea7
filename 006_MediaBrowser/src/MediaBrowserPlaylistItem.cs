namespace MediaBrowser
{
    using ZAP;
    using ZAP.Core;

    using ZAP.Graphics;

    using ZAP.MediaUtils;

    using ZAP.Gizmos;

    /// <summary>
    /// Menu item backed by a playlist media object.
    /// </summary>
    public class MediaBrowserPlaylistItem : MediaBrowserMenuItem
    {
        // member variables
        ZPlaylistMediaObject playlist;
        /// <summary>
        /// Subscribed to the current playlist's OnUpdate so the item can redraw its count; only one
        /// playlist is listened to at a time.
        /// </summary>
        IZDataItemDelegate updateDelegate;

        public MediaBrowserPlaylistItem()
            : base()
        {
            // create the delegates
            updateDelegate = new IZDataItemDelegate(HandleUpdate);
        }

        /// <summary>
        /// The ZString where the content are stored.
        /// </summary>
        public override ZString ContentPath
        {
            set
            {             
                // call the base class
                base.ContentPath = value;

                // remove the listener for the date.
                if (playlist != null)
                {
                    // Unhook the previous playlist before replacing it, otherwise the old playlist
                    // would keep calling back into this item after the path changes.
                    playlist.OnUpdate -=updateDelegate;
                }

                //retreive ZPlaylistMediaObject at the path
                this.playlist = (ZPlaylistMediaObject)ZData.GetItem(this.contentPath);

                // hook up the listener for the new date.
                playlist.OnUpdate += updateDelegate;

                // tell people the data has changed
                this.DataChanged();
            }
        }

        public int Count
        {
            get
            {
                // Throws if ContentPath was never set, since playlist is only assigned in the
                // ContentPath setter.
                return playlist.TrackCount;
            } 
        }

        public override IZDataList Model
        {
            get
            {
                return ZData.Resolve(contentPath);
            }

            // Intentionally ignores assignments; the model is always resolved from the content
            // path.
            set { }
        }


        // Update the count
        void HandleUpdate(IZDataItem item)
        {
            // Raised for every playlist update so views bound to this item refresh the track
            // count.
            this.DataChanged();
        }
        #region Delete functionality

        void DeletePlaylist()
        {
            // Skips playlists already deleted so Delete is never called twice on the same object.
            if (this.playlist != null && !this.playlist.Deleted)
            {
                this.playlist.Delete();
            }
        }

        /// <summary>
        /// Deletes the playlist.
        /// </summary>
        /// <param name="data">Always null.</param>
        protected void HandleDelete(object data)
        {
            this.DeletePlaylist();
        }


        #endregion
    }
}
