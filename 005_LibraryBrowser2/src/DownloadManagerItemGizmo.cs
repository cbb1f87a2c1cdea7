/*
 * Shows the download manager row in the library list: a fixed title and icon, a count of queued
 * downloads, and a third line that holds either the connection state or the title of the item now
 * downloading. Apparate fills the fixed parts, refreshes the counts and subscribes to
 * download-progress and queue-change events. Disapparate removes the same handlers, so the two
 * calls must come in pairs or the handlers stay attached to the shared queue and manager. Both
 * event paths lead into UpdateTextGizmos, which reads the DownloadQueue of the running
 * LibraryBrowserApp instance.
 */
using ZAP;
using ZAP.Core;
using ZAP.Device;
using ZAP.Download;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.MixMaster;
using ZAP.Network;
using LibraryBrowser2.PELVAVEL;

namespace LibraryBrowser2
{
    internal class DownloadManagerItemGizmo : ThreeStringItemGizmo
    {
        internal DownloadManagerItemGizmo()
            : base()
        {
        }

        public override void Apparate()
        {
            TextGizmo1.Text = LibraryBrowserStrings.DownloadManager;
            ImageGizmo.AssetName = new ZString("icons/DownloadManager.png");

            // The text is filled before subscribing, so the row is correct even if no event ever
            // arrives.
            UpdateTextGizmos();
            SubscribeToDownloadEvents();
        }

        public override void Disapparate()
        {
            UnsubscribeToDownloadEvents();
        }

        private void SubscribeToDownloadEvents()
        {
            ZDownloadManager.OnDownloadProgress += new ZDownloadManager.DownloadProgressDelegate(HandleDownloadProgress);
            LibraryBrowserApp.Instance.DownloadQueue.OnListUpdate += new ZDataListDelegate(HandleDownloadQueueUpdated);
        }

        private void UnsubscribeToDownloadEvents()
        {
            // Removal works by delegate equality, so these new delegate instances match the ones
            // added in SubscribeToDownloadEvents by target and method.
            ZDownloadManager.OnDownloadProgress -= new ZDownloadManager.DownloadProgressDelegate(HandleDownloadProgress);
            LibraryBrowserApp.Instance.DownloadQueue.OnListUpdate -= new ZDataListDelegate(HandleDownloadQueueUpdated);
        }

        private void HandleDownloadQueueUpdated(IZDataList list, ZDataListUpdate update,
                                                                        int pos, int nitems)
        {
            UpdateTextGizmos();
        }

        private void HandleNumberOfDownloadCountChanged(IZDataList list, ZDataListUpdate update,
                                                                        int pos, int nitems)
        {
            UpdateTextGizmos();
        }

        void HandleDownloadProgress(ZDownload d, int transferred, int total, ZDownload.DownloadState state)
        {
            ZString progressString = ZStrings.Empty;

            // The counts are refreshed first. The assignment below then sets the third line on
            // every progress event: to the title text while bytes remain, or to empty once
            // transferred reaches total.
            UpdateTextGizmos();

            ZMixMasterDownload download = d as ZMixMasterDownload;

            if (download != null && download.MediaObject != null
                && download.MediaObject.MetaData != null
                && download.MediaObject.MetaData.Title != null
                && transferred < total)
            {
                progressString = GetProgressTextForDownload(download);
            }

            //  show the progress of the current download
            TextGizmo3.Text = progressString;
        }

        ZString GetProgressTextForDownload(ZMixMasterDownload download)
        {
            return ZI18N.FormatPosition(LibraryBrowserStrings.DownloadManagerProgressTemplate, new ZString[] { 
                                       download.MediaObject.MetaData.Title } );
        }

        void UpdateTextGizmos()
        {
            IZDataList downloads = LibraryBrowserApp.Instance.DownloadQueue;

            // An empty queue shows the empty-queue text rather than a blank, because
            // GetSummaryForDownloadItems handles zero itself.
            TextGizmo2.Text = ContentSummary.GetSummaryForDownloadItems(downloads.Count);

            // When the queue is not empty and WiFi is up, the third line is left as it is, so
            // progress text written by HandleDownloadProgress stays.
            if (downloads.Count <= 0)
            {
                TextGizmo3.Text = ZStrings.Empty;
            }
            else
            {
                //if our connection isn't up, show net down text
                if (!ZNetworkManager.Instance.IsUp(ZResourceManager.WiFi))
                    TextGizmo3.Text = LibraryBrowserStrings.NotConnected;
            }
        }

        public override void HandleModelUpdate()
        {
        }
    }
}
