/*
 * Shows one album as a collection that opens an AlbumSongsPage, and gives drawer 0 a rating option
 * and a remove-album option.
 */
using Valrolio.Gizmos;
using ZAP.Core;
using LibraryCommon;
using LibraryBrowser2;
using LibraryBrowser2.PELVAVEL;
using ZAP.Gizmos;
using ZAP.MediaUtils;

namespace LibraryBrowser2
{
	public class ValrolioAlbumLibraryDataItem  : ValrolioMediaObjectLibraryDataItem
	{
		public ZAlbumMediaObject Album;

		public ValrolioAlbumLibraryDataItem(ZAlbumMediaObject album) : base(album)
		{
			Album = album;
			IsCollection = true;
			this.EmptyText = LibraryBrowserStrings.NoSongsForAlbum;
			// The label is already set by the base constructor, so the media list takes the same
			// name.
			this.MediaListName = this.Label;
		}

		public override PageGizmo GetPage()
		{
			AlbumSongsPage page = new AlbumSongsPage();
			InitializePage(page);
			return page;
		}

		public override void InitializeDrawerAlertArgs(DrawerAlertArgs args, int whichDrawer, LibraryCommon.LibraryDataItem parent)
		{
			// The base drawer setup is not called, so these two options are the only ones this
			// item adds.
			if (whichDrawer == 0)
			{
				DrawerOptionHelper.Instance.AddRatingDrawerOption(args, this.Album.MetaData);
				args.AddOption(new DrawerOption(LibraryBrowserStrings.RemoveAlbum, base.DeleteMediaObject, Album));
			}
		}

		public override bool ShouldShowDrawerTab(int whichDrawer, LibraryCommon.LibraryDataItem parent)
		{
			return whichDrawer == 0;
		}
	}

}
