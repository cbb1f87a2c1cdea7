/*
 * Supplies the mix-master policy: it picks which mixlist to refill and pulls random tracks for it
 * from the media library, decides from timestamps in the registry whether root licenses, more
 * music, capabilities and ratings are due, and filters tracks by rating. Start builds the single
 * instance and hands it to ZMixMaster; the constructor subscribes it to UI events and to network
 * and battery changes. Those handlers start or cancel a polling timer which, while downloads run,
 * asks the network manager for more WiFi time. MixAllLists and MixList share lastRefreshedIds,
 * which orders mixlists from least to most recently refreshed.
 */
using System;
using System.Collections;

using ZAP.Core;
using ZAP.MixMaster;

using ZAP.Device;
using ZAP.MediaLibrary;
using ZAP.MediaUtils;
using ZAP.Network;
using ZAP.Service;

namespace Valrolio.Toolbox
{
	/// <summary>
	/// An example class used reference an IZMixMaster.
	/// Currently a singleton that serves up already Enqueud mixlists.
	/// </summary>
	public class ValrolioMixMasterPolicy : IZMixMasterPolicy, IZEventHandler
	{
        /// <summary>
        /// Returned by Name and also used as the requester name when asking the network manager for
        /// more WiFi seconds.
        /// </summary>
        internal static readonly ZString sMixMasterPolicy = "MixMasterPolicy";

		// Refresh all lists at most once an hour
        private const int kMinMsBetweenMixAllLists = 1000 * 60 * 60;
        /// <summary>
        /// -1 means no mix has run yet, so the first MixAllLists call goes ahead whatever the
        /// elapsed time.
        /// </summary>
        private long ticksLastMixAllLists = -1;
        /// <summary>
        /// Stamped by HandleEvent on each non-idle UI event and read by
        /// ShouldForceMixMasterConnections.
        /// </summary>
        private long ticksLastUIEvent = 0;

        // When a UI Event occurs, force the wifi connection for at least 30 seconds
        private const int kMaxMsUIEventForceMusicNet = 30000;

        // How often to check for need of forcing more WiFi
        private const int kNetworkDownloadPollFreq = 60000;

        // When we need more WiFi, ask for an extension of 120sec
        private const int kWifiConnectionExtendDuration = 2 * 60;

		// Enable wifi only if battery is not outragously low
		private const int kWifiConnectionBatteryThreshold = 60;

        // Default settings
		private static uint kHoursBetweenRootLicenseRefreshes = 24;
		private static uint kHoursBetweenGetMoreMusicRefreshes = 24;
		private static uint kHoursBetweenRatingsDownload = 1;
		private static uint kHoursBetweenCapabilitiesRefetch = 24;

		/// <summary>
		/// Registry keys holding Unix times in seconds; the root license key is only a prefix, and
		/// RootLicenseUpdateRegistryKey appends the provider so each provider keeps its own time.
		/// </summary>
		ZString kMixMasterLastSuccessfulRootLicenseFetch = ZString.Create("ZAP.MixMaster.LastSuccessfulRootLicenseFetch");
		ZString kMixMasterLastSuccessfulGetMoreMusicFetch = ZString.Create("ZAP.MixMaster.LastSuccessfulGetMoreMusicFetch");
		ZString kMixMasterLastSuccessfulRatingsDownload = ZString.Create("ZAP.MixMaster.LastSuccessfulRatingsDownload");
		ZString kMixMasterLastSuccessfulCapabilitiesRefetch = ZString.Create("ZAP.MixMaster.LastSuccessfulCapabilitiesRefetch");

        ZAP.Core.ZString kDefaultService = ZString.Create("Yahoo");
		/// <summary>
		/// Set by Start only when empty and cleared by Stop.
		/// </summary>
		static ValrolioMixMasterPolicy instance;
		/// <summary>
		/// Mixlist ids ordered by refresh: index 0 was refreshed longest ago and the last entry
		/// most recently; MixAllLists prefers lower indexes.
		/// </summary>
		ArrayList lastRefreshedIds;
		/// <summary>
		/// Serializes the registry read and comparison in NeedRootLicenseUpdate.
		/// </summary>
		private object rootLicenseFetchStateLock;
		/// <summary>
		/// Armed by the network and battery handlers; each expiry re-arms it, so it polls until a
		/// handler cancels it.
		/// </summary>
		ZTimer networkDownloadActivityTimer;
        internal static readonly ZString sMixMasterNetworkDownload = "MixMasterNetworkDownload";

