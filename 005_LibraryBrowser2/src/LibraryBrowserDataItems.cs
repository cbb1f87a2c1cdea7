/*
 * Provides the library entries behind the download manager. One entry lists the download queue
 * plus, when any downloads have failed, a row leading to those failures. A base class for download
 * rows offers a connect option in the first drawer while WiFi is down. That base class also holds
 * static helpers that sort pending and active downloads into explicit or friend-recommended by
 * their mix metadata, and that format a percentage for running or paused downloads.
 */
using LibraryCommon;
using ZAP;
using ZAP.Core;
using ZAP.Device;
using ZAP.Gizmos;
using ZAP.Download;
using ZAP.MediaConductor;
using ZAP.MediaUtils;
using ZAP.MixMaster;
using ZAP.Network;
using Valrolio.Gizmos;
using Valrolio.MediaConductor;

namespace LibraryBrowser2
{
	public class ValrolioDownloadManagerLibraryDataItem : ValrolioLibraryDataItem
    {
		public ValrolioDownloadManagerLibraryDataItem() : base()
		{
		}

        public override IZDataList Model
        {
            get
            {
                // A new collection is built on each read, so the failures row appears or
                // disappears according to the failure count at that moment.
                ZDataListCollection allDownloads = new ZDataListCollection();
                allDownloads.Add(LibraryBrowserApp.Instance.DownloadQueue);
                if (LibraryBrowserApp.Instance.UnableToDownloadList.Count > 0)
                {
                    allDownloads.Add(new ValrolioAllUnableToDownloadsLibraryDataItem());
                }
                return allDownloads;
            }
        }

        public override PageGizmo GetPage()
        {
            DataListPageGizmo pg = new ValrolioDownloadManagerPageGizmo();
			this.InitializePage(pg);
			return pg;
        }
    }

	public class ValrolioBaseDownloadLibraryDataItem : ValrolioLibraryDataItem
	{
		public ValrolioBaseDownloadLibraryDataItem() : base()
        {
        }

        #region overrides
        public override void InitializeDrawerAlertArgs(DrawerAlertArgs args, int whichDrawer, LibraryDataItem parent)
        {
            // Only drawer 0 gets an option, and only while WiFi is down. ShouldShowDrawerTab below
            // applies the same test, so the tab shows only when this option is added.
            if (whichDrawer == 0)
            {
                if (ZNetworkManager.Instance.IsUp(ZResourceManager.WiFi) == false)
                {
                    DrawerOption option = new DrawerOption(LibraryBrowserStrings.ConnectAndStartDownloads,
                        new DrawerOption.ActionDelegate(HandleOptionConnectAndStartDownloads), null);
                    args.AddOption(option);
                }
            }
        }

        public override bool ShouldShowDrawerTab(int whichDrawer, LibraryDataItem parent)
        {
            return (whichDrawer == 0) &&
                            (ZNetworkManager.Instance.IsUp(ZResourceManager.WiFi) == false);
        }
        #endregion overrides

        static ZMixMetaData GetMixMetaData(ZMixMasterPendingItem item)
        {
            ZMixMasterPendingRequest pendingRequest = item.PendingRequest;
            if (pendingRequest != null)
                return pendingRequest.MetaData;
            return null;
        }

        protected void HandleOptionConnectAndStartDownloads(object args)
        {
            // Tells the download manager that the user wants downloads to run, then brings up
            // networking.
            ZDownloadManager.GetInstance().UserRequestsDownloads();
            // The following is the best we can do without knowing exactly
            // how the network interface is configured
            ZNetworkManager.Instance.Setup();
        }

        public static bool IsExplicitPendingDownload(ZMixMasterPendingItem item)
        {
            ZMixMetaData metadata = GetMixMetaData(item);

            if (metadata == null)
                return false;

            // Any type other than Friend counts as explicit, so for non-null metadata exactly one
            // of the explicit and recommended tests is true. A missing request or missing metadata
            // makes both tests false.
            return metadata.RecommendationType != ZMixMetaData.RecommendType.Friend;
        }

        public static bool IsRecommendedPendingDownload(ZMixMasterPendingItem item)
        {
            ZMixMetaData metadata = GetMixMetaData(item);

            if (metadata == null)
                return false;

            return metadata.RecommendationType == ZMixMetaData.RecommendType.Friend;
        }

        public static bool IsExplicitDownload(ZMixMasterDownload download)
        {
            // This is a hard cast: metadata of any other type throws InvalidCastException instead
            // of returning false.
            ZMixMetaData metadata = (ZMixMetaData)download.MediaObject.MetaData;

            if (metadata == null)
                return false;

            return metadata.RecommendationType != ZMixMetaData.RecommendType.Friend;
        }

        public static bool IsRecommendedDownload(ZMixMasterDownload download)
        {
            ZMixMetaData metadata = (ZMixMetaData)download.MediaObject.MetaData;

            if (metadata == null)
                return false;

            return metadata.RecommendationType == ZMixMetaData.RecommendType.Friend;
        }

        public static ZString GetDownloadPercentComplete(ZMixMasterDownload download)
        {
            ZString percentageString = ZStrings.Empty;

            if (download == null)
                return percentageString;

            // Only running or paused downloads report a percentage; all others get the empty
            // string.
            if (download.IsRunning == false && download.IsPaused == false)
                return percentageString;

            // Guards the division below against a zero total.
            if (download.Total <= 0)
                return percentageString;

            // Widening to long keeps Transferred * 100 from overflowing int. For 30,000,000 of
            // 40,000,000 bytes, 3,000,000,000 / 40,000,000 = 75. Integer division truncates, so
            // 399 of 400 gives 99, not 100.
            int percentage = (int)(((long)download.Transferred * 100) / (download.Total));

            percentageString = LibraryBrowserStrings.Downloading + LibraryBrowserStrings.Space +
                                LibraryBrowserStrings.DownloadingPrefix + new ZString(percentage) + LibraryBrowserStrings.DownloadingSuffix;

            return percentageString;
        }
    }
}
