/*
 * Keeps WiFi active while the download list shows downloads. On activation, and again on each idle
 * event, it asks the network manager for more WiFi time if WiFi is connected and the list appears
 * to have pending work. An idle event that triggers a request is consumed and not passed to the
 * base page; every other event goes to the base page unchanged.
 */
namespace LibraryBrowser2
{
    using Valrolio.Gizmos;
    using LibraryBrowser2.PELVAVEL;
    using ZAP.Core;
    using ZAP.Gizmos;
    using ZAP.Network;
    
    class ValrolioDownloadManagerPageGizmo : DownloadManagerPage
    {
        /// <summary>
        /// 2 * 60 = 120 seconds requested per call.
        /// </summary>
        private const uint kWiFiBallPeriodSeconds = 2 * 60;

        public ValrolioDownloadManagerPageGizmo() : base()
        {
        }

        public override void Activate()
        {
            base.Activate();
            PushWiFiBallForwardIfNeeded();
        }

        public override bool HandleUIEvent(ZUIEvent evt)
        {
            // Short-circuit order: the WiFi check runs only for idle events, and returning true
            // stops base handling of that idle event.
            if((evt is ZIdleEvent)
                && PushWiFiBallForwardIfNeeded())
                return true;

            return base.HandleUIEvent(evt);
        }

        private bool PushWiFiBallForwardIfNeeded()
        {
            // Both conditions must hold; when WiFi is disconnected, nothing is requested and false
            // is returned.
            if(ZWiFi.Instance.Connected
                && HasDownloadsPending())
            {
                ZNetworkManager.Instance.RequestMoreSecondsOfWifi(
                    ZContext.Context.Name, kWiFiBallPeriodSeconds);
                return true;
            }
            return false;
        }

        private bool HasDownloadsPending()
        {
            if((this.List != null)
                && (this.List.Model != null)
                && (this.List.Model.Count > 0))
            {
                // Only the first item is checked. A non-empty list counts as pending unless its
                // first item is the unable-to-download summary. For example, [summary, pending
                // track] gives false, while [pending track] gives true.
                ValrolioAllUnableToDownloadsLibraryDataItem eautdldi =
                    this.List.Model[0]
                      as ValrolioAllUnableToDownloadsLibraryDataItem;
                return (eautdldi == null);
            }
            return false;
        }
    }
}