        ZRegistry registry;

        /// <summary>
        /// Internal, so callers go through Start, which also registers the policy with ZMixMaster.
        /// </summary>
        internal ValrolioMixMasterPolicy()
		{
			lastRefreshedIds = new ArrayList();
			rootLicenseFetchStateLock = new object();
            registry = ZRegistry.Instance;

            // Both steps are needed for HandleEvent to receive UI events: registering the handler
            // and asking the distributor to deliver that event type.
            ZContext.Context.RegisterEventHandler(this, typeof(ZUIEvent));
            ZEventDistributor.Instance.RequestEvent(typeof(ZUIEvent));

            networkDownloadActivityTimer = new ZTimer(sMixMasterNetworkDownload);
            networkDownloadActivityTimer.OnTimerExpire += new ZTimer.TimerFiredDelegate(NetworkDownloadTimeout);

			// The timer is not started here; polling begins only after the first network or
			// battery notification arms it.
			ZNetworkManager.OnNetworkConnected += new ZNetworkManager.NetworkConnectedDelegate(NetworkConnectionChanged);
			ZBattery.OnBatteryChange += new ZBattery.BatteryChangeDelegate(BatteryChange);
		}

		/// <summary>
		/// Yields one row per mixlist: column 0 is the list rowid, column 1 the number of its
		/// entries that have a visibleAudioPolicy and a playcount of 0; rows come in ascending
		/// order of that count.
		/// </summary>
		private static readonly ZString nonRefreshedMixLists =
			@"SELECT collections.list_rowid, COUNT(playcount) from collections JOIN media WHERE " +
			@"media.rowid = collections.item_rowid AND collections.list_rowid IN " +
			@"(SELECT rowid FROM media WHERE implementationName = 'mixplaylist') AND media.rowid IN " +
			@"(SELECT rowid FROM media WHERE visibleAudioPolicy NOT NULL) AND playcount = 0 GROUP BY collections.list_rowid " +
			@"ORDER BY COUNT(playcount)";

		private static readonly ZString mixlistImplementation = "mixplaylist";


		/// <summary>
		/// Not a full statement: ListSelectFrom takes it with the mixlist title bound to ?, giving
		/// up to 15 random entries whose visibleAudioPolicy is null; the refresh form below differs
		/// only in its limit of 5.
		/// </summary>
		private static readonly ZString fillMixListSql =
			@"collections JOIN media WHERE media.rowid = collections.item_rowid AND collections.list_rowid IN " +
			@"(SELECT rowid FROM media WHERE implementationName = 'mixplaylist' AND title = ?) AND media.rowid IN " +
			@"(SELECT rowid FROM media WHERE visibleAudioPolicy IS NULL) ORDER BY RANDOM() LIMIT 15";
		
		private static readonly ZString refreshMixListSql =
			@"collections JOIN media WHERE media.rowid = collections.item_rowid AND collections.list_rowid IN " +
			@"(SELECT rowid FROM media WHERE implementationName = 'mixplaylist' AND title = ?) AND media.rowid IN " +
			@"(SELECT rowid FROM media WHERE visibleAudioPolicy IS NULL) ORDER BY RANDOM() LIMIT 5";


		public ZString Name
		{
			get
			{
				return sMixMasterPolicy;
			}
		}

