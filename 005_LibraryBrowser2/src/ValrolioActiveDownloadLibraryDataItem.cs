/*
 * Wraps one in-progress download as a library row that is neither a collection nor playable.
 * Drawer 0 can offer two actions: "get immediately", added only when the download's media object
 * is a mix media object, and "remove from download list", always added. Each drawer option is
 * built with the download as its argument, so the handlers cast that argument back instead of
 * reading the field. GetActiveImage is a static helper that picks the row's icon from the media
 * object's exact type and its recommendation type.
 */
using ZAP.Core;
using ZAP.Download;
using LibraryCommon;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.MediaUtils;
using ZAP.MixMaster;
using ZAP.Network;

namespace LibraryBrowser2
{
	public class ValrolioActiveDownloadLibraryDataItem : ValrolioBaseDownloadLibraryDataItem
	{
		public ZMixMasterDownload ActiveDownload;

		public ValrolioActiveDownloadLibraryDataItem(ZMixMasterDownload activeDownload)
		{
			ActiveDownload = activeDownload;
			this.IsCollection = false;
			this.IsPlayable = false;
			this.IsPlayableChildren = false;
		}

		/// <summary>
		/// Base options come first, so this item's drawer-0 options follow whatever the base class
		/// adds.
		/// </summary>
		public override void InitializeDrawerAlertArgs(DrawerAlertArgs args, int whichDrawer, LibraryCommon.LibraryDataItem parent)
		{
			base.InitializeDrawerAlertArgs(args, whichDrawer, parent);

			if (whichDrawer == 0)
			{
				ZMediaObject mo = ActiveDownload.MediaObject;
				if (mo is ZMixMediaObject)
				{
					DrawerOption option = null;
					option = new DrawerOption(LibraryBrowserStrings.GetSongImmediately, HandleOptionGetSongImmediately, ActiveDownload);
					args.AddOption(option);
				}

				DrawerOption option2 = null;
				option2 = new DrawerOption(LibraryBrowserStrings.RemoveFromDownloadList, HandleOptionRemoveDownloadFromDownloadList, ActiveDownload);
				args.AddOption(option2);
			}
		}

		/// <summary>
		/// The tab shows whenever the base class wants it, and drawer 0 always shows because this
		/// class adds options there.
		/// </summary>
		public override bool ShouldShowDrawerTab(int whichDrawer, LibraryCommon.LibraryDataItem parent)
		{
			if (base.ShouldShowDrawerTab(whichDrawer, parent))
			{
				return true;
			}
			return whichDrawer == 0;
		}

		private void HandleOptionRemoveDownloadFromDownloadList(object args)
		{
			// The argument is the download given when the option was built; a null one is ignored.
			ZMixMasterDownload dl = (ZMixMasterDownload) args;
			if (dl != null)
			{
				dl.Cancel();
			}
		}

		private void HandleOptionGetSongImmediately(object args)
		{
			ZMixMasterDownload dl = args as ZMixMasterDownload;
			if (dl != null)
			{
				// One above the current highest priority, so a maximum of 5 gives this download 6.
				uint maxPrio = ZDownloadManager.Instance.GetMaxPrio(false) + 1;
				dl.PrioOrder = maxPrio;
				// The priority is set before the manager is asked to run downloads, so the manager
				// already sees the new order.
				ZDownloadManager.GetInstance().UserRequestsDownloads();
				ZNetworkManager.Instance.Setup();
			}
		}

		public static ZImage GetActiveImage(ZMixMasterDownload download)
		{
			var icon = LibraryStyles.DefaultDownloadIcon;
			var mo = download.MediaObject;
			if (mo != null)
			{
				var type = mo.GetType();
				// This is an exact type match, unlike the `is` test in the drawer, so a subclass
				// of ZMixMediaObject keeps the default icon.
				if (type == typeof(ZMixMediaObject))
				{
					icon = LibraryStyles.MixListItemDownloadIcon;
					ZMixMetaData mmd = (ZMixMetaData)mo.MetaData;
					if (mmd != null)
					{
						if(mmd.RecommendationType == ZMixMetaData.RecommendType.Friend) {
							icon = LibraryStyles.RecommendedDownloadIcon;
						}
						else {
							icon = LibraryStyles.MixListItemDownloadIcon;
						}
					}
				}
			}
			return icon;
		}
	}
}
