/*
 * Main-page entry that lists the recently added songs first, followed by the list found at its
 * mixes-and-playlists content path.
 */
using ZAP.Core;
using LibraryCommon;
using ZAP.Gizmos;

namespace LibraryBrowser2
{
	public class ValrolioAllMixesAndPlaylistsLibraryDataItem : ValrolioMainPageLibraryDataItem
	{
		public ValrolioAllMixesAndPlaylistsLibraryDataItem() : base()
		{
			this.ContentPath = "/Library/Music/MixAndPlayLists";
		}

		public override IZDataList Model
		{
			get
			{
				// A new collection is built on every read, so each access gets a fresh
				// recently-added item.
				ZDataListCollection list = new ZDataListCollection();
				list.Add(new ValrolioRecentlyAddedLibraryDataItem());
				list.Add(dataItem.Model);
				return list;
			}
		}
	}
}