		/// <summary>
		/// Returns null when throttled, when no mixlist qualifies, or when the chosen id does not
		/// load as a mixlist. Within a pass, the first listed mixlist absent from lastRefreshedIds
		/// is taken at once; otherwise the one with the lowest index wins. Example: rows A then B
		/// with lastRefreshedIds [B, A] gives A index 1, then B index 0, so B is chosen.
		/// </summary>
		public ZMediaList MixAllLists()
		{
			ZMediaLibrary library = ZMediaLibrary.Instance;
			ZMediaList mediaList = null;

			long elapsedTicksSinceLastFill = ZTime.Now - ticksLastMixAllLists;

			// The timestamp below is written even when nothing was chosen, so an empty result
			// still waits out the full interval.
			if (ticksLastMixAllLists == -1 || elapsedTicksSinceLastFill > kMinMsBetweenMixAllLists)
			{
				// Loop twice: once through the whole list sinceNotRefreshedPlays - find the stalest list and refresh
				// if needed.  If all otherwise fresh lists are recent, loop over again and find the
				// sinceAllFreshPlays (ie lists most played over)

				for (int i = 0; i < 2; i++) 
				{
					long mixlistId = -1;
					int mixlistIndex = -1;

					SQLiteStatement mixListStatement = library.Select(
						nonRefreshedMixLists
						);

					while (mixListStatement.Step()) 
					{
						// List in descending priority
						long currentMixlistRowId = mixListStatement.ColumnValueLong(0);
						int currentMixlistPlays = mixListStatement.ColumnValueInt(1);

						// Pass 0 skips lists whose column-1 count is 5 or more; pass 1 accepts
						// every row.
						if (currentMixlistPlays >= 5 && i == 0)
							continue;

						int refreshedListIndex = lastRefreshedIds.IndexOf(currentMixlistRowId);

						if (refreshedListIndex == -1) 
						{
							// This item has never been refreshed, fill it up
							mixlistId = currentMixlistRowId;
							break;
						}

						if (mixlistIndex == -1 || refreshedListIndex < mixlistIndex) 
						{
							mixlistIndex = refreshedListIndex;
							mixlistId = currentMixlistRowId;
						}
					}

					// The statement is disposed before the chosen mixlist is loaded.
					mixListStatement.Dispose();

					// A choice ends the loop, so pass 1 runs only when pass 0 picked nothing.
					if (mixlistId != -1) 
					{
						ZMixlistMediaObject mixlist = library.GetMediaObject(mixlistId, mixlistImplementation) as ZMixlistMediaObject;

                        // If the object is missing or not a ZMixlistMediaObject, the result stays
                        // null, but the id is still recorded below.
                        if (mixlist != null)
						    mediaList = MixList(mixlist, false);

						// update the lastRefreshedList
						if (mixlistIndex != -1)
							lastRefreshedIds.RemoveAt(mixlistIndex);

						lastRefreshedIds.Add(mixlistId);

						break;
					}

				}

				this.ticksLastMixAllLists = ZTime.Now;
			}

			return mediaList;
		}

		/// <summary>
		/// initialFill picks the 15-track query over the 5-track one; the mixlist moves to the end
		/// of lastRefreshedIds before its tracks are selected.
		/// </summary>
		public ZMediaList MixList(ZMixlistMediaObject mixlist, bool initialFill)
		{
			ZString mixListName = mixlist.MetaData.Title;

			ZString sql = null;

			if ( initialFill == true )
			{
				sql = fillMixListSql;
			}
			else
			{
				sql = refreshMixListSql;
			}

			// Update the refresh list
			UpdateMixlistRefreshList(mixlist);

			ZMediaList mediaList = ZMediaLibrary.ListSelectFrom( sql, mixListName );

			return mediaList;
		}

        /// <summary>
        /// Example: provider "X" yields the prefix with "X" appended.
        /// </summary>
        ZString RootLicenseUpdateRegistryKey(ZString provider)
        {
            ZString key = ZString.Format("{0}{1}", kMixMasterLastSuccessfulRootLicenseFetch.ToString(), provider.ToString());
            return key;
        }
        
