/*
 * Base for main-page entries that are bound to a data item found by content path. Setting
 * ContentPath looks up that item, moves the update subscription to it and raises DataChanged, so
 * later updates to the item refresh the row.
 */
using ZAP.Core;
using LibraryCommon;
using ZAP.Gizmos;
using ZAP.MediaUtils;

namespace LibraryBrowser2
{
	public class ValrolioMainPageLibraryDataItem : ValrolioLibraryDataItem
	{
		protected ZDataItem dataItem = null;

		/// <summary>
		/// The delegate is created once and kept in this field, so the same instance is removed and
		/// added on each path change.
		/// </summary>
		private IZDataItemDelegate updateDelegate = null;

		public ZString SingleCountText;

		public ZString PluralCountText;

		public ValrolioMainPageLibraryDataItem() : base()
		{
			updateDelegate = HandleUpdate;
		}

		public override ZString ContentPath
		{
			set
			{
				base.ContentPath = value;
				// The old item is unsubscribed before the lookup so that it no longer refreshes
				// this row.
				if (dataItem != null)
				{
					dataItem.OnUpdate -= updateDelegate;
				}
				dataItem = (ZDataItem)ZData.GetItem(ContentPath);
				// The cast and subscription assume the path resolves to a ZDataItem.
				dataItem.OnUpdate += updateDelegate;
				DataChanged();
			}
		}

		public virtual int Count
		{
			get
			{
				ZPlaylistMediaObject playlist = dataItem as ZPlaylistMediaObject;
				// An item that is not a playlist counts as 0.
				return playlist != null ? playlist.TrackCount : 0;
			}
		}

		public override IZDataList Model
		{
			get
			{
				// The model is resolved again from the path on every read, rather than taken from
				// the cached item.
				return ZData.Resolve(ContentPath);
			}
		}

		private void HandleUpdate(IZDataItem item)
		{
			DataChanged();
		}
	}
}
