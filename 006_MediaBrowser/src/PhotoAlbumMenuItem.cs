/*
 * Menu entry for a photo album whose constructor fills a new options list with a single drawer
 * option, labelled RemovePhotoAlbum, that deletes the backing playlist.
 */
namespace MediaBrowser
{
    using ZAP;
    using ZAP.Core;

    using ZAP.Gizmos;


    /// <summary>
    /// PhotoAlbumMenuItem 
    /// </summary>
    public class PhotoAlbumMenuItem : MediaBrowserPlaylistItem
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public PhotoAlbumMenuItem()
            : base()
        {
            optionsArray = new ZDataListArray();

            // HandleDelete ignores its data argument, so null is passed.
            optionsArray.Add( new DrawerOption(MediaBrowserStrings.RemovePhotoAlbum, new DrawerOption.ActionDelegate(this.HandleDelete), null) );
        }
    }
}
