/*
 * Represents a queued MixMaster request as a library row that is neither a collection nor
 * playable. Drawer 0 adds "get immediately" only for pending track items and always adds removal
 * from the download list. The static helpers pick the row icon and build a status text that shows
 * either a percentage or the album name.
 */
using ZAP.Core;
using ZAP.Download;
using LibraryCommon;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.MixMaster;
using ZAP.MediaUtils;

namespace LibraryBrowser2
{
	public class ValrolioPendingDownloadLibraryDataItem : ValrolioBaseDownloadLibraryDataItem
	{
		public ZMixMasterPendingItem PendingDownload;

		public ValrolioPendingDownloadLibraryDataItem(ZMixMasterPendingItem pendingDownload)
		{
			PendingDownload = pendingDownload;
			this.IsCollection = false;
			this.IsPlayable = false;
			this.IsPlayableChildren = false;
		}

		public override void InitializeDrawerAlertArgs(DrawerAlertArgs args, int whichDrawer, LibraryCommon.LibraryDataItem parent)
		{
			base.InitializeDrawerAlertArgs(args, whichDrawer, parent);

			if (whichDrawer == 0)
			{
				
				// Only track items are offered "get immediately"; pending albums and mix lists
				// only get removal.
				if (PendingDownload is ZMixMasterPendingTrackItem)
				{
					DrawerOption option = null;
					option = new DrawerOption(LibraryBrowserStrings.GetSongImmediately, HandleOptionGetSongImmediately, PendingDownload);
					args.AddOption(option);
				}
				
				DrawerOption option2 = null;
				option2 = new DrawerOption(LibraryBrowserStrings.RemoveFromDownloadList, HandleOptionRemovePendingRequestFromDownloadList, PendingDownload);
				args.AddOption(option2);
			}
		}

		public override bool ShouldShowDrawerTab(int whichDrawer, LibraryCommon.LibraryDataItem parent)
		{
			if (base.ShouldShowDrawerTab(whichDrawer, parent))
			{
				return true;
			}
			return whichDrawer == 0;
		}

		private void HandleOptionGetSongImmediately(object args)
		{
			// The pending item's request goes to the top of the queue.
			((ZMixMasterPendingItem)args).PendingRequest.PrioritizeRequest();
		}

		/// <summary>
		/// Removes only this item's request; a null item or a null request does nothing.
		/// </summary>
		protected void HandleOptionRemovePendingRequestFromDownloadList(object args)
		{
			ZMixMasterPendingItem item = (ZMixMasterPendingItem)args;
			if (item != null)
			{
				ZMixMasterPendingRequest req = item.PendingRequest;
				if (req != null)
				{
					req.Delete();
				}
			}
		}

		public static ZImage GetImage(ZMixMasterPendingItem item)
		{
			var icon = LibraryStyles.DefaultDownloadIcon;
			var explicitPending = IsExplicitPendingDownload(item);
			var autoPending = IsRecommendedPendingDownload(item);
			var type = item.GetType();
			// Mix-list items get the mix icon only when pending explicitly; any other type gets
			// the recommended icon only when auto-pending; otherwise the default icon is kept.
			if (type == typeof(ZMixMasterPendingMixListItem))
			{
				if (explicitPending)
				{
					icon = LibraryStyles.MixListItemDownloadIcon;
				}
			}
			else
			{
				if (autoPending)
				{
					icon = LibraryStyles.RecommendedDownloadIcon;
				}
			}
			return icon;
		}

		public static ZString GetDownloadStatus(ZMixMasterDownload download)
		{
			var status = ZStrings.Empty;
			// A percentage is shown only when some bytes arrived and the count does not pass the
			// total; otherwise the album name is shown. For example, 0 of 500 shows the album.
			if (download.Transferred > 0 && download.Transferred <= download.Total)
			{
				status = GetDownloadPercentageStatus(download.Total, download.Transferred);
			}
			else
			{
				status = GetDownloadLabelForMediaObject(download.MediaObject);
			}

			return status;
		}

		private static ZString GetDownloadLabelForMediaObject(ZMediaObject mo)
		{
			// Gives an empty string when there is no metadata or no album name.
			if (mo.MetaData != null && mo.MetaData.Album != null)
			{
				return mo.MetaData.Album;
			}
			return ZStrings.Empty;
		}

		/// <summary>
		/// Gives 0 for a non-positive total, a non-positive transfer, or a transfer above the
		/// total. Integer division rounds down, so 50 of 200 gives 25 and 1 of 3 gives 33.
		/// </summary>
		private static int GetPercentageDownload(int total, int transferred)
		{
			if (total <= 0)
			{
				return 0;
			}
			if (transferred <= 0)
			{
				return 0;
			}
			if (transferred > total)
			{
				return 0;
			}
			return (transferred*100)/total;
		}

		private static ZString GetDownloadPercentageStatus(int total, int transferred)
		{
			int pct = GetPercentageDownload(total, transferred);
			var zPct = new ZString(pct);
			// The percentage number is inserted into the localised template by its position.
			return ZI18N.FormatPosition(LibraryBrowserStrings.DownloadManagerPercentageTemplate, new[]{zPct});
		}
	}
}
