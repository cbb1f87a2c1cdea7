/*
 * Shows one genre as a library row labelled with a display name built from the genre title. Drawer
 * 0 offers removal of every song in that genre.
 */
using ZAP.Core;
using LibraryCommon;
using ZAP.Gizmos;
using ZAP.MediaUtils;

namespace LibraryBrowser2
{
	public class ValrolioGenreLibraryDataItem  : ValrolioMediaObjectLibraryDataItem
	{
		public ZGenreMediaObject Genre;

		public ValrolioGenreLibraryDataItem(ZGenreMediaObject genre) : base(genre)
		{
			Genre = genre;
            // The genre and its MetaData are read directly, so both must be non-null.
            this.Label = ContentSummary.GetGenreName(genre.MetaData.Title);
			this.MediaListName = this.Label;
		}

		public override void InitializeDrawerAlertArgs(DrawerAlertArgs args, int whichDrawer, LibraryCommon.LibraryDataItem parent)
		{
			if (whichDrawer == 0)
			{
				DrawerOption option = null;
				// The genre object itself is passed to the shared delete handler, which removes
				// the genre's songs.
				option = new DrawerOption(LibraryBrowserStrings.RemoveAllSongsForGenre, base.DeleteMediaObject, Genre);
				args.AddOption(option);
			}
		}

		public override bool ShouldShowDrawerTab(int whichDrawer, LibraryCommon.LibraryDataItem parent)
		{
			return whichDrawer == 0;
		}
	}
}