        /// <summary>
        /// A missing key reads as 0, so with a normal clock the elapsed time is the whole Unix
        /// time, far above 86,400, and a provider never fetched needs a license.
        /// </summary>
        public bool NeedRootLicenseUpdate(ZString provider)
		{
			bool needNewRootLicense = false;

			lock (rootLicenseFetchStateLock)
			{
                ZString key = RootLicenseUpdateRegistryKey(provider);

                uint lastFetchedUnix = registry.GetTime(key, 0);

				DateTime now = System.DateTime.UtcNow;
				uint nowUnix = ZTime.Unix( now );

                // Both values are unsigned: a stored time 10 seconds ahead of now wraps to
                // 4,294,967,286, which exceeds the limit and also asks for a license.
                uint msElapsedSinceLastFetch = nowUnix - lastFetchedUnix;
				if (msElapsedSinceLastFetch < 0) {
					if (ZLog.LogPreflight(ZLog.ID.MixMaster)) {
						ZLog.Log(ZLog.ID.MixMaster, "Backwards Clock.  MM is therefore requesting a Root License");
					}
					needNewRootLicense = true;
				}

                // Compared against hours * 3,600 (seconds); e.g. 24 hours gives 86,400.
                if (msElapsedSinceLastFetch > kHoursBetweenRootLicenseRefreshes * 60 * 60)
                {
                    needNewRootLicense = true;
                }
			}

			return needNewRootLicense;
		}

	    /// <summary>
	    /// Stores the current Unix seconds under this provider's key, which is what
	    /// NeedRootLicenseUpdate compares against.
	    /// </summary>
	    public void StoreSuccessfulRootLicense(ZString provider)
		{
            uint nowUnix = ZTime.Unix(System.DateTime.UtcNow);
            ZString key = RootLicenseUpdateRegistryKey(provider);
			registry.SetTime( key, nowUnix, true );
		}

		// GetMoreMusic
        // Need a refresh if:
		//    StoreSuccessfulGetMoreMusic has never been called, or
		//    It's been more than x hours since LastSuccessfulGetMoreMusicFetch

        public bool NeedGetMoreMusicRefresh()
		{
			bool needRefresh = false;

            uint lastFetchedUnix = registry.GetTime(kMixMasterLastSuccessfulGetMoreMusicFetch, 0);

			DateTime now = System.DateTime.UtcNow;
			uint nowUnix = ZTime.Unix( now );

            // Unsigned seconds as in NeedRootLicenseUpdate; a missing key reads as 0 and the limit
            // is 24 × 3,600 = 86,400.
            uint msElapsedSinceLastFetch = nowUnix - lastFetchedUnix;

			if (msElapsedSinceLastFetch < 0) {
				if (ZLog.LogPreflight(ZLog.ID.MixMaster)) {
					ZLog.Log(ZLog.ID.MixMaster, "Backwards Clock.  MM is therefore requesting a Refreshing Get More Music");
				}
				needRefresh = true;
			}

			if (msElapsedSinceLastFetch > kHoursBetweenGetMoreMusicRefreshes * 60 * 60)
			{
				needRefresh = true;
			}

			return needRefresh;
		}

		
		public void StoreSuccessfulGetMoreMusic()
		{
			uint nowUnix = ZTime.Unix( System.DateTime.UtcNow );
			registry.SetTime(kMixMasterLastSuccessfulGetMoreMusicFetch, nowUnix, true);
		}

		// In Valrolio should never be called.
		public bool NeedLaunchCastRefresh()
		{
			return false;
		}

        /// <summary>
        /// Same check as NeedGetMoreMusicRefresh, using the capabilities key and its own 24-hour
        /// period.
        /// </summary>
        public bool NeedCapabilitiesRefresh()
        {
            bool needRefresh = false;

            uint lastFetchedUnix = registry.GetTime(kMixMasterLastSuccessfulCapabilitiesRefetch, 0);

            DateTime now = System.DateTime.UtcNow;
            uint nowUnix = ZTime.Unix(now);

            uint msElapsedSinceLastFetch = nowUnix - lastFetchedUnix;

            if (msElapsedSinceLastFetch < 0)
            {
                if (ZLog.LogPreflight(ZLog.ID.MixMaster))
                {
                    ZLog.Log(ZLog.ID.MixMaster, "Backwards Clock.  MM is therefore requesting Capabilities");
                }
                needRefresh = true;
            }

            if (msElapsedSinceLastFetch > kHoursBetweenCapabilitiesRefetch * 60 * 60)
            {
                needRefresh = true;
            }

            return needRefresh;
        }

