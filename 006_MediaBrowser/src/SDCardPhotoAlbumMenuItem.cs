/*
 * Menu entry for the SD card photos album whose constructor fills a new options list with a single
 * drawer option, labelled RemoveSDCardPhotos, that deletes the backing playlist.
 */
namespace MediaBrowser
{
    using ZAP;
    using ZAP.Core;

    using ZAP.Gizmos;


    /// <summary>
    /// SDCardPhotoAlbumMenuItem 
    /// </summary>
    public class SDCardPhotoAlbumMenuItem : MediaBrowserPlaylistItem
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public SDCardPhotoAlbumMenuItem()
            : base()
        {
            optionsArray = new ZDataListArray();

            // HandleDelete ignores its data argument, so null is passed.
            optionsArray.Add(new DrawerOption(MediaBrowserStrings.RemoveSDCardPhotos, new DrawerOption.ActionDelegate(this.HandleDelete), null));
        }
    }
}
