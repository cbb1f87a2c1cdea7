/*
 * Decides how long to ask the network layer to keep WiFi up for downloads. The constructor
 * subscribes to download progress and network connection events. Each Running progress event
 * leads, through ZDownloadManager.GetInstance, to RequestMoreWiFiTime. That method requests time
 * when foreground tasks exist or, after UserRequestsDownloads, for a span that depends on external
 * power and elapsed time. Losing the network clears the user request state, which these handlers
 * and the public calls share through two flags and a start timestamp.
 */
using ZAP.Core;

using ZAP.Network;
using ZAP.Device;

namespace ZAP.Download
{
    public class ZDownloadWifiManager
    {
        /// <summary>
        /// Used as the value requested for foreground tasks and, multiplied by 60 * 1000, as the
        /// battery limit of 3,600,000 ms.
        /// </summary>
        private const long kMaxMinutesAllowedOnWifiForUserRequestedDownloads = 60;
        /// <summary>
        /// Identifies this requester to RequestMoreSecondsOfWifi.
        /// </summary>
        private const string kDownloadManager = "DownldMgr";
        
        bool userAskedForDownloads;
        bool doingTheUsersBidding;
        /// <summary>
        /// Stays 0 until UserRequestsDownloads stamps it, and is reset to 0 when the network goes
        /// away.
        /// </summary>
        long timeDownloadInitiatedWiFiStartedMilliseconds = 0;
        
        public ZDownloadWifiManager()
        {
            // Things on the plate for downloading
            ZDownloadManager.OnDownloadProgress += new ZDownloadManager.DownloadProgressDelegate(DownloadProgressChanged);
            
            // WiFi has gone away
            ZNetworkManager.OnNetworkConnected+= new ZNetworkManager.NetworkConnectedDelegate(NetworkConnectionChanged);
        }

        public void test()
        {
        }

        private void DownloadProgressChanged(ZDownload download, int transferred, int total, ZDownload.DownloadState state)
        {
            switch (state)
            {
            case ZDownload.DownloadState.Running:
                // Goes through the manager, so the request runs on the manager's shared WiFi
                // manager, which need not be this object.
                ZDownloadManager.GetInstance().RequestMoreWiFiTime();
                break;
            }

        }
        private void NetworkConnectionChanged(bool connected)
        {
            // This provides the disconnected part behavior.
            if (connected && ZNetworkManager.Instance.IsNetworkPresent(true))
            {
            }
            else
            {
                ZLog.Log(ZLog.ID.OppConnection, "DownloadManager: WiFi has gone away.");
                // With these cleared, RequestMoreWiFiTime skips the user branch until
                // UserRequestsDownloads is called again.
                userAskedForDownloads = false;
                timeDownloadInitiatedWiFiStartedMilliseconds = 0;
                doingTheUsersBidding = false;
            }

        }

        public void UserRequestsDownloads()
        {
            ZLog.Log(ZLog.ID.OppConnection, "DownloadManager: UserRequestsDownloads.");
            this.userAskedForDownloads = true;
            // Sets the start of the battery time limit; calling again restarts the 60-minute
            // window.
            timeDownloadInitiatedWiFiStartedMilliseconds = ZTime.Now;
            doingTheUsersBidding = true;
        }

        public void RequestMoreWiFiTime()
        {
                // Foreground tasks take precedence and request the value 60 on every call,
                // whatever the power, user request or elapsed time, leaving doingTheUsersBidding
                // unchanged. With no foreground tasks and no user request, nothing is requested.
                if (ZDownloadManager.GetInstance().HasFgTasks)
                {
                    ZNetworkManager.Instance.RequestMoreSecondsOfWifi(kDownloadManager,
                                                    (uint)kMaxMinutesAllowedOnWifiForUserRequestedDownloads);
                }
                else if (this.userAskedForDownloads)
                {
                    bool pluggedIn = ZDevice.Device.ExternalPower;

                    if (pluggedIn)
                    {
                        ZLog.Log(ZLog.ID.OppConnection, "DownloadManager: UserRequestsDownloads external power & userAskedForDownloads.");

                        const uint kMinutesToAskForWithExternalPower = 5;
                        // Requests 5 * 60 = 300, with no time limit while on external power.
                        ZNetworkManager.Instance.RequestMoreSecondsOfWifi(kDownloadManager, 
                                                    kMinutesToAskForWithExternalPower * 60);
                        doingTheUsersBidding = true;
                    }
                    else
                    {
                        const long kMaxAllowedTimeBatteryPowerSecondsMilliseconds = kMaxMinutesAllowedOnWifiForUserRequestedDownloads * 60 * 1000;		// 60 mins
                        const uint kMinutesToRequestBatteryPowered = 2;
                        long currnetTimeMSeconds = ZTime.Now;

                        // ZTime.Now is compared as milliseconds. Started at 1,000,000 and now
                        // 4,000,000, the gap of 3,000,000 is within 3,600,000, so 120 is
                        // requested; at 5,000,000, the gap of 4,000,000 exceeds the limit and
                        // nothing is requested.
                        if (currnetTimeMSeconds - timeDownloadInitiatedWiFiStartedMilliseconds <= kMaxAllowedTimeBatteryPowerSecondsMilliseconds)
                        {
                            ZNetworkManager.Instance.RequestMoreSecondsOfWifi(kDownloadManager, kMinutesToRequestBatteryPowered * 60);
                            doingTheUsersBidding = true;

                            ZLog.Log(ZLog.ID.OppConnection, "DownloadManager: UserRequestsDownloads battery power & userAskedForDownloads.");
                        }
                        else
                        {
                            // Past the limit, no further time is requested for the user's
                            // downloads.
                            doingTheUsersBidding = false;

                            ZLog.Log(ZLog.ID.OppConnection, "DownloadManager: UserRequestsDownloads battery power up max amount of time.");
                        }
                    }
                }
        }

        /// <summary>
        /// True from UserRequestsDownloads until a network loss or the battery limit clears it.
        /// </summary>
        public bool DownloadManagerDoingTheUsersBidding()
        {
            return doingTheUsersBidding;
        }
    }
}