        public void StoreSuccessfulCapabilitiesRefresh()
        {
            uint nowUnix = ZTime.Unix(System.DateTime.UtcNow);
            registry.SetTime(kMixMasterLastSuccessfulCapabilitiesRefetch, nowUnix, true);
        }

        public void StoreSuccessfulLaunchcastRefresh()
        {
            // Not Required in Valrolio
        }

		// Ratings
		public RatingsDownloadType NeedDownloadRatings()
		{
			RatingsDownloadType ratingsNeeded = RatingsDownloadType.NotNeeded;

			uint lastSuccessfulRatingsDownload = registry.GetTime(kMixMasterLastSuccessfulRatingsDownload, 0);

			// A stored 0 (never downloaded) asks for a full download; later ones ask for an
			// incremental download only after more than 3,600 seconds, else nothing.
			if (lastSuccessfulRatingsDownload == 0)
			{
				ratingsNeeded = RatingsDownloadType.FullNeeded;
			}
			else
			{
				DateTime now = System.DateTime.UtcNow;
				uint nowUnix = ZTime.Unix( now );

                // Seconds since the last download, compared below with hours * 3,600; e.g. 1
                // hour gives 3,600.
                uint msElapsedSinceLast = nowUnix - lastSuccessfulRatingsDownload;

				if (msElapsedSinceLast > kHoursBetweenRatingsDownload * 60 * 60)
				{
					ratingsNeeded = RatingsDownloadType.IncrementalNeeded;
				}
			}

			return ratingsNeeded;
		}

		public void StoreSuccessfulDownloadRatings()
		{
			uint nowUnix = ZTime.Unix( System.DateTime.UtcNow );
			registry.SetTime( kMixMasterLastSuccessfulRatingsDownload, nowUnix, true );
		}

        /// <summary>
        /// True while fewer than 30,000 ZTime units have passed since the last UI event stamped by
        /// HandleEvent.
        /// </summary>
        public bool ShouldForceMixMasterConnections()
        {
            long ticksElapsedSinceLastUIEvent = ZTime.Now - ticksLastUIEvent;

            return (ticksElapsedSinceLastUIEvent < kMaxMsUIEventForceMusicNet);
        }

