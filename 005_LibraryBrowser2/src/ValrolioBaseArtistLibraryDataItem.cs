/*
 * Shared base for artist rows. It stores the artist, marks the row as a collection, and gives
 * drawer 0 a rating option and a remove-artist option.
 */
using Valrolio.Gizmos;
using ZAP.Core;
using LibraryCommon;
using ZAP.Gizmos;
using LibraryBrowser2.PELVAVEL;
using LibraryBrowser2;
using ZAP.MediaUtils;

namespace LibraryBrowser2
{
	public class ValrolioBaseArtistLibraryDataItem : ValrolioMediaObjectLibraryDataItem
	{
		public ZArtistMediaObject Artist;

		public ValrolioBaseArtistLibraryDataItem(ZArtistMediaObject artist) : base(artist)
		{

			Artist = artist;
			// This is a default; ValrolioArtistAllSongsLibraryDataItem replaces it with its
			// songs-specific text.
			this.EmptyText = LibraryBrowserStrings.NoAlbumsForArtist;
			IsCollection = true;
		}

		public override void InitializeDrawerAlertArgs(DrawerAlertArgs args, int whichDrawer, LibraryCommon.LibraryDataItem parent)
		{		
			if (whichDrawer == 0)
			{
				// Artist must be non-null here because its MetaData is read to build the rating
				// option.
				DrawerOptionHelper.Instance.AddRatingDrawerOption(args, Artist.MetaData);
				args.AddOption(new DrawerOption(LibraryBrowserStrings.RemoveArtist, base.DeleteMediaObject, Artist));
			}
		}

		/// <summary>
		/// Only drawer 0 shows, and the base rule is not consulted.
		/// </summary>
		public override bool ShouldShowDrawerTab(int whichDrawer, LibraryCommon.LibraryDataItem parent)
		{
			return whichDrawer == 0;
		}
	}
}
