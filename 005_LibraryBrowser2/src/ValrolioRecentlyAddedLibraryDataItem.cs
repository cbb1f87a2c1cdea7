/*
 * Main-page entry bound to the recent-songs path, with its own label, media list name and empty
 * text.
 */
using ZAP.Core;
using LibraryCommon;
using ZAP.MediaUtils;

namespace LibraryBrowser2
{
	public class ValrolioRecentlyAddedLibraryDataItem : ValrolioMainPageLibraryDataItem
	{
		public ValrolioRecentlyAddedLibraryDataItem() : base()
		{
			this.Label = LibraryBrowserStrings.RecentSongs;
			this.MediaListName = LibraryBrowserStrings.RecentSongsNoParens;
			this.ContentPath = "/Library/Music/Recent";
			this.IsCollection = true;
			this.EmptyText = LibraryBrowserStrings.RecommendationsEmptyText;
		}

		/// <summary>
		/// The item is fetched again from the path on each read and cast to a playlist, instead of
		/// using the cached base item.
		/// </summary>
		public int TrackCount
		{
			get
			{
				ZPlaylistMediaObject dataItem =  null;
				dataItem = (ZPlaylistMediaObject)ZData.GetItem(ContentPath);
				return dataItem.TrackCount;
			}
		}
	}
}
