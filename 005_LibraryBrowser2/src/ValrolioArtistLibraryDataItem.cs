/*
 * Artist entry that opens an ArtistAlbumPage. Its model is an "all songs" entry followed by the
 * artist's albums.
 */
using ZAP.Core;
using LibraryCommon;
using ZAP.Gizmos;
using ZAP.MediaUtils;
using LibraryBrowser2.PELVAVEL;

namespace LibraryBrowser2
{
	public class ValrolioArtistLibraryDataItem : ValrolioBaseArtistLibraryDataItem
	{
		public ValrolioArtistLibraryDataItem(ZArtistMediaObject artist) : base(artist)
		{
			this.MediaListName = this.Label;
		}

		public override IZDataList Model
		{
			get
			{
				// The "all songs" entry is added first, so it sits above the albums.
				ZDataListCollection list = new ZDataListCollection();
				list.Add(new ValrolioArtistAllSongsLibraryDataItem(this.Artist));
				list.Add(this.Artist.Albums);
				return list;
			}
		}

		public override PageGizmo GetPage()
		{
			ArtistAlbumPage page = new ArtistAlbumPage();
			InitializePage(page);
			return page;
		}
	}
}
