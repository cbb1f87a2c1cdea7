/*
 * Artist child entry labelled "All songs" whose model is the artist's full track list.
 */
using ZAP.Core;
using LibraryCommon;
using ZAP.Gizmos;
using ZAP.MediaUtils;
using LibraryBrowser2;
using LibraryBrowser2.PELVAVEL;

namespace LibraryBrowser2
{
	public class ValrolioArtistAllSongsLibraryDataItem : ValrolioBaseArtistLibraryDataItem
	{
		public ValrolioArtistAllSongsLibraryDataItem(ZArtistMediaObject artist) : base(artist)
		{
			ZString mediaListName = ZStrings.Empty;
			// If the artist, its metadata or its artist name is missing, the media list name stays
			// empty.
			if (artist != null && artist.MetaData != null && artist.MetaData.Artist != null)
			{
				mediaListName = artist.MetaData.Artist;
			}
			this.Label = LibraryBrowserStrings.AllSongs;
			this.MediaListName = mediaListName;
			this.EmptyText = LibraryBrowserStrings.NoSongsForArtist;
		}

		public override IZDataList Model
		{
			get
			{
				return Artist.Tracks;
			}
		}
	}

}
