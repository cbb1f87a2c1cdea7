/*
 * Menu entry for the all-photos album whose constructor fills a new options list with a single
 * drawer option, labelled RemoveAllPhotos, that deletes the backing playlist.
 */
namespace MediaBrowser
{
    using ZAP;
    using ZAP.Core;

    using ZAP.Gizmos;


    /// <summary>
    /// AllPhotosAlbumMenuItem 
    /// </summary>
    public class AllPhotosAlbumMenuItem : MediaBrowserPlaylistItem
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public AllPhotosAlbumMenuItem()
            : base()
        {
            optionsArray = new ZDataListArray();

            // HandleDelete ignores its data argument, so null suffices.
            optionsArray.Add(new DrawerOption(MediaBrowserStrings.RemoveAllPhotos, new DrawerOption.ActionDelegate(this.HandleDelete), null));
        }
    }
}
