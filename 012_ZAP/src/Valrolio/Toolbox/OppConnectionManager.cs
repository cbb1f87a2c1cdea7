using System;
using System.Collections.Generic;
using System.Linq;
using ZAP.Core;
using ZAP.Network;
using ZAP.MediaConductor;
using ZAP;

using ZAP.MixMaster;
using ZAP.Storage;
using ZAP.Device;
using ZAP.Download;


namespace Valrolio.Toolbox
{
    /// <summary>
    /// Decides when the device may scan for and join known Wi-Fi networks to fetch pending work.
    /// Scanning is on only while there is work, flight mode is off, downloads are not stalled,
    /// connection failures stay within limit and the battery sits inside its hysteresis band.
    /// </summary>
    public class OppConnectionManager :
        IZEventHandler
    {
        #region Opp Connection Manager Strings

        //connection manager names
        internal static readonly ZString sOppConnName = new ZString("OppConnectionManager");
        public ZString Name { get { return sOppConnName; } }
        internal static readonly ZString sOppConnPeriodic = new ZString("OppConnectionManagerPeriodic");
        internal static readonly ZString sDelayNetworkSetup = new ZString("OppConnectionManagerNetworkSetupDelay");


        #endregion Opp Connection Manager Strings

        #region Opp Connection Manager Methods

        /// <summary>
        /// Private so that instances come only through Start or Instance. The constructor
        /// subscribes to static and global events, so a second instance would double every handler.
        /// </summary>
        private OppConnectionManager()
        {
            ZLog.Log(ZLog.ID.OppConnection, "OppConnectionManager constructor");

            //get any wakeup events
            ZNetworkManager.OnNetworkConnected += NetworkConnectionChanged;

            //get sleep/wake events
            ZAP.Device.ZPowerManager.OnSleep += Instance_OnSleep;
            ZAP.Device.ZPowerManager.OnWake += Instance_OnWake;

            ZAP.Device.ZBattery.OnBatteryChange += BatteryChange;

            // Listen for an event the occurs when someone adds a preconfigured wifi network
            ZEventDistributor.Instance.RequestEvent(typeof(ZWiFiPrefNetworkEvent));
            ZContext.Context.RegisterEventHandler(this, typeof(ZWiFiPrefNetworkEvent));
            
            // Listen for that telling us Mixlists have been created.
            ZEventDistributor.Instance.RequestEvent(typeof(ZMixMasterWorkAddedEvent));
            ZContext.Context.RegisterEventHandler(this, typeof(ZMixMasterWorkAddedEvent));


            // listen for the user telling us to shut off wifi and enter a camping mode
            ZEventDistributor.Instance.RequestEvent(typeof(ZUserRequestsWifiDisconnectEvent));
            ZContext.Context.RegisterEventHandler(this, typeof(ZUserRequestsWifiDisconnectEvent));


            // mOneConnectAtATime serialises the Wi-Fi preferred-network handling, and
            // mScanRateChangeLock guards mCurrentScanRate together with the SetScanParams call.
            mOneConnectAtATime = new object();
            mScanRateChangeLock = new object();

            //set up periodic  We don't actually set it off until we need it
            periodicTimer = new ZTimer(sOppConnPeriodic, 2 * 60 * 1000);
            // The timer is created here but only armed elsewhere. Once armed, PeriodicTimeout
            // re-arms it at one minute.
            periodicTimer.OnTimerExpire += PeriodicTimeout;

            //set up for a delay between the wake event and us trying to connect.
            networkSetupDelayTimer = new ZTimer(sDelayNetworkSetup);
            networkSetupDelayTimer.OnTimerExpire += NetworkSetupTimeout;

            //get download progress events
            ZDownloadManager.OnDownloadProgress += DownloadProgressChanged;

            //we're going to start out just letting connman do its thing
            SetScanningRate(0, ScanRate_Asleep);

        }

        /// <summary>
        /// Neither Start nor Instance takes a lock, so a racing first call from two threads could
        /// construct two managers.
        /// </summary>
        public static void Start()
        {
            if (instance == null)
            {
                instance = new OppConnectionManager();
            }

        }

        public static OppConnectionManager Instance()
        {
            if (instance == null)
            {
                instance = new OppConnectionManager();
            }
            return instance;
        }

        #endregion Opp Connection Manager Methods

        #region Opp Conneciton Manager Data

        private bool forceWorkToDo = false;

        private bool mFirstTime = true;

        private static OppConnectionManager instance = null;
        /// <summary>
        /// NoScan sets 0/0, Nominal sets awake/asleep and SleepOnly sets 0/asleep. The field starts
        /// at SleepOnly because the constructor pushes (0, ScanRate_Asleep).
        /// </summary>
        private enum ScanRates
        {
            OppConnScanRate_NoScan = 0,
            OppConnScanRate_Nominal = 1,
            OppConnScanRate_SleepOnly = 2,
        };
        private ScanRates mCurrentScanRate = ScanRates.OppConnScanRate_SleepOnly;

        private bool mInUserBlackout = false;

        private bool mWeRequestedCurrentWifiConnection = false;
        private bool mRequestingWiFiConnection = false;

        private bool mDownloadProgressSeen = false;
        /// <summary>
        /// Stalled means MAX_NOPROGRESS_MINUTES_ALLOWED successive periodic ticks passed with no
        /// Running progress event. At one-minute ticks that is 5 ticks, about 5 minutes.
        /// </summary>
        private bool mDownloadQueueIsStalled = false;  // no progress after several connection cycles. 
        private int mNoDowloadProgressCount = 0;
        private const int MAX_NOPROGRESS_MINUTES_ALLOWED = 5;

        //we could be using the same timer, but we need single threaded access to the resource handler setup call.
        private object mOneConnectAtATime;
        private object mScanRateChangeLock;

        //
        // Variables used for changing scan rates based on battery level
        //
        private bool mScanningAllowed;
        /// <summary>
        /// These values are in seconds: 900 is 15 minutes and 3600 is 1 hour. They go straight to
        /// ZWiFi.SetScanParams.
        /// </summary>
        private uint ScanRate_Awake = 900;   //15 * 60 = 15 minutes
        private uint ScanRate_Asleep = 3600; //1 hour
        private uint mLastAwakeSeconds = 0;
        private uint mLastAsleepSeconds = 0;

        //assume the battery is full when we start
        //(since you can't change it while Valrolio is running, this is a reasonable assumption)
        // For the record, this be defined as 
        // "Don't start scanning for WiFi access points until the battery level has gone above the bar."
        private int mBattTopBarPercent = 70; // 70 percent

        // Define as
        //   "Stop scanning for WiFi access points as soon as the battery level has 
        //    gone below this level.  When we're scanning AP's for sure, 
        //    battery power will go down faster."
        private int mBattBottomBarPercent = 60; // 60 percent
        //
        //   End vars for battery usage and wifi scan rate....
        //


        private uint BLACKOUT_PERIOD = 10 * 60;  // batt blackout---10 minutes in seconds
        /// <summary>
        /// This is Unix seconds, with 0 meaning no blackout is running. It is compared against
        /// BLACKOUT_PERIOD, which is 600 seconds.
        /// </summary>
        private uint mTimeUserStartedBlackout = 0; //when the user request the blackout

        private ZTimer periodicTimer;
        private ZTimer networkSetupDelayTimer;

        /// <summary>
        /// TooManyConnectionFailures uses a strict greater-than, so the limit trips on the sixth
        /// failure, not the fifth.
        /// </summary>
        private uint MAX_FAILED_CONNECTIONS_TOLERATED = 5;
        private uint mFailedSuccessiveConnectionCount = 0;

        private ZString sAppName = new ZString("oppconnection");

        /// <summary>
        /// With a 2000 ms delay and at most 5 tries, the wait for the resource handler is about 10
        /// seconds before the device goes back to sleep.
        /// </summary>
        private readonly int networkSetupDelayMs = 2000;
        private readonly int maxNetworkSetupDelays = 5;
        private int numNetworkSetupDelays = 0;

        private long mTimeOfLastConnectAttempt = 0;


        #endregion Opp Connection Manager Data

        #region Opp Connection Manager Handlers and Timeouts

        /// <summary>
        /// Runs on every periodic tick. It handles three things in order: leaving a blackout, the
        /// first tick after start-up, and, while our own connection is up, stall detection followed
        /// by either extending Wi-Fi or asking for sleep.
        /// </summary>
        private void PeriodicTimeout(ZTimer timer, long time)
        {
            // are we in a blackout period due to the user saying shut off wifi via the menu?
            if (mInUserBlackout)
            {
                ZLog.Log(ZLog.ID.OppConnection, "OppCon periodic in blackout.  Not enableing scanning.");

                // see if it's time to come out of blackout
                uint timeNow = ZTime.Unix(DateTime.UtcNow);

                // Unsigned subtraction is used here. If the clock went backwards past the start
                // time, the result wraps to a huge value and ends the blackout at once.
                if ((timeNow - mTimeUserStartedBlackout) > BLACKOUT_PERIOD)
                {
                    mInUserBlackout = false;
                    mTimeUserStartedBlackout = 0;
                    ChangeScanRateIfNeeded(OppConnScanChangeReason.NormalRunning);
                }
            }
            else if (mFirstTime)
            {
                mFirstTime = false;
                // Scanning stays disallowed until this first tick, or until sleep sets
                // mScanningAllowed. Before then ChangeScanRateIfNeeded returns false straight
                // away.
                mScanningAllowed = true;
                ChangeScanRateIfNeeded(OppConnScanChangeReason.BootingUp);
            }
            else
            {
                if (mWeRequestedCurrentWifiConnection)
                {
                    DoStalledDownloadDetection();

                    if (ConditionsLegalForOpportunisticConnections())
                    {
                        ZLog.Log(ZLog.ID.OppConnection, "OppCon Periodic timeout... Requesting another two minutes of wifi");
                        ZNetworkManager manager = ZNetworkManager.Instance;
                        if (manager != null)
                        {
                            //always align with the connman timeout, not whatever we want..
                            manager.RequestMoreSecondsOfWifi(sAppName, 2 * 60);
                        }
                    }
                    else
                    {
                        ZLog.Log(ZLog.ID.OppConnection, "OppCon Periodic timeout... ASKING FOR SLEEP TIMER");
                        // Our connection is no longer justified, so we hand control back to power
                        // management instead of extending Wi-Fi.
                        PowerManagement.Instance.StartSleepTimer();
                    }
                }
            }

            // The tick is re-armed on every path, so the timer keeps running once started.
            periodicTimer.Reset(1 * 60 * 1000);
        }


        public bool OppConnectionsStartedThisWiFiSession()
        {
            return mWeRequestedCurrentWifiConnection;
        }

        /// <summary>
        /// Must be called exactly once per periodic tick. The counter counts ticks, not real
        /// minutes. mDownloadProgressSeen is cleared so that each tick sees only its own progress.
        /// </summary>
        private void DoStalledDownloadDetection()
        {
            //called on the periodic timeout

            //look for any? download progress being made
            if (!mDownloadProgressSeen)
            {
                mNoDowloadProgressCount++;
            }
            else
            {
                mNoDowloadProgressCount = 0;
            }

            mDownloadQueueIsStalled = (mNoDowloadProgressCount >= MAX_NOPROGRESS_MINUTES_ALLOWED);

            mDownloadProgressSeen = false;

        }

        /// <summary>
        /// Retries until the resource handler appears, at most maxNetworkSetupDelays times. The
        /// counter is reset only after a successful attempt.
        /// </summary>
        private void NetworkSetupTimeout(ZTimer timer, long time)
        {
            ZLog.Log(ZLog.ID.OppConnection, "OppCon NetworkSetupTimeout()");

            if (!PowerManagement.Instance.ResourceHandlerAvailable)
            {
                if (numNetworkSetupDelays < maxNetworkSetupDelays)
                {
                    ZLog.Log(ZLog.ID.OppConnection, "OppCon NetworkSetupTimeout  PM not ready.  Setting connection timer");
                    networkSetupDelayTimer.Reset();
                    numNetworkSetupDelays++;
                }
                else
                {
                    ZLog.Log(ZLog.ID.OppConnection, "OppCon NetworkSetupTimeout  Tried the max number of times.  Going back to sleep.");
                    PowerManagement.Instance.StartSleepTimer();
                }
            }
            else
            {
                ZLog.Log(ZLog.ID.OppConnection, "OppCon NetworkSetupTimeout  resource avail");
                AttemptConnect();
                numNetworkSetupDelays = 0;
            }
        }

        /// <summary>
        /// The blackout branch runs before the request branch, so that a connection we asked for
        /// also lifts the blackout. Any connect event that fails IsNetworkPresent(true) is treated
        /// as a disconnect.
        /// </summary>
        private void NetworkConnectionChanged(bool connected)
        {
            ZLog.Log(ZLog.ID.OppConnection, string.Format("OppCon::NetworkConnectionChanged NetworkConnectionChanged, connected: {0}", connected));

            // These first two conditions can hit in pairs.   The order matters...  The first one handles the case where we were in blackout.
            // When you do the second one then, you know you're looking at an opp conneciton.
            if (connected && ZNetworkManager.Instance.IsNetworkPresent(true))
            {

                // is this a blackout break in?  OR, did we turn off wifi?
                if (mInUserBlackout)
                {
                    ZLog.Log(ZLog.ID.OppConnection, "OppCon::NetworkConnectionChanged Connection appeard, and we were in blackout.  Exit blackout period.  Set scan rates to normal.");

                    // we don't care about the cause of the connection, we're in blackout, so note that we're done and OK to start looking again
                    mInUserBlackout = false;
                    mTimeUserStartedBlackout = 0;
                    ChangeScanRateIfNeeded(OppConnScanChangeReason.NormalRunning);
                }

                // did we request the connection that just appeared?
                if (mRequestingWiFiConnection)
                {
                    ZLog.Log(ZLog.ID.OppConnection, "OppCon::NetworkConnectionChanged The connection we asked for has appeared.");

                    // ZeroValues clears mRequestingWiFiConnection, so a later connect event is not
                    // mistaken for one we asked for.
                    ZeroValues();

                    mWeRequestedCurrentWifiConnection = true;
                    // keep the connection around....
                    //start the progress handler
                    ZNetworkManager manager = ZNetworkManager.Instance;
                    if (manager != null)
                    {
                        //align with the default search in connman
                        manager.RequestMoreSecondsOfWifi(sAppName, 2 * 60);
                    }
                }
            }
            else
            {
                // did we request this?
                if (mWeRequestedCurrentWifiConnection)
                {
                    ZLog.Log(ZLog.ID.OppConnection, "OppCon: We noticed the connnection went down.");
                    ZeroValues();
                    mWeRequestedCurrentWifiConnection = false;
                }
            }
        }

        private void ZeroValues()
        {
            mRequestingWiFiConnection = false;
            mDownloadProgressSeen = false;
            mDownloadQueueIsStalled = false;
            mNoDowloadProgressCount = 0;

        }

        #endregion Opp Connection Manager Handlers and Timeouts

        #region Small helpers

        /// <summary>
        /// Blackout lasts until BLACKOUT_PERIOD passes on a periodic tick, until any network
        /// connects, or until the device sleeps.
        /// </summary>
        private void UserRequestsNoWiFi()
        {
            ZLog.Log(ZLog.ID.OppConnection, "OppConnectionManager UserRequestsNoWiFi.  Entering blackout");
            mInUserBlackout = true;

            // don't scan while in this blackout
            SetScanRate(ScanRates.OppConnScanRate_NoScan);

            //start the timeout that breaks us out of blackout
            mTimeUserStartedBlackout = ZTime.Unix(DateTime.UtcNow);
        }


        /// <summary>
        /// Applies a rate only when it changes. This avoids repeated SetScanParams calls on every
        /// battery or work event.
        /// </summary>
        private void SetScanRate(ScanRates rate)
        {

            ZLog.Log(ZLog.ID.OppConnection, String.Format("OppConnectionManager SetScanRate to {0}  (current: {1})", rate, mCurrentScanRate));
            lock (mScanRateChangeLock)
            {
                if (mCurrentScanRate != rate)
                {
                    ZLog.Log(ZLog.ID.OppConnection, "OppConnectionManager SetScanRate found unequal.  Setting scan rate");

                    switch (rate)
                    {
                        case ScanRates.OppConnScanRate_NoScan:
                            ZLog.Log(ZLog.ID.OppConnection, "OppConnectionManager SetScanRate Setting to no scan");
                            mCurrentScanRate = rate;
                            SetScanningRate(0, 0);
                            break;

                        case ScanRates.OppConnScanRate_Nominal:
                            ZLog.Log(ZLog.ID.OppConnection, "OppConnectionManager SetScanRate Setting to Nominal");
                            mCurrentScanRate = rate;
                            SetScanningRate(ScanRate_Awake, ScanRate_Asleep);
                            break;

                        case ScanRates.OppConnScanRate_SleepOnly:
                            ZLog.Log(ZLog.ID.OppConnection, "OppConnectionManager SetScanRate SleepOnly");
                            mCurrentScanRate = rate;
                            SetScanningRate(0, ScanRate_Asleep);
                            break;

                        default:
                            //do nothing
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Also records the last values so that callers can query them. Zero means no scanning in
        /// that power state.
        /// </summary>
        private void SetScanningRate(uint awakeSeconds, uint asleepSeconds)
        {//connman function

            ZLog.Log(ZLog.ID.OppConnection, String.Format("OppConnectionManager::SetScanningRate  Awake: {0}   Asleep: {1}", awakeSeconds, asleepSeconds));
            mLastAwakeSeconds = awakeSeconds;
            mLastAsleepSeconds = asleepSeconds;
            ZWiFi.Instance.SetScanParams(awakeSeconds, asleepSeconds);
        }


        public uint GetLastAwakeSeconds()
        {
            return mLastAwakeSeconds;
        }

        public uint GetLastAsleepSeconds()
        {
            return mLastAsleepSeconds;
        }

        #endregion Small helpers

        #region Event Handlers

        /// <summary>
        /// Always calls responseDelegate. Skipping it would hold up the sleep acknowledgement.
        /// Going to sleep also ends the blackout and allows scanning.
        /// </summary>
        private void Instance_OnSleep(ZAP.Device.ZPowerManager.SleepNotificationType type, ZAP.Device.ZPowerManager.AcknowledgeSleepDelegate responseDelegate)
        {
            // Leave blackout whenever we're really going to sleep.  It only means anyways that you don't do scanning.  Not much consequence.
            mInUserBlackout = false;
            mTimeUserStartedBlackout = 0;

            mScanningAllowed = true;
            ZLog.Log(ZLog.ID.OppConnection, String.Format("OppConn receiving OnSleep message with type {0}", type.ToString()));
            if (type == ZPowerManager.SleepNotificationType.Sleep)
            {
                ChangeScanRateIfNeeded(OppConnScanChangeReason.GoingToSleep);
            }

            responseDelegate();
        }


        public void Instance_OnWake(ZAP.Device.WakeReason reason)
        {
            ZLog.Log(ZLog.ID.OppConnection, String.Format("OppConn Instance_OnWake entry.   Receiving OnWake message with reason {0}", reason.ToString()));

            bool scanning = ChangeScanRateIfNeeded(OppConnScanChangeReason.WakingUp);


            // A Wi-Fi wake with nothing to do goes straight back to sleep. Otherwise the connect
            // is deferred until the resource handler is ready.
            if (reason == WakeReason.WiFiWake)
            {
                if (!scanning)
                {
                    PowerManagement.Instance.StartSleepTimer();
                    return;
                }

                ZLog.Log(ZLog.ID.OppConnection, String.Format("OppConn Instance_OnWake It's a wifi wake event.  "));

                if (scanning)
                {
                    ZLog.Log(ZLog.ID.OppConnection, String.Format("OppConn Issuing a wifi connect via the setup call "));
                    // we can't connect until the resource handler is there, so wait for it.
                    if (!networkSetupDelayTimer.Running)
                    {
                        networkSetupDelayTimer.Reset(networkSetupDelayMs);
                        numNetworkSetupDelays = 1;
                    }


                }
            }
        }

        #endregion Event Handlers

        #region Battery stuff etc


        private enum OppConnScanChangeReason
        {
            GoingToSleep,
            WakingUp,
            BootingUp,
            BatteryLevelChange,
            WorkAdded,
            NormalRunning,
        }

        /// <summary>
        /// The checks are the same as in ChangeScanRateIfNeeded plus the stall check. On a failing
        /// check it forces NoScan as a side effect. It has no top-bar hysteresis; it only enforces
        /// the bottom bar.
        /// </summary>
        private bool ConditionsLegalForOpportunisticConnections()
        {
            ZLog.Log(ZLog.ID.OppConnection, "OppConn::ConditionsLegalForOpportunisticConnections");

            // if we're not allowed to scan, don't bother even checking if it's legal because it never will be....
            if (!mScanningAllowed)
            {
                return false;
            }

            if (!WorkToDo())
            {
                ZLog.Log(ZLog.ID.OppConnection, "OppConn::ConditionsLegalForOpportunisticConnections   OppConn setting NoScan rates because there is no work to do");
                SetScanRate(ScanRates.OppConnScanRate_NoScan);
                return false;
            }

            if (InFlightMode())
            {
                ZLog.Log(ZLog.ID.OppConnection, "OppConn::ConditionsLegalForOpportunisticConnections   OppConn setting NoScan rates because we are in flight mode");
                SetScanRate(ScanRates.OppConnScanRate_NoScan);
                return false;
            }

            if (DownloadQueueStalled())
            {
                ZLog.Log(ZLog.ID.OppConnection, "OppConn::ConditionsLegalForOpportunisticConnections   The Download Queue is Stalled.  No % movement over the last 5 minutes.");
                SetScanRate(ScanRates.OppConnScanRate_NoScan);
                return false;
            }

            if (TooManyConnectionFailures())
            {
                ZLog.Log(ZLog.ID.OppConnection, "OppConn::ConditionsLegalForOpportunisticConnections   OppConn setting NoScan rates because we have had too many connection failures");
                SetScanRate(ScanRates.OppConnScanRate_NoScan);
                return false;
            }

            ZBattery battery = ZDevice.Device.Battery;

            if (battery != null)
            {
                if (battery.PercentFull < mBattBottomBarPercent)
                {
                    ZLog.Log(ZLog.ID.OppConnection, "OppConn::ConditionsLegalForOpportunisticConnections   OppConn setting NoScan rates because battery too low");
                    SetScanRate(ScanRates.OppConnScanRate_NoScan);
                    return false;
                }
            }
            else
            {
                ZLog.Log(ZLog.ID.OppConnection, "OppConn::ConditionsLegalForOpportunisticConnections   OppConn setting NoScan rates because NO Battery");
                SetScanRate(ScanRates.OppConnScanRate_NoScan);
                return false;
            }

            return true;
        }

        private bool DownloadQueueStalled()
        {
            return mDownloadQueueIsStalled;
        }


        /// <summary>
        /// Decides what the scanning rate should be and sets it.  Use this being overly aggresive.
        /// 
        /// Causes:
        ///     Work added to queue.
        /// 
        /// Monitored sources:
        ///     Battery
        /// </summary>
        private bool ChangeScanRateIfNeeded(OppConnScanChangeReason reason)
        {
            if (!mScanningAllowed || mInUserBlackout)
            {
                return false;
            }

            if (!WorkToDo())
            {
                ZLog.Log(ZLog.ID.OppConnection, "OppConn::ChangeScanRateIfNeeded   OppConn setting NoScan rates because there is no work to do");
                SetScanRate(ScanRates.OppConnScanRate_NoScan);
                return false;
            }

            if (InFlightMode())
            {
                ZLog.Log(ZLog.ID.OppConnection, "OppConn::ChangeScanRateIfNeeded   OppConn setting NoScan rates because we are in flight mode");
                SetScanRate(ScanRates.OppConnScanRate_NoScan);
                return false;
            }

            if (TooManyConnectionFailures())
            {
                ZLog.Log(ZLog.ID.OppConnection, "OppConn::ChangeScanRateIfNeeded   OppConn setting NoScan rates because we have had too many connection failures");
                SetScanRate(ScanRates.OppConnScanRate_NoScan);
                return false;
            }


            ZBattery battery = ZDevice.Device.Battery;

            if (battery != null)
            {
                ZLog.Log(ZLog.ID.OppConnection, String.Format("OppConn::ChangeScanRateIfNeeded   OppConnection Manager: battery percent is {0} percent", battery.PercentFull));

                lock (mScanRateChangeLock)
                {
                    if (mCurrentScanRate == ScanRates.OppConnScanRate_NoScan)
                    {
                        ZLog.Log(ZLog.ID.OppConnection, "OppConn::ChangeScanRateIfNeeded   Battery; we're in no scan");
                        // no scanning, see if we can set it to scan

                        if (battery.PercentFull >= mBattTopBarPercent)
                        {
                            ZLog.Log(ZLog.ID.OppConnection, "OppConn::ChangeScanRateIfNeeded   Battery; now above top bar! Starting scanning");
                            SetScanRate(ScanRates.OppConnScanRate_Nominal);
                            return true;
                        }
                        else
                        {
                            ZLog.Log(ZLog.ID.OppConnection, "OppConn::ChangeScanRateIfNeeded   Battery; not yet above top bar.  Not starting scanning");
                            return false;
                        }
                    }
                    else
                    {
                        ZLog.Log(ZLog.ID.OppConnection, "OppConn::ChangeScanRateIfNeeded   Battery; we're in scan mode");
                        if (battery.PercentFull < mBattBottomBarPercent)
                        {
                            ZLog.Log(ZLog.ID.OppConnection, "OppConn::ChangeScanRateIfNeeded   Battery; crossing below bottom bar!  Turning off scanning!");
                            SetScanRate(ScanRates.OppConnScanRate_NoScan);
                            return false;
                        }
                        else
                        {
                            if (mCurrentScanRate == ScanRates.OppConnScanRate_Nominal)
                            {
                                ZLog.Log(ZLog.ID.OppConnection, "OppConn::ChangeScanRateIfNeeded   Battery; not yet below bottom bar.  Not stopping scanning");
                                return true;
                            }
                            else
                            {
                                ZLog.Log(ZLog.ID.OppConnection, "OppConn::ChangeScanRateIfNeeded   Battery; not yet below bottom bar.  enabling active scanning from sleep scanning");
                                SetScanRate(ScanRates.OppConnScanRate_Nominal);
                                return true;
                            }
                        }
                    }
                }
            }
            else
            {
                ZLog.Log(ZLog.ID.OppConnection, "OppConn::ChangeScanRateIfNeeded   No battery error!");
                SetScanRate(ScanRates.OppConnScanRate_NoScan);
                return false;
            }
        }

        // should really check for WWAN work as well.   The only thing is, we don't expect that any time soon, and the opt
        // connections are much more WTF not bandwidth- and power-starved.
        // then again, once we add music donations, we're going to do downloads.....
        // Not yet though.  Don't bother Me.
        private bool WorkToDo()
        {
            bool ret = false;

            // check for the local (eg: Wifi) mixmaster data.  In the small-hr
            int mixMasterTasks = ZDownloadManager.Instance.GetNumTasksByType(new ZString("MixMaster"));
            int imageTasks = ZDownloadManager.Instance.GetNumTasksByType(new ZString("ImageDownload"));
            int upgradeTasks = ZDownloadManager.Instance.GetNumTasksByType(new ZString("UpgradeDownload"));

            int localTasks = mixMasterTasks + imageTasks + upgradeTasks;
            ret |= (localTasks > 0);

            int bgIntervalCheckerOperations = ZMixMaster.Instance.NumPendingOpsForOppConnections();
            ret |= bgIntervalCheckerOperations > 0;

            // for debug/server controlled/ota only
            ret |= forceWorkToDo;

            ZLog.Log(ZLog.ID.OppConnection, String.Format("OppConn::WorkToDo   mixMasterTasks: {0}  images {1}  upgrades {2}  MMPendingOps: {3}", mixMasterTasks, imageTasks, upgradeTasks, bgIntervalCheckerOperations));
            return ret;
        }

        private bool InFlightMode()
        {
            return ZWiFi.Instance.FlightMode;
        }
        private bool TooManyConnectionFailures()
        {
            return mFailedSuccessiveConnectionCount > MAX_FAILED_CONNECTIONS_TOLERATED;
        }

        #endregion Battery stuff etc

        #region IZEventHandler

        /// <summary>
        /// A work-added event returns false and the other handled events return true. That return
        /// value is passed back through IZEventHandler.
        /// </summary>
        public bool HandleEvent(ZEvent evt)
        {
            ZMixMasterWorkAddedEvent worked = evt as ZMixMasterWorkAddedEvent;

            if (worked != null)
            {
                ZLog.Log(ZLog.ID.OppConnection,String.Format("OppConn event: XXX Mix Master Work Received!   {0}", evt));

                ChangeScanRateIfNeeded(OppConnScanChangeReason.WorkAdded);

                return false;
            }


            ZUserRequestsWifiDisconnectEvent admitRebel = evt as ZUserRequestsWifiDisconnectEvent;

            if (admitRebel != null)
            {
                UserRequestsNoWiFi();
                return true;
            }


            ZWiFiPrefNetworkEvent wifiPrefEvt = evt as ZWiFiPrefNetworkEvent;
            if (wifiPrefEvt != null)
            {
                ZWiFiAccessPoint ap = wifiPrefEvt.AccessPoint;

                ZLog.Log(ZLog.ID.OppConnection, String.Format("ToParamString: {0}", ap.ToParamString()));

                // don't try to connect if you are already connected to a network.
                if (!ZNetworkManager.Instance.IsNetworkPresent(true))
                {
                    lock (mOneConnectAtATime)
                    {
                        long curTime = ZTime.Now;

                        // There are two calls to NetworkSetup that come in....  If we're receiving a second one within ten seconds
                        // of the first one, ignore it and don't even bother with the timer...
                        if ((curTime - mTimeOfLastConnectAttempt) > (10 * 1000))
                        {
                            ZLog.Log(ZLog.ID.OppConnection, "OppConn event: Accepting wifi connect event for consideration...");

                            if (!networkSetupDelayTimer.Running)
                            {
                                // Just some time passes....
                                ZLog.Log(ZLog.ID.OppConnection, "OppConn event: Timer not already running.  Starting it.");
                                mTimeOfLastConnectAttempt = curTime;
                                networkSetupDelayTimer.Reset(networkSetupDelayMs);
                                numNetworkSetupDelays = 1;
                            }
                        }
                        else
                        {
                            ZLog.Log(ZLog.ID.OppConnection, "OppConn event: Ignoring network due to time");
                        }
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the Running state counts as progress. Any Running callback marks the current tick
        /// as progressing.
        /// </summary>
        private void DownloadProgressChanged(ZDownload download, int transferred, int total, ZDownload.DownloadState state)
        {
            ZDownload.DownloadState state1 = state;
            switch (state1)
            {
                case ZDownload.DownloadState.Running:
                    mDownloadProgressSeen = true;
                    break;

                default:
                    break;
            }
        }

        #endregion IZEventHandler

        #region AP Connection stuff


        private void AttemptConnect()
        {
            ZLog.Log(ZLog.ID.OppConnection, "OppCon AttemptConnect()");
            ZWiFiSetup setup = ZWiFiSetup.Instance;
            if (setup != null)
            {
                // Set before Start so that the later connect event is recognised as ours.
                mRequestingWiFiConnection = true;
                setup.Start(false, true);

            }
        }

        #endregion AP Connection stuff
        #region Battery change event handler

        public void BatteryChange(int percent, TimeSpan timeRemaining, ZAP.Device.ZBattery.BatteryStatus status, int temperature, bool overTemperature)
        {
            ChangeScanRateIfNeeded(OppConnScanChangeReason.BatteryLevelChange);
        }
        #endregion Battery change event handler


        #region Debug

        private static void ZDebugCommand(int id, string[] args)
        {
        }

        #endregion Debug
    }
}
