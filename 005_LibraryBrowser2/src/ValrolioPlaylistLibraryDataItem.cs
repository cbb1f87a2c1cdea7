/*
 * Shows one playlist as a collection tagged as playlist content for the media conductor. Drawer 0
 * offers removal through the shared delete handler.
 */
using ZAP.Core;
using LibraryCommon;
using ZAP.Gizmos;
using ZAP.MediaUtils;
using LibraryBrowser2.PELVAVEL;
using LibraryBrowser2;
using ZAP.MixMaster;

namespace LibraryBrowser2
{
	public class ValrolioPlaylistLibraryDataItem : ValrolioMediaObjectLibraryDataItem
	{
		public ZPlaylistMediaObject Playlist;

		public ValrolioPlaylistLibraryDataItem(ZPlaylistMediaObject playlist) : base(playlist)
		{
			Playlist = playlist;
			IsCollection = true;
			this.EmptyText = LibraryBrowserStrings.NoSongsForPlaylist;
			// This content type tells the media conductor that the list is a playlist rather than
			// a mix list.
			this.ContentType = Valrolio.MediaConductor.ValrolioMediaConductor.MedialistContentType.Playlist;
			this.MediaListName = this.Label;
		}

		public override void InitializeDrawerAlertArgs(DrawerAlertArgs args, int whichDrawer, LibraryCommon.LibraryDataItem parent)
		{
			if (whichDrawer == 0)
			{
				DrawerOption option = null;
				// The playlist object is passed as the option argument, so the shared handler
				// deletes this playlist.
				option = new DrawerOption(LibraryBrowserStrings.RemovePlaylist, base.DeleteMediaObject, Playlist);
				args.AddOption(option);
			}
		}

		public override bool ShouldShowDrawerTab(int whichDrawer, LibraryCommon.LibraryDataItem parent)
		{
			return whichDrawer == 0;
		}
	}

}