        /// This function exists to filter some media objects out of certain mixes.  mediaObject
        /// should be the album track.  It can return false if any media object that is Blacklisted,
        /// etc (see more details below)
		public bool ShouldAddToMixList( ZMediaObject mediaObject )
		{
            // Track rating -1 rejects and any other nonzero value accepts; only 0 falls back to
            // album and artist. Example: track 0, album 3, artist -1 returns false; track 0, album
            // 0, artist 0 returns true.
            ZMetaData metaData = mediaObject.MetaData;

			int rating = ZAP.Ratings.ZRatingManager.Instance.GetRating(metaData, ZAP.Ratings.ZRatingManager.RatingType.Track);
			if (rating == -1)
			{
				return false;
			}
			else if (rating != 0)
			{
				return true;
			}
			else
			{
				// Unrated - do we have album ratings or artist ratings
				int albumRating = ZAP.Ratings.ZRatingManager.Instance.GetRating(metaData, ZAP.Ratings.ZRatingManager.RatingType.Album);
				int artistRating = ZAP.Ratings.ZRatingManager.Instance.GetRating(metaData, ZAP.Ratings.ZRatingManager.RatingType.Artist);

				if (albumRating == -1 || artistRating == -1)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
		}

		/// <summary>
		/// A non-null realm is returned unchanged; only null yields kDefaultService.
		/// </summary>
		public ZString ServiceForRealm(ZString realm)
		{
			if (realm != null)
			{
				return realm;
			}
			else
			{
				return kDefaultService;
			}
		}

		void UpdateMixlistRefreshList(ZMixlistMediaObject mixlist)
		{
			// Moves the mixlist's id to the end, marking it most recently refreshed, and adds it
			// if absent.
			int currentIndex = lastRefreshedIds.IndexOf(mixlist.LibraryID);
			if (currentIndex != -1)
				lastRefreshedIds.RemoveAt(currentIndex);

			lastRefreshedIds.Add(mixlist.LibraryID);
		}

        /// <summary>
        /// Asks for 120 more seconds of WiFi only when ZMixMaster has downloads running and
        /// OppConnectionManager reports none started this WiFi session; either way the timer
        /// re-arms for another 60,000.
        /// </summary>
        void NetworkDownloadTimeout(ZTimer timer, long time) {
            if (!OppConnectionManager.Instance().OppConnectionsStartedThisWiFiSession() && ZMixMaster.Instance.NumCurrentDownloads() > 0) {
                ZNetworkManager.Instance.RequestMoreSecondsOfWifi(sMixMasterPolicy, kWifiConnectionExtendDuration);
            }
            networkDownloadActivityTimer.Reset(kNetworkDownloadPollFreq);
        }

        /// <summary>
        /// Arms the timer only when connected, the network is present and external power is on;
        /// otherwise it cancels, even on a battery level that BatteryChange would accept.
        /// </summary>
        void NetworkConnectionChanged(bool connected) {
			bool externalPower = ZDevice.Device.ExternalPower;

			if (connected && ZNetworkManager.Instance.IsNetworkPresent(true) && externalPower)
			{
                // The Running check keeps a repeated notification from restarting a countdown
                // already in progress.
                if (!networkDownloadActivityTimer.Running) {
                    networkDownloadActivityTimer.Reset(kNetworkDownloadPollFreq);
                }
            }
            else {
                networkDownloadActivityTimer.Cancel();
            }
        }

		/// <summary>
		/// Arms on external power with WiFi, or above 60 percent battery with WiFi; else cancels.
		/// Example: 45 percent, no external power, WiFi up cancels polling.
		/// </summary>
		public void BatteryChange(int percent, TimeSpan timeRemaining, ZBattery.BatteryStatus status, int temperature, bool overTemperature)
		{
			bool externalPower = ZDevice.Device.ExternalPower;
			bool wifiPresent = ZNetworkManager.Instance.IsNetworkPresent(true);

			if (externalPower && wifiPresent)
			{
				// If we are on AC & wifi is up, then start the timer if needed
                if (!networkDownloadActivityTimer.Running) {
                    networkDownloadActivityTimer.Reset(kNetworkDownloadPollFreq);
                }
			}
			else if (percent > kWifiConnectionBatteryThreshold && wifiPresent)
			{
                // Or, battery isn't terrible and wifi present
                if (!networkDownloadActivityTimer.Running) {
                    networkDownloadActivityTimer.Reset(kNetworkDownloadPollFreq);
                }
            }
            else {
                networkDownloadActivityTimer.Cancel();
            }
        }

		/// <summary>
		/// Idle events are ignored; other UI events stamp ticksLastUIEvent and call
		/// ExtendForceLogin. Always returns false.
		/// </summary>
		public bool HandleEvent(ZEvent evt) 
		{
			ZUIEvent uiEvent = evt as ZUIEvent;
			if (uiEvent != null) {
                if (evt is ZIdleEvent) {
                    return false;
                }

                ticksLastUIEvent = ZTime.Now;

				ZServiceManager.Instance.ExtendForceLogin(kWifiConnectionBatteryThreshold);
			}
			return false;
		}

        /// <summary>
        /// Repeated calls keep the existing instance and do not register it again.
        /// </summary>
        public static void Start() 
        {
            if (instance == null)
            {
                instance = new ValrolioMixMasterPolicy();
                ZMixMaster.Instance.SetPolicy(instance);
            }
        }

        /// <summary>
        /// Clears the policy in ZMixMaster before dropping the instance, so the next Start builds
        /// and registers a new one.
        /// </summary>
        public static void Stop() 
        { 
            ZMixMaster.Instance.SetPolicy(null);
            instance = null;
        }
	}
}
