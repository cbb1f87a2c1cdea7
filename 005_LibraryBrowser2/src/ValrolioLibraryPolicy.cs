/*
 * Adapts the shared library policy to this applet. It supplies Valrolio media conductor options
 * and drawer arguments, and it turns raw data items from the lists into library data items.
 * CreateLibraryDataItem tests each item against a fixed series of types and wraps it in the
 * matching Valrolio item. Adding a type therefore means adding a test at the right place in that
 * series.
 */
using ZAP;
using ZAP.Core;
using ZAP.Device;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.MediaConductor;
using ZAP.MediaUtils;
using ZAP.MixMaster;
using ZAP.Network;
using LibraryCommon;
using Valrolio.Gizmos;
using Valrolio.MediaConductor;
using Valrolio.Toolbox;

namespace LibraryBrowser2
{
	public class ValrolioLibraryPolicy : LibraryPolicy
	{

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ValrolioLibraryPolicy() : base(ZMediaConductorModel.Instance)
        {
        }

        /// <summary>
        /// New options start from the library skin; UpdateMediaConductorOptions then fills in the
        /// playlist name.
        /// </summary>
        protected override ZMediaConductorOptions CreateEmptyMediaConductorOptions()
        {
            return new ValrolioMediaConductorOptions(ValrolioMediaConductorOptions.LibrarySkin);
        }

        protected override void UpdateMediaConductorOptions(ZMediaConductorOptions option, LibraryDataItem item)
        {
            // The cast assumes the options came from CreateEmptyMediaConductorOptions; any other
            // options type throws InvalidCastException.
            ValrolioMediaConductorOptions opt = (ValrolioMediaConductorOptions)option;
            opt.PlaylistName = item.MediaListName;
        }

        protected override DrawerAlertArgs CreateEmptyDrawerAlertArgs(int whichDrawer)
        {
            return new ValrolioDrawerAlertArgs(whichDrawer);
        }

        protected override LibraryDataItem CreateLibraryDataItem(IZDataItem dataItem)
        {
            // Items that are already library data items, such as the failures row added by the
            // download manager model, are returned unchanged.
            ValrolioLibraryDataItem valrolioLibraryDataItem = dataItem as ValrolioLibraryDataItem;
            if (valrolioLibraryDataItem != null)
                return valrolioLibraryDataItem;

            ZArtistMediaObject artist = dataItem as ZArtistMediaObject;
            if (artist != null)
                return new ValrolioArtistLibraryDataItem(artist);

            ZAlbumMediaObject album = dataItem as ZAlbumMediaObject;
            if (album != null)
                return new ValrolioAlbumLibraryDataItem(album);

            ZMixlistMediaObject mixlist = dataItem as ZMixlistMediaObject;
            if (mixlist != null)
                return new ValrolioMixlistLibraryDataItem(mixlist);

            ZPlaylistMediaObject playlist = dataItem as ZPlaylistMediaObject;
            if (playlist != null)
                return new ValrolioPlaylistLibraryDataItem(playlist);

            ZGenreMediaObject genre = dataItem as ZGenreMediaObject;
            if (genre != null)
                return new ValrolioGenreLibraryDataItem(genre);

            // The general media object test comes after the artist, album, mixlist, playlist and
            // genre tests. Any of those types that is also a ZMediaObject therefore keeps its own
            // wrapper instead of becoming a song item.
            ZMediaObject media = dataItem as ZMediaObject;
            if (media != null)
                return new ValrolioSongLibraryDataItem(media);

            ZMixMasterPendingItem pendingDownload = dataItem as ZMixMasterPendingItem;
            if (pendingDownload != null)
                return new ValrolioPendingDownloadLibraryDataItem(pendingDownload);

            ZMixMasterDownload download = dataItem as ZMixMasterDownload;
            if (download != null)
                return new ValrolioActiveDownloadLibraryDataItem(download);

            ZMixMasterFailedItem failedDownload = dataItem as ZMixMasterFailedItem;
            if (failedDownload != null)
                return new ValrolioFailedDownloadLibraryDataItem(failedDownload);

            // An item that matches none of the types gives null.
            return null;
        }
    }
}
