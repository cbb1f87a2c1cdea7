/*
 * Turns requests from other parts of the app into queued background work, and keeps downloaded
 * tracks, their licenses and the mixlists in step with download, license, network and player
 * events. Public Add* calls feed three request queues (user, rating, track license). Posted
 * MixMasterEvents run on the worker's own context and are routed by HandleEvent, which drains the
 * matching queue or asks the mix policy for tracks to download. Download progress callbacks keep a
 * shared count of active downloads, update each media object's size and license state, and start a
 * fresh mix once the last download ends. Two timers drive a periodic network sync and license
 * repair. Start must run before any request method, because it creates the queues, and SetPolicy
 * must supply a policy before syncing or mixing can proceed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using ZAP.Core;
using ZAP.Download;
using ZAP.ImageCache;
using ZAP.Ratings;
using ZAP.MediaUtils;
using ZAP.MediaLibrary;
using ZAP.MediaProvider;
using ZAP.MediaPlayer;
using ZAP.Service;
using ZAP.Playlist;
using ZAP.Network;
using ZAP.LicenseManager;

namespace ZAP.MixMaster
{
    /// <summary>
    /// Background applet and event handler for the mix master. It holds the request queues, the
    /// policy, the download count and the license throttling state, and it is driven by its own
    /// context's events, by the timers and by static callbacks from the network, download, license,
    /// player and rating managers.
    /// </summary>
    sealed class ZMixMasterWorker : ZFacelessApplet, IZEventHandler
    {
        /// <summary>
        /// Root of every event type the worker handles. Start registers this type with the context
        /// and the event distributor, and HandleEvent tests each incoming event against the
        /// subclasses below.
        /// </summary>
        public class MixMasterEvent : ZEvent
        {
            public MixMasterEvent() : base() {}
            public MixMasterEvent(IntPtr obj) : base(obj) {}
        }

        /// <summary>
        /// On receipt, HandleEvent runs the user request queue through HandleRequest, which does
        /// nothing if there is no network or the queue is empty.
        /// </summary>
        public class TrackRequestEvent : MixMasterEvent
        {
            public TrackRequestEvent() : base() {}
            public TrackRequestEvent(IntPtr obj) : base(obj) {}
        }

        /// <summary>
        /// Routed by HandleEvent to the rating request queue, just as GetRatingsEvent is.
        /// </summary>
        internal sealed class RatingsChangedEvent : MixMasterEvent
        {
            public RatingsChangedEvent() : base() {}
        }

        internal sealed class GetRatingsEvent : MixMasterEvent
        {
            public GetRatingsEvent() : base() {}
        }

        /// <summary>
        /// On receipt, HandleEvent records a successful ratings download in the policy. It calls
        /// the policy without a null check, so one must already be set.
        /// </summary>
        internal sealed class GetRatingsDoneEvent : MixMasterEvent
        {
            public GetRatingsDoneEvent() : base() {}
        }

        /// <summary>
        /// Shares the user request queue with TrackRequestEvent, so playlist uploads are performed
        /// alongside track requests.
        /// </summary>
        internal sealed class PlaylistUploadEvent : MixMasterEvent
        {
            public PlaylistUploadEvent() : base() {}
        }

        /// <summary>
        /// Posted after a license is added to trackLicenseRequests, so the license queue is drained
        /// on the worker's context and not on the caller's thread.
        /// </summary>
        internal sealed class LicenseRequestEvent : MixMasterEvent
        {
            public LicenseRequestEvent() : base() {}
        }

        /// <summary>
        /// Asks the policy for tracks to download. A null Mixlist means every list is mixed through
        /// MixAllLists. InitialRequest is passed through to MixList, and Source is appended to each
        /// download URI as a src parameter.
        /// </summary>
        internal sealed class MixEvent : MixMasterEvent
        {
            public readonly ZMixlistMediaObject Mixlist;
            public readonly bool InitialRequest;
            public readonly ZString Source;

            public MixEvent(ZMixlistMediaObject mixlist, bool initialReq, ZString source)
            {
                Mixlist = mixlist;
                InitialRequest = initialReq;
                Source = source;
            }
        }

        /// <summary>
        /// Distributed with the new value of numCurrentDownloads after each increment or decrement,
        /// so listeners see the count and not the change.
        /// </summary>
        internal sealed class ZMixMasterDownloadCountEvent : MixMasterEvent
        {
            public int Count;
            public ZMixMasterDownloadCountEvent(int count)
            {
                Count = count;
            }
        }

        internal sealed class ZMixMasterFailedListDeletedEvent : MixMasterEvent
        {
            public ZMixMasterFailedListDeletedEvent() {}
        }

        // These events are a quick and dirty, just-get-the-job-done,
        // crossing-of-thread-contexts. 
        internal sealed class AddTrackRequestEvent : MixMasterEvent
        {
            /// <summary>
            /// HandleEvent replays these fields into AddTrackRequest, so the request is queued from
            /// the worker's own context.
            /// </summary>
            public readonly ZString TrackId;
            public readonly ZMetaData MetaData;
            public readonly ZMixMetaData.RecommendType RecomendationType;
            public readonly ZString Recommender;
            public readonly ZString Source;
            public readonly ZString Realm;

            /// <summary>
            /// Each argument is stored as is and passed back unchanged, in the same order, to
            /// AddTrackRequest.
            /// </summary>
            internal AddTrackRequestEvent(ZString trackId, ZMetaData metaData, ZMixMetaData.RecommendType recomendationType, ZString recommender, ZString source, ZString realm)
            {
                TrackId = trackId;
                MetaData = metaData;
                RecomendationType = recomendationType;
                Recommender = recommender;
                Source = source;
                Realm = realm;
            }
        }

        internal sealed class AddPlaylistUploadEvent : MixMasterEvent
        {
            /// <summary>
            /// Replayed by HandleEvent into AddNewPlaylist with the same three values.
            /// </summary>
            public readonly ZString PlaylistName;
            public readonly ZString Source;
            public readonly ZString Realm;

            internal AddPlaylistUploadEvent(ZString pl, ZString source, ZString realm)
            {
                PlaylistName = pl;
                Source = source;
                Realm = realm;
            }
        }

        internal sealed class AddAlbumRequestEvent : MixMasterEvent
        {
            /// <summary>
            /// Replayed by HandleEvent into AddAlbumRequest. TrackId names the track inside the
            /// album that prompted the request.
            /// </summary>
            public readonly ZString AlbumId;
            public readonly ZString TrackId;
            public readonly ZMetaData MetaData;
            public readonly ZMixMetaData.RecommendType RecomendationType;
            public readonly ZString Recommender;
            public readonly ZString Source;
            public readonly ZString Realm;

            internal AddAlbumRequestEvent(ZString albumId, ZString trackId, ZMetaData metaData, ZMixMetaData.RecommendType recomendationType, ZString recommender, ZString source, ZString realm)
            {
                AlbumId = albumId;
                TrackId = trackId;
                MetaData = metaData;
                RecomendationType = recomendationType;
                Recommender = recommender;
                Source = source;
                Realm = realm;
            }
        }

        internal sealed class AddSimilarTrackRequestEvent : MixMasterEvent
        {
            /// <summary>
            /// Replayed by HandleEvent into AddSimilarTrackRequest. Mix picks mix mode when true
            /// and mastertag mode when false.
            /// </summary>
            public readonly ZString TrackId;
            public readonly ZMetaData MetaData;
            public readonly bool Mix;
            public readonly ZString Source;
            public readonly ZString Realm;

            internal AddSimilarTrackRequestEvent(ZString trackId, ZMetaData metaData, bool mix, ZString source, ZString realm)
            {
                TrackId = trackId;
                MetaData = metaData;
                Mix = mix;
                Source = source;
                Realm = realm;
            }
        }

        internal sealed class AddSimilarArtistRequestEvent : MixMasterEvent
        {
            /// <summary>
            /// Replayed by HandleEvent into AddSimilarArtistRequest, with the same mix or mastertag
            /// meaning for Mix.
            /// </summary>
            public readonly ZString ArtistId;
            public readonly bool Mix;
            public readonly ZString Source;
            public readonly ZString Realm;

            internal AddSimilarArtistRequestEvent(ZString artistId, bool mix, ZString source, ZString realm)
            {
                ArtistId = artistId;
                Mix = mix;
                Source = source;
                Realm = realm;
            }
        }

        /// <summary>
        /// Carries the arguments of ConvertZMediaListIter so the list is built on the worker's
        /// context. The iterator is consumed only later, when HandleEvent reaches this event, after
        /// the posting call has returned.
        /// </summary>
        private sealed class ConvertZMediaListIterEvent : MixMasterEvent
        {
            public readonly ZString Name;
            public readonly ZString ID;
            public readonly ZMediaListIterator Iter;
            public readonly DataListConversionType ConversionType;
            public readonly ZString Source;
            public readonly ZString Realm;

            internal ConvertZMediaListIterEvent(ZString name, ZString id, ZMediaListIterator iterator, DataListConversionType type, ZString source, ZString realm)
            {
                Name = name;
                ID = id;
                Iter = iterator;
                ConversionType = type;
                Source = source;
                Realm = realm;
            }
        }

        /// <summary>
        /// Leads HandleEvent to delete every recorded download failure through
        /// ZMixMasterFailedRequest.DeleteAll.
        /// </summary>
        private sealed class RemoveFailedDownloadsEvent : MixMasterEvent
        {
            internal RemoveFailedDownloadsEvent() {}
        }

        /// <summary>
        /// The only exception type AddRatingChange catches. Any other exception from the rating
        /// queue propagates to the caller.
        /// </summary>
        internal class MixMasterWorkerException : ZException
        {
            public MixMasterWorkerException(string errorMessage)
                : base(errorMessage)
            {
            }
        }
        
        /// <summary>
        /// Timer delays are in milliseconds, as the three-minute note on the repair delay shows.
        /// 60000 is one minute after a connection, and 3600000 is one hour between regular syncs.
        /// </summary>
        private const int kNetworkStartupSyncDelay = 60000;
        private const int kNetworkConnectedSyncDelay = 3600000;
        private const int kLicenseRepairDelay = 180000; // 3 minutes
        /// <summary>
        /// LicenseFetchChanged retries while NumLicenseAttempts is below this value. Attempts go
        /// 0→1→2→3, so a media object gets at most three retries before it is left as failed.
        /// </summary>
        private const int kMaxNumLicenseFailures = 3;

        /// <summary>
        /// Names given to the two ZTimer instances created in Start.
        /// </summary>
        private static readonly ZString sNetworkSyncTimer = "NetworkSyncTimer";
        private static readonly ZString sLicenseRepairTimer = "LicenseRepairTimer";

        /// <summary>
        /// Guards inFlightRootLicenseRequests and forceRootLicenseRetreival while
        /// RefreshRootLicense marks a fetch and RootLicenseFetchComplete clears it. The completion
        /// may arrive from the license manager's callback.
        /// </summary>
        private object rootLicenseFetchStateLock;
        /// <summary>
        /// Keyed by provider or service name. A non-null entry means a root license fetch for that
        /// key is outstanding, so the sync, playback and side-load paths do not start a second one.
        /// RootLicenseFetchComplete clears the entry whether the fetch succeeded or failed.
        /// </summary>
        private ZHashtable inFlightRootLicenseRequests;
        /// <summary>
        /// Set when a DRM failure wants a root license reload but there is no network. It makes
        /// ReallyNeedRootLicenseUpdate true at the next sync, and it is cleared only by a
        /// successful root license fetch.
        /// </summary>
        private bool forceRootLicenseRetreival = false;
        /// <summary>
        /// Unix-second timestamps that the throttle methods compare against. Starting at zero means
        /// the first check always passes, because now minus zero is far above either limit.
        /// </summary>
        private uint timeOfLastRootLicenseRefetch = 0;
        private uint timeOfLastLicenseRepair = 0;

        private const uint kMinutesBetweenLicenseRetries = 1;
        /// <summary>
        /// Throttles multiply these by 60. The root license reload waits 60 seconds, and the
        /// license repair waits 1440 × 60 = 86400 seconds, which is one day.
        /// </summary>
        private const uint kMinutesBetweenRootLicenseRetries = 1;
        private const uint kMinutesBetweenLicenseRepairRetries = 1440; // once a day

        /// <summary>
        /// Created in Start, and null until then, so the public Add* methods and the timers must
        /// not run before Start.
        /// </summary>
        ZMixMasterUserRequest userRequests;
        ZMixMasterRatingRequest ratingRequests;
        ZMixMasterTrackLicenseRequest trackLicenseRequests;

        /// <summary>
        /// Active MixMaster downloads. It rises on Connecting and falls on Paused, Cancelled, Err,
        /// Fail or Done, and reaching zero can trigger a mix of every list.
        /// </summary>
        int numCurrentDownloads;

        // track IDs of downloads whose count was already lowered when they paused
        private ArrayList pausedDownloads = new ArrayList();

        /// <summary>
        /// When true, the IsNetworkPresent(true) test is skipped in HandleRequest and
        /// NetworkConnectionChanged. In the sync and player paths, IsNetworkPresent(false) alone
        /// then decides.
        /// </summary>
        private bool disableWifiCheck;
        private ZTimer netConnectSyncTimer;
        private ZTimer repairLicenseTimer;
        /// <summary>
        /// Registered once through SetPolicy. Mixing, capability and rating refreshes, root license
        /// decisions and realm-to-service mapping all go through it.
        /// </summary>
        private IZMixMasterPolicy mixPolicy;

        // list of ZMixMediaObjects
        private ArrayList currentMixlists;

        // list of ZMixMediaObjects
        private ArrayList failedLicenseMediaObjects;

        // table of trackName, time last request
        private ZHashtable licenseRefetchMemoryTable;

        /// <summary>
        /// Downloads started here are named "MixMaster:&lt;trackID&gt;". DownloadProgressChanged
        /// uses the prefix to ignore other downloads and strips it, plus the colon, to recover the
        /// track ID.
        /// </summary>
        private static readonly ZString mixMasterDownloadPrefix = "MixMaster";
        /// <summary>
        /// App names sent with the two account capability requests in NetworkSyncTimeout.
        /// </summary>
        private static readonly ZString musicAppName = "Music";
        private static readonly ZString radioAppName = "Radio";

        /// <summary>
        /// Name of the image cache that RequestAlbumArt loads album art into.
        /// </summary>
        private static readonly ZString sAlbumArt = "albumart";

        private static char[] dwnMgrNameSeperator = new char[] { ':' };
        /// <summary>
        /// Selects the mixplaylist media rows whose rowid appears as list_rowid in collections next
        /// to the given item rowid. In other words, it finds every mixlist containing one track,
        /// and OnMediaPlayerStateChange binds the track's LibraryID to the placeholder.
        /// </summary>
        private static readonly ZString mixlistFromItemSql = "media WHERE implementationName = 'mixplaylist' AND rowid IN (SELECT list_rowid FROM collections WHERE item_rowid = ?)";

        /// <summary>
        /// Tells HandleConvertZMediaListIterator which list, if any, to fill. NoList only imports
        /// and downloads the items.
        /// </summary>
        public enum DataListConversionType
        {
            NoList,
            Mixlist,
            Playlist,
        }

        /// <summary>
        /// ThisDeviceUsesWiFiDRM reads these in order, and any nonzero value marks the device as
        /// using DRM.
        /// </summary>
        private static readonly ZString sMusicDownloadRegistryKey   = new ZString("Service.Capabilities.Music.DownloadMusic");
        private static readonly ZString sRadioDownloadRegistryKey   = new ZString("Service.Capabilities.Radio.DownloadMusic");
        private static readonly ZString sMusicStreamDRMRegistryKey  = new ZString("Service.Capabilities.Music.StreamDrmRadio");
        private static readonly ZString sRadioStreamDRMRegistryKey  = new ZString("Service.Capabilities.Radio.StreamDrmRadio");
        
        /// <summary>
        /// Creates and starts the worker's own context, a child of the root context, at
        /// below-normal priority. Event subscriptions, timers and request queues are not set up
        /// here but in Start.
        /// </summary>
        internal ZMixMasterWorker()
        {
            ZContext context = new ZContext(ZAPManager.Instance.RootContext, "ZMixMasterWorker", this, ThreadPriority.BelowNormal, null);
            context.WaitForRunning = true;
            context.Start();
            currentMixlists = new ArrayList();
            failedLicenseMediaObjects = new ArrayList();

            numCurrentDownloads = 0;
            mixPolicy = null;
            rootLicenseFetchStateLock = new object();
            forceRootLicenseRetreival = false;
            licenseRefetchMemoryTable = new ZHashtable(50);
            inFlightRootLicenseRequests = new ZHashtable();
        }

        
        /// <summary>
        /// External API for external code to add requests for a track. Implements the IZMasterMaster
        /// interface.
        /// </summary>
        /// <param name="trackId">Track URI to request.</param>
        /// <param name="metaData">Meta data about track.</param>
        /// <param name="recomendationType">Was this track a recommendation?</param>
        /// <param name="recommender">Who recomended it.</param>
        /// <param name="source">The source from which this request encapsulated this track (bullseye, mixplaylist etc).</param>
        /// <param name="realm">This identifier (Rhapsody or LaunchCast) identifies how to fetch an individual track license</param>
        public void AddTrackRequest(ZString trackId, ZMetaData metaData, ZMixMetaData.RecommendType recomendationType, ZString recommender, ZString source, ZString realm)
        {
            // Only forwards to the user queue, which must already exist, so Start must have run.
            // AddTrackRequestEvent reaches this same method from the worker's own context.
            ZMixMaster.DebugInstance.Write("Worker Requesting track: {0}", trackId);
            userRequests.AddTrackRequest(trackId, metaData, recomendationType, recommender, source, realm);
        }

        /// <summary>
        /// Adds a new playlist to the list.
        /// </summary>
        /// <param name="pl">New playlist to upload.</param>
        public void AddNewPlaylist(ZString pl, ZString source, ZString realm)
        {
            ZMixMaster.DebugInstance.Write("Worker Requesting Playlist Upload");
            // Queues the playlist named by pl for upload on the user queue, which Start creates.
            userRequests.AddNewPlaylist(pl, source, realm);
        }

        /// <summary>
        /// Add this album.
        /// </summary>
        /// <param name="albumId">Album URI to request.</param>
        /// <param name="trackId">Track that is being requested.</param>
        /// <param name="metaData">Meta data about track.</param>
        /// <param name="recomendationType">Was this track a recommendation?</param>
        /// <param name="recommender">Who recomended it.</param>
        /// <param name="source">The source from which this request encapsulated this track (bullseye, mixplaylist etc).</param>
        /// <param name="realm">This identifier (Rhapsody or LaunchCast) identifies how to fetch an individual track license</param>
        public void AddAlbumRequest(ZString albumId, ZString trackID, ZMetaData metaData, ZMixMetaData.RecommendType recomendationType, ZString recommender, ZString source, ZString realm)
        {
            ZMixMaster.DebugInstance.Write("Worker Requesting album: {0}", albumId);
            // Forwards unchanged to the user queue, where the album request is stored beside
            // ordinary track requests.
            userRequests.AddAlbumRequest(albumId, trackID, metaData, recomendationType, recommender, source, realm);
        }

        /// <summary>
        /// Adds a new similar track request.
        /// </summary>
        /// <param name="trackId">Track id of similar track requested.</param>
        /// <param name="metaData">Attributes of the track.</param>
        /// <param name="mix">True - mix, False - mastertag.</param>
        /// <param name="source">The source from which this request encapsulated this track (bullseye, mixplaylist etc).</param>
        /// <param name="realm">This identifier (Rhapsody or LaunchCast) identifies how to fetch an individual track license</param>
        public void AddSimilarTrackRequest(ZString trackId, ZMetaData metaData, bool mix, ZString source, ZString realm)
        {
            ZMixMaster.DebugInstance.Write("Worker Requesting similar tracks: {0}", trackId);
            // Mix set to true asks for a mix, false for a mastertag, as the queue interprets it.
            userRequests.AddSimilarTrackRequest(trackId, metaData, mix, source, realm);
        }

        /// <summary>
        /// Adds a new similar artist request.
        /// </summary>
        /// <param name="artistId">Artist id of similar artist requested.</param>
        /// <param name="mix">True - mix, False - mastertag.</param>
        /// <param name="source">The source from which this request encapsulated this track (bullseye, mixplaylist etc).</param>
        /// <param name="realm">This identifier (Rhapsody or LaunchCast) identifies how to fetch an individual track license</param>
        public void AddSimilarArtistRequest(ZString artistId, bool mix, ZString source, ZString realm)
        {
            ZMixMaster.DebugInstance.Write("Worker Requesting similar artist: {0}", artistId);
            // Forwards to the user queue, which is also drained on PlaylistUploadEvent and
            // TrackRequestEvent.
            userRequests.AddSimilarArtistRequest(artistId, mix, source, realm);
        }

        /// <summary>
        /// Hooked to ZRatingManager.OnSetRating in Start. Only the metadata and the three ratings
        /// go to the rating queue, and a MixMasterWorkerException is logged and swallowed so a
        /// rating change never fails the caller.
        /// </summary>
        public void AddRatingChange(ZMetaData metaData, ZMediaObject mediaObject, int trackRating, int artistRating, int albumRating)
        {
            try
            {
                ratingRequests.AddRatingChange(metaData, trackRating, artistRating, albumRating);
            }
            catch (MixMasterWorkerException exp)
            {
                ZMixMaster.DebugInstance.Write("Exception fom AddRatingChange: {0}", exp);
            }
        }

        /// <summary>
        /// Plain read of the shared counter, with no locking.
        /// </summary>
        public int NumCurrentDownloads()
        {
            return numCurrentDownloads;
        }

        /// <summary>
        /// Only one non-null policy may be set, and a second one throws. Passing null clears the
        /// slot, so null then B is accepted, but A then B throws.
        /// </summary>
        public void SetPolicy(IZMixMasterPolicy policy)
        {
            if (mixPolicy != null && policy != null)
            {
                throw new ZMixMasterException("More than one policy registered");
            }
            else
            {
                mixPolicy = policy;
            }
        }

        /// <summary>
        /// Returns at once. The list is built later, on the worker context, by
        /// HandleConvertZMediaListIterator.
        /// </summary>
        internal void ConvertZMediaListIter(ZString name, ZString id, ZMediaListIterator iterator,
            DataListConversionType type, ZString source, ZString realm)
        {
            Context.PostEvent(new ConvertZMediaListIterEvent(name, id, iterator, type, source, realm));
        }

        /// <summary>
        /// Posts a request so the failure records are deleted on the worker's context.
        /// </summary>
        internal void RemoveFailedDownloads()
        {
            Context.PostEvent(new RemoveFailedDownloadsEvent());
        }

        /// <summary>
        /// Performs the queued requests when the network allows it.
        /// </summary>
        private bool HandleRequest(ZMixMasterRequest request, out bool stopProcessing)
        {
            // stopProcessing stays false when the request is deferred or the queue is empty. Only
            // PerformRequest can set it, and PerformSynchronization uses it to skip the remaining
            // queues.
            stopProcessing = false;

            // The network is checked before the queue, so requests stay queued offline and run on
            // a later event or sync.
            if (!disableWifiCheck && !ZAP.Network.ZNetworkManager.Instance.IsNetworkPresent(true))
            {
                ZMixMaster.DebugInstance.Write("Network not present, deferring");
                return false;
            }

            if (request.Count() <= 0)
            {
                ZMixMaster.DebugInstance.Write("No requests in queue");
                return false;
            }

            request.PerformRequest(mixPolicy, out stopProcessing);
            // Every path returns false, so HandleEvent reports no work done for queue events.
            return false;
        }

        /// <summary>
        /// Asks the policy which tracks to fetch, either for one mixlist or for all of them, then
        /// starts a background download for each mix media object returned. Other objects in the
        /// result are skipped.
        /// </summary>
        private bool HandleMixEvent(MixEvent evt)
        {
            if (mixPolicy == null)
            {
                ZMixMaster.DebugInstance.Write("NO MIXPOLICY SET - HandleMixEvent returning early.");
                return false;
            }

            ZMediaList result = null;

            if (evt.Mixlist != null)
            {
                result = mixPolicy.MixList(evt.Mixlist, evt.InitialRequest);
            }
            else
            {
                result = mixPolicy.MixAllLists();
            }

            // A null result from the policy means nothing to download.
            if (result == null)
            {
                return false;
            }

            ZMediaListIterator iter = result.NewIterator();

            while (iter.MoveNext())
            {
                ZMixMediaObject mo = iter.Current as ZMixMediaObject;

                if (mo != null)
                {
                    // DownloadMediaObject quietly skips objects already local or already queued,
                    // but it throws if the object cannot produce a local URI.
                    DownloadMediaObject(mo, evt.Source);
                }
            }

            return false;
        }

        /// <summary>
        /// Subscribes to the network, download, license, player and rating managers, registers for
        /// MixMasterEvent, then creates the timers and the three queues. OnGetRatings is hooked
        /// only after ratingRequests exists, because the handler is bound to that instance.
        /// </summary>
        public override void Start(params object[] args)
        {
            ZAP.Network.ZNetworkManager.OnNetworkConnected += new ZAP.Network.ZNetworkManager.NetworkConnectedDelegate(NetworkConnectionChanged);
            ZDownloadManager.OnDownloadProgress += new ZDownloadManager.DownloadProgressDelegate(DownloadProgressChanged);
            ZLicenseManager.OnLicenseFetch += new ZLicenseManager.LicenseFetchDelegate(LicenseFetchChanged);
            ZLicenseManager.OnRootLicenseFetch += new ZLicenseManager.RootLicenseFetchDelegate(RootLicenseFetchComplete);
            ZContext.Context.RegisterEventHandler(this, typeof(MixMasterEvent));
            ZEventDistributor.Instance.RequestEvent(typeof(MixMasterEvent));

            // The sync timer starts with the one-minute delay. NetworkSyncTimeout later re-arms it
            // with the one-hour delay.
            netConnectSyncTimer = new ZTimer(sNetworkSyncTimer, kNetworkStartupSyncDelay);
            netConnectSyncTimer.OnTimerExpire += new ZTimer.TimerFiredDelegate(NetworkSyncTimeout);
            repairLicenseTimer = new ZTimer(sLicenseRepairTimer, kLicenseRepairDelay);
            repairLicenseTimer.OnTimerExpire += new ZTimer.TimerFiredDelegate(LicenseRepairTimeout);

            ZMediaPlayer.Instance.OnStateChange += new ZMediaPlayer.StateChangeDelegate(OnMediaPlayerStateChange);
            ZRatingManager.OnSetRating += new SetRatingDelegate(AddRatingChange);

            userRequests = new ZMixMasterUserRequest(Context);
            ratingRequests = new ZMixMasterRatingRequest(Context);
            trackLicenseRequests = new ZMixMasterTrackLicenseRequest(Context);
            ZRatingManager.OnGetRatings += new GetRatingsDelegate(ratingRequests.GetRatings);

            // Last step, after all queues and handlers exist.
            ZMixMaster.Instance.PreloadCache();
        }

        /// <summary>
        /// Periodic sync, run when the sync timer expires. Without a policy it returns before the
        /// timer reset at the end, so the timer is not re-armed from here.
        /// </summary>
        private void NetworkSyncTimeout(ZTimer timer, long time)
        {
            if (mixPolicy == null)
            {
                ZMixMaster.DebugInstance.Write("NO MIXPOLICY SET - NetworkSyncTimeout returning early.");
                return;
            }

            // Proceeds if the IsNetworkPresent(true) test passes, unless disabled, or else if
            // IsNetworkPresent(false) passes.
            if ((!disableWifiCheck && ZAP.Network.ZNetworkManager.Instance.IsNetworkPresent(true)) || ZAP.Network.ZNetworkManager.Instance.IsNetworkPresent(false))
            {
                // Maps each known provider name to the realm name used as the root license key.
                // Any other provider is skipped.
                foreach (ZString providerName in ZMediaProviderManager.GetMediaProviders())
                {
                    ZString realm;
                    if (providerName.Equals("launchcast"))
                    {
                        realm = "Yahoo";
                    }
                    else if (providerName.Equals("rhapsody"))
                    {
                        realm = "Real";
                    }
                    else
                    {
                        continue;
                    }

                    // A realm with a fetch already in flight is left alone. Otherwise the root
                    // license is refreshed and metering data is uploaded only when
                    // ReallyNeedRootLicenseUpdate agrees.
                    if (inFlightRootLicenseRequests[realm] == null)
                    {
                        if (ReallyNeedRootLicenseUpdate(realm))
                        {
                            RefreshRootLicense(realm);
                            UploadMeteringData(realm);
                        }
                    }
                }

                ZAccountCapabilitiesRequest getCapabilitiesMusic;
                ZAccountCapabilitiesRequest getCapabilitiesRadio;

                // Async for each company
                if (mixPolicy.NeedCapabilitiesRefresh())
                {
                    // Both capability requests go out asynchronously, and success is stored right
                    // after sending rather than on a reply, so the next check will not resend
                    // them.
                    getCapabilitiesMusic = new ZAccountCapabilitiesRequest("Yahoo", ZMixMasterWorker.musicAppName);
                    getCapabilitiesMusic.SendAsync();

                    getCapabilitiesRadio = new ZAccountCapabilitiesRequest("Yahoo", ZMixMasterWorker.radioAppName);
                    getCapabilitiesRadio.SendAsync();

                    mixPolicy.StoreSuccessfulCapabilitiesRefresh();
                }

                RequestSecureClockIfNeeded();

                // Only the timestamp is stored, with no other action taken here.
                if (mixPolicy.NeedGetMoreMusicRefresh())
                {
                    mixPolicy.StoreSuccessfulGetMoreMusic();
                }

                // if we need to download ratings (don't have a local copy)
                RatingsDownloadType dlStatus = mixPolicy.NeedDownloadRatings();

                // NotNeeded skips the rating download. IncrementalNeeded asks for an incremental
                // download, and any other value asks for a full one.
                if (dlStatus != RatingsDownloadType.NotNeeded)
                {
                    bool incremental = (dlStatus == RatingsDownloadType.IncrementalNeeded ? true : false);

                    ratingRequests.AddGetRatingsRequest(incremental);
                }

                // Drains the license, user and rating queues last, after the root license and
                // other refresh work has been started.
                PerformSynchronization();
            }

            // Runs whether or not the network was present, so the next sync is an hour away unless
            // NetworkConnectionChanged resets it sooner.
            netConnectSyncTimer.Reset(kNetworkConnectedSyncDelay);
        }

        private void LicenseRepairTimeout(ZTimer timer, long time)
        {
            RepairLicences();            
        }

        /// <summary>
        /// Starts a secure clock fetch only when the license manager reports the clock unset, so
        /// repeated calls do nothing once it is set.
        /// </summary>
        private void RequestSecureClockIfNeeded()
        {
            if (!ZLicenseManager.IsSecureClockSet())
            {
                if (ZLog.LogPreflight(ZLog.ID.MixMaster_Verbose))
                {
                    ZLog.Log(ZLog.ID.MixMaster_Verbose,
                        string.Format("Secure Clock Not Set.  Mixmaster Triggering Request"));
                }

                ZLicenseManager.FetchSecureClock();
            }
        }

        /// <summary>
        /// On a usable connection, it asks for the secure clock and schedules a sync one minute
        /// later. Any other change cancels a pending sync, so no sync runs until the next
        /// connection.
        /// </summary>
        private void NetworkConnectionChanged(bool connected)
        {
            ZMixMaster.DebugInstance.Write("NetworkConnectionChanged, connected: {0}", connected);

            if (connected && (disableWifiCheck || ZAP.Network.ZNetworkManager.Instance.IsNetworkPresent(true)))
            {
                RequestSecureClockIfNeeded();
                netConnectSyncTimer.Reset(kNetworkStartupSyncDelay);
            }
            else
            {
                netConnectSyncTimer.Cancel();
            }
        }

        /// <summary>
        /// License manager callback for one track license. The media object is looked up first by
        /// media license ID and then by track ID, because the request may have used either (see the
        /// Connected download state).
        /// </summary>
        private void LicenseFetchChanged(ZString trackID, ZString provider, ZLicenseManager.LicenseUsage usage, LicenseFetchStatus status)
        {
            bool licenseRequestSuccessful = status == LicenseFetchStatus.Complete;

            if (ZLog.LogPreflight(ZLog.ID.MixMaster_Verbose))
            {
                ZLog.Log(ZLog.ID.MixMaster_Verbose,
                    string.Format("MixMaster got Song License Fetch Complete for TrackID {0}.  Result: {1}", trackID, (licenseRequestSuccessful) ? "SUCCESS" : "FAILURE"));
            }
            
            ZMixMediaObject mediaObj = ZMixMediaObject.LookupByMediaLicenseID(trackID);

            if (mediaObj == null)
            {
                mediaObj = ZMixMediaObject.Lookup(trackID);
            }

            // A license for a track this class does not know about is ignored.
            if (mediaObj == null)
            {
                return;
            }

            ZMixMetaData metaData = mediaObj.MetaData as ZMixMetaData;

            if (metaData != null)
            {
                // Success marks the license acquired, stores the status, and drops the object from
                // the retry list.
                if (licenseRequestSuccessful)
                {
                    metaData.LicenseStatus = ZMixMetaData.LicenseState.LicenseAcquired;
                    mediaObj.Update(ZMixMetaData.LicenseStatusField);

                    if (failedLicenseMediaObjects.IndexOf(mediaObj) != -1)
                    {
                        failedLicenseMediaObjects.Remove(mediaObj);
                    }
                }
                else if (metaData.LicenseStatus == ZMixMetaData.LicenseState.DownloadWaitingOnLicense)
                {
                    DeleteMediaObject(mediaObj, ZResultCode.DRM_FAILURE);

                    if (failedLicenseMediaObjects.IndexOf(mediaObj) != -1)
                    {
                        failedLicenseMediaObjects.Remove(mediaObj);
                    }
                }
                else
                {
                    // Example: with attempts at 2, the license is requeued and attempts becomes 3.
                    // At the next failure the limit of 3 is reached, so the object leaves the
                    // retry list and is left failed.
                    if (mediaObj.NumLicenseAttempts < kMaxNumLicenseFailures)
                    {
                        // try again
                        trackLicenseRequests.AddTrackLicenseRequest(trackID, provider);
                        // Posting the event makes the license queue drain on the worker's context.
                        // Queuing alone would wait for the next sync.
                        Context.PostEvent(new LicenseRequestEvent());
                        mediaObj.NumLicenseAttempts += 1;

                        if (failedLicenseMediaObjects.IndexOf(mediaObj) == -1)
                        {
                            failedLicenseMediaObjects.Add(mediaObj);
                        }
                    }
                    else
                    {
                        if (failedLicenseMediaObjects.IndexOf(mediaObj) != -1)
                        {
                            failedLicenseMediaObjects.Remove(mediaObj);
                        }
                    }

                    // Set on every failure in this branch, including when a retry was just queued.
                    // The status changes again when a retry succeeds.
                    metaData.LicenseStatus = ZMixMetaData.LicenseState.LicenseRequestFailed;
                    mediaObj.Update(ZMixMetaData.LicenseStatusField);
                }
            }
        }

        /// <summary>
        /// License manager callback for a root license fetch. Under the lock, success is stored in
        /// the policy and clears the force flag, and the in-flight mark is removed on either
        /// outcome so a later sync or DRM failure can try again.
        /// </summary>
        private void RootLicenseFetchComplete(LicenseFetchStatus status, ZString provider)
        {
            lock (rootLicenseFetchStateLock)
            {
                bool licenseRequestSuccessful = status == LicenseFetchStatus.Complete;

                if (ZLog.LogPreflight(ZLog.ID.MixMaster_Verbose))
                {
                    ZLog.Log(ZLog.ID.MixMaster_Verbose,
                        string.Format("MixMaster got RootLicenseFetchComplete {0}", (licenseRequestSuccessful) ? "SUCCESS" : "FAILURE"));
                }

                if (licenseRequestSuccessful)
                {
                    // Uses the policy without a null check.
                    mixPolicy.StoreSuccessfulRootLicense(provider);
                    forceRootLicenseRetreival = false;
                }

                inFlightRootLicenseRequests[provider] = null;
            }
        }
 
        /// <summary>
        /// Follows each MixMaster download through its life, keeping the media object's size, write
        /// flag, license status and cache entry in step, and keeping numCurrentDownloads balanced.
        /// </summary>
        private void DownloadProgressChanged(ZDownload download, int transferred, int total, ZDownload.DownloadState state)
        {
            ZString parsedName = download.Name;
            // Example: the name "MixMaster:abc:def" splits into three parts, and Substring(10),
            // where 10 is the prefix length 9 plus the colon, gives the track ID "abc:def". Colons
            // inside a track ID therefore survive.
            ZString[] details = parsedName.Split(dwnMgrNameSeperator);

            if (details[0] != mixMasterDownloadPrefix || details.Length < 2)
            {
                return;
            }

            ZString trackID = parsedName.Substring(mixMasterDownloadPrefix.Length + 1);

            switch (state)
            {
                case ZDownload.DownloadState.Added:
                    // Registers a newly queued download in the mix master cache if its media
                    // object exists.
                    ZMixMediaObject testMediaObject = ZMixMediaObject.Lookup(trackID);
                    if (testMediaObject != null)
                    {
                        ZMixMaster.Instance.AddToCache(download, testMediaObject);
                    }
                    break;

                case ZDownload.DownloadState.Starting:
                    break;

                // Example: Connecting brings the count to 1, Paused brings it to 0 and records the
                // track, a reconnect clears the record and brings it back to 1, and Done finds no
                // record and brings it to 0.
                case ZDownload.DownloadState.Connecting:
                    // The count rises on Connecting. Paused, Cancelled, Err, Fail and Done each
                    // lower it, but only when the media object is found, and a paused download
                    // is lowered only once.
                    ClearPausedDownload(trackID);
                    IncrementDownloadCount();
                    break;

                case ZDownload.DownloadState.Connected:
                    // A download whose media object is gone is cancelled. Otherwise the license is
                    // requested as soon as data starts to flow, and the object is marked open for
                    // write with its current size.
                    ZMixMediaObject mediaObject = ZMixMediaObject.Lookup(trackID);

                    if (mediaObject == null)
                    {
                        ZMixMaster.DebugInstance.Write("Unexpected mediaobject");
                        download.Cancel();
                    }
                    else
                    {
                        ZMixMetaData metaData = (ZMixMetaData)mediaObject.MetaData;

                        if (metaData.LicenseStatus != ZMixMetaData.LicenseState.LicenseAcquired)
                        {
                            // if this is a license server track, use that license
                            // see bug 118947
                            ZString licenseId = metaData.MediaLicenseID ?? trackID;

                            // The request goes out in parallel with the download.
                            // LicenseFetchChanged later moves the status on from LicenseRequested.
                            IssueLicenseReqeustAsync(licenseId, mixPolicy.ServiceForRealm(mediaObject.ServiceURI));
                            metaData.LicenseStatus = ZMixMetaData.LicenseState.LicenseRequested;
                            mediaObject.Update(ZMixMetaData.LicenseStatusField);
                        }

                        // Album art is loaded at the download's own priority.
                        RequestAlbumArt(metaData.AlbumArtURI, download.Prio);
                        mediaObject.IsOpenForWrite = true;
                        mediaObject.Size = transferred;
                        mediaObject.Update(ZMediaObject.SizeField);

                        ZMixMaster.DebugInstance.Write("Current download progress: {0}", transferred);
                    }
                    break;

                case ZDownload.DownloadState.Running:
                    break;

                case ZDownload.DownloadState.Paused:
                    ZMixMaster.DebugInstance.Write("Download paused: {0}", trackID);
                    // The first pause of a track lowers the count and records the track ID. Later
                    // pauses before a reconnect only update the size.
                    ZMixMediaObject mediaObject1 = ZMixMediaObject.Lookup(trackID);

                    if (mediaObject1 == null)
                    {
                        ZMixMaster.DebugInstance.Write("Unexpected mediaobject");
                        download.Cancel();
                    }
                    else
                    {
                        mediaObject1.Size = transferred;
                        mediaObject1.Update(ZMediaObject.SizeField);
                        if (pausedDownloads.IndexOf(trackID) == -1)
                        {
                            pausedDownloads.Add(trackID);
                            DecrementDownloadCount();
                        }
                    }
                    break;

                case ZDownload.DownloadState.Resumed:
                    ZMixMaster.DebugInstance.Write("Download resumed: {0}", trackID);
                    break;

                case ZDownload.DownloadState.Cancelled:
                case ZDownload.DownloadState.Err:
                    ZMixMaster.DebugInstance.Write("Download cancelled/error: {0}, {1}", trackID, state);
                    // The media object is kept with its partial size and marked closed for write.
                    // The count is lowered unless the pause already lowered it.
                    ZMixMediaObject mediaObject2 = ZMixMediaObject.Lookup(trackID);

                    if (mediaObject2 == null)
                    {
                        ZMixMaster.DebugInstance.Write("Unexpected mediaobject");
                        download.Cancel();
                    }
                    else
                    {
                        mediaObject2.Size = transferred;
                        mediaObject2.IsOpenForWrite = false;
                        mediaObject2.Update(ZMediaObject.SizeField);
                        if (!ClearPausedDownload(trackID))
                        {
                            DecrementDownloadCount();
                        }
                    }
                    break;

                case ZDownload.DownloadState.Fail:
                    // A failed download removes its cache entry and deletes the media object,
                    // recording a failure with the download's own error code.
                    ZMixMediaObject mediaObject3 = ZMixMediaObject.Lookup(trackID);

                    if (mediaObject3 == null)
                    {
                        ZMixMaster.DebugInstance.Write("Unexpected mediaobject");
                        download.Cancel();
                    }
                    else
                    {
                        ZMixMaster.Instance.RemoveFromCache(download, mediaObject3);

                        DeleteMediaObject(mediaObject3, download.Error);

                        if (!ClearPausedDownload(trackID))
                        {
                            DecrementDownloadCount();
                        }
                    }
                    break;

                case ZDownload.DownloadState.Done:
                    ZMixMaster.DebugInstance.Write("Download finished: {0}, complete size:{1}", trackID, transferred);
                    // Counts the download as ended first, so a mix can be triggered even if the
                    // steps below throw.
                    ZMixMediaObject mediaObject4 = ZMixMediaObject.Lookup(trackID);

                    if (mediaObject4 == null)
                    {
                        ZMixMaster.DebugInstance.Write("Unexpected mediaobject");
                        download.Cancel();
                    }
                    else
                    {
                        if (!ClearPausedDownload(trackID))
                        {
                            DecrementDownloadCount();
                        }

                        // Another media object already holding this local file is deleted instead
                        // of finishing this one.
                        ZMixMediaObject existingObject = ZMixMediaObject.LookupByURI(download.LocalURI);

                        if (existingObject != null)
                        {
                            ZMixMaster.DebugInstance.Write("Media object exists in db, found by local uri: {0}", download.LocalURI);

                            // The existing media object can be locked up so that
                            // a Get operation on it fails, so it is removed.
                            existingObject.Delete();
                        }
                        else
                        {
                            mediaObject4.Size = transferred;
                            mediaObject4.IsOpenForWrite = false;
                            mediaObject4.URI = download.LocalURI;

                            ZMixMetaData metaData = (ZMixMetaData)mediaObject4.MetaData;

                            ZString parsedLicenseID;
                            // The license ID is read from the downloaded file itself. A parse
                            // failure leaves the previous LicenseID in place.
                            ZResultCode licenseParseResult = ZLicenseManager.ParseLicenseID(mediaObject4.URI, out parsedLicenseID);

                            if (licenseParseResult == ZResultCode.Success && metaData != null)
                            {
                                metaData.LicenseID = parsedLicenseID;
                            }

                            // The four field updates go into one library transaction. Commit is in
                            // finally, so the transaction is closed even if an update throws.
                            ZMediaLibrary.Instance.Begin();

                            try
                            {
                                mediaObject4.Update(ZMetaData.LicenseIDField);
                                mediaObject4.Update(ZMediaObject.SizeField);
                                mediaObject4.Update(ZMediaObject.IsOpenForWriteField);
                                mediaObject4.Update(ZMediaObject.URIField);
                            }
                            finally
                            {
                                ZMediaLibrary.Instance.Commit();
                            }

                            ZMediaObject savedMO;
                            mediaObject4.Persist(out savedMO);
                            RequestAlbumArt(metaData.AlbumArtURI, download.Prio);

                            // A license still in flight moves to DownloadWaitingOnLicense, so
                            // LicenseFetchChanged deletes the file on failure or marks it acquired
                            // on success. An acquired license keeps the file, and any other state
                            // deletes it as a DRM failure.
                            if (metaData.LicenseStatus == ZMixMetaData.LicenseState.LicenseRequested)
                            {
                                metaData.LicenseStatus = ZMixMetaData.LicenseState.DownloadWaitingOnLicense;
                                mediaObject4.Update(ZMixMetaData.LicenseStatusField);
                            }
                            else if (metaData.LicenseStatus != ZMixMetaData.LicenseState.LicenseAcquired)
                            {
                                ZMixMaster.Instance.RemoveFromCache(download, mediaObject4);

                                DeleteMediaObject(mediaObject4, ZResultCode.DRM_FAILURE);
                            }
                        }
                    }
                    break;

                case ZDownload.DownloadState.Removed:
                    // Deletes the local media object only when the removed download's remote URI
                    // starts with that object's URI. Otherwise only the cache entry is removed.
                    ZMixMediaObject mediaObject5 = ZMixMediaObject.Lookup(trackID);

                    if (mediaObject5 != null)
                    {
                        ZMixMaster.Instance.RemoveFromCache(download, mediaObject5);

                        // if the download removed is already remotely deleted, it's fine
                        // to delete locally.  ie case #917.  moving from bullseye to 
                        // mixplaylist.  

                        if (download.RemoteURI.StartsWith(mediaObject5.URI))
                        {
                            DeleteMediaObject(mediaObject5, ZResultCode.CANCELLED);
                        }
                    }
                    break;

            }
        }

        /// <summary>
        /// Handles two separate player changes. A DRM playback error leads to a relicense attempt,
        /// a root license reload and a license repair, each throttled. A metadata change on an
        /// automatic mix track posts a MixEvent for each of its mixlists not already tracked.
        /// </summary>
        private void OnMediaPlayerStateChange(ZMediaPlayerState state)
        {
            if ((state.WhatChanged & ZMediaPlayerState.ChangedFlags.PlaybackError) == ZMediaPlayerState.ChangedFlags.PlaybackError && 
                state.PlaybackError == ZResultCode.DRM_FAILURE)
            {
                // If we've got the network, deal with the clock, just in case.  We don't want to dig
                // You into a hole
                if ((!disableWifiCheck && ZAP.Network.ZNetworkManager.Instance.IsNetworkPresent(true))
                    || ZAP.Network.ZNetworkManager.Instance.IsNetworkPresent(false))
                {
                    // we don't know if it's a clock skew.  Check for it
                    RequestSecureClockIfNeeded();
                }


                ZMixMaster.DebugInstance.Write("Mix master detects DRM ERROR on a media file.  Attempting relicense");

                bool takeAction = true;
                
                if (takeAction)
                {
                    // Without a current item, the DRM failure cannot be tied to a track, so
                    // nothing more is done.
                    ZNestedListIter iter = state.MediaIter;

                    if (iter == null)
                    {
                        return;
                    }

                    ZObject current = iter.Current;
                    ZMediaObject mediaObject = current as ZMediaObject;

                    if (mediaObject != null)
                    {
                        ZMetaData metaData = mediaObject.MetaData;
                        if (metaData != null)
                        {
                            string message = string.Format("Mix Master detects failure for song {0} with license {1}",
                                metaData.Title, metaData.LicenseID);
                            ZLog.Log(ZLog.ID.DRMVerbose, message);
                        }
                    }

                    ZMixMediaObject mixMediaObject = current as ZMixMediaObject;

                    if (mixMediaObject == null)
                    {
                        // if it's not our mediaobject, then try to get and set the license
                        // because we have a copy of mediaplayer in xplorer that we don't
                        // want to request from
                        ZMixMaster.DebugInstance.Write("Side loaded content had a DRM failure!");
                        
                        // Media not owned by the mix master goes through the side-loaded path,
                        // which guesses the provider from the track ID.
                        RefetchLicenseForSideLoadedContent(current as ZMediaObject);

                       return;
                    }

                    ZMixMetaData mixMetaData = (ZMixMetaData)mixMediaObject.MetaData;

                    // Refetches a track's license at most once every 60 seconds. A refused request
                    // skips straight to the root license and repair checks.
                    if (mixMetaData != null && mixMetaData.TrackID != null && ThrottleLicenseRefetchForTrack(mixMetaData.TrackID))
                    {
                        if (mixMetaData.LicenseStatus != ZMixMetaData.LicenseState.LicenseAcquired)
                        {
                            ZMixMaster.DebugInstance.Write("License had NEVER been acquired!  (perhaps is inflight?) Requesting the license for trackID {0}", mixMetaData.TrackID);

                            if (ZLog.LogPreflight(ZLog.ID.MixMaster_Verbose))
                            {
                                ZLog.Log(ZLog.ID.MixMaster_Verbose,
                                    string.Format("Requesting trackID {0} due to DRM failure on playback", mixMetaData.TrackID));
                            }

                        }
                        else
                        {
                            ZMixMaster.DebugInstance.Write("License HAD been downloaded before.  Re requesting the license for trackID {0}", mixMetaData.TrackID);

                            if (ZLog.LogPreflight(ZLog.ID.MixMaster_Verbose))
                            {
                                ZLog.Log(ZLog.ID.MixMaster_Verbose,
                                    string.Format("Re requesting trackID {0} due to DRM failure on playback", mixMetaData.TrackID));
                            }
                        }


                        // Set in memory before queuing and saved after, so a track whose license
                        // was acquired is treated as requested again.
                        mixMetaData.LicenseStatus = ZMixMetaData.LicenseState.LicenseRequested;

                        // if this is a license server track, use that license
                        // see bug 118947
                        ZString licenseId = mixMetaData.MediaLicenseID;
                        if(licenseId == null)
                        {
                            licenseId = mixMetaData.TrackID;
                        }
                        // The realm comes from the media object's ServiceURI, and the license ID
                        // falls back to TrackID when no media license ID exists.
                        trackLicenseRequests.AddTrackLicenseRequest(licenseId, mixMediaObject.ServiceURI);

                        Context.PostEvent(new LicenseRequestEvent());

                        try
                        {
                            mixMediaObject.Update(ZMixMetaData.LicenseStatusField);
                        }
                        catch (ZException)
                        {
                            // The status write may throw while the object is being deleted, and
                            // that exception is logged and ignored.
                            ZMixMaster.DebugInstance.Write("Error attempting to save the license status, this media object is probably being deleted");
                        }
                    }

                    // A root license reload is allowed at most once a minute across all tracks.
                    // With a network, it refreshes unless a fetch is in flight for that service.
                    // Without one, it sets the force flag so the next sync does it.
                    if (ThrottleDRMFailureRootLicenseReload())
                    {
                        if ((!disableWifiCheck && ZAP.Network.ZNetworkManager.Instance.IsNetworkPresent(true))
                            || ZAP.Network.ZNetworkManager.Instance.IsNetworkPresent(false))
                        {
                            if (inFlightRootLicenseRequests[mixPolicy.ServiceForRealm(mixMediaObject.ServiceURI)] == null)
                            {
                                ZMixMaster.DebugInstance.Write("OnMediaPlayerStateChange is rerequesting the root license");
                                RefreshRootLicense(mixPolicy.ServiceForRealm(mixMediaObject.ServiceURI));
                            }
                        }
                        else
                        {
                            forceRootLicenseRetreival = true;
                        }
                    }

                    // A full repair runs at most once a day. The pending repair timer is cancelled
                    // after this run.
                    if (ThrottleInvalidLicenseRepair())
                    {
                        RepairLicences();
                        repairLicenseTimer.Cancel();
                    }
                }

                return;
            }

            // Beyond this point, only metadata changes on an automatic mix track are handled.
            if ((state.WhatChanged & ZMediaPlayerState.ChangedFlags.MediaMetaData) != ZMediaPlayerState.ChangedFlags.MediaMetaData)
            {
                return;
            }

            ZNestedListIter iter2 = state.MediaIter;

            if (iter2 == null)
            {
                return;
            }

            ZObject current2 = iter2.Current;

            ZMixMediaObject mixMediaObject2 = current2 as ZMixMediaObject;

            if (mixMediaObject2 == null)
            {
                return;
            }

            if (!mixMediaObject2.ImplementationName.Equals(ZMixMediaObject.automaticMixMaster))
            {
                return;
            }

            // Finds every mixlist that contains the current track, using its LibraryID.
            ZMediaList list = ZMediaLibrary.ListSelectFrom(mixlistFromItemSql, mixMediaObject2.LibraryID);

            if (list == null)
            {
                return;
            }

            ZMediaListIterator listIter = list.NewIterator();
            bool clearedCurrentMixlists = false;

            // The tracked set is replaced only when a new list appears. Example: with [A] tracked
            // and the track in A and B, B is new, so the set becomes [B] and B is mixed. With [A]
            // tracked and the track only in A, nothing is posted.
            while (listIter.MoveNext())
            {
                ZMixlistMediaObject currList = listIter.Current as ZMixlistMediaObject;

                if (currList != null && currentMixlists.IndexOf(currList) == -1)
                {
                    if (!clearedCurrentMixlists)
                    {
                        currentMixlists.Clear();
                        clearedCurrentMixlists = true;
                    }

                    currentMixlists.Add(currList);
                    Context.PostEvent(new MixEvent(currList, false, "mmbd"));
                }
            }
        }

        /// <summary>
        /// For a side-loaded track, a license is requested only when the provider can be recognised
        /// from its track ID. A root license reload may follow, under the same throttle and network
        /// rules as the playback path.
        /// </summary>
        private void RefetchLicenseForSideLoadedContent(ZMediaObject mediaObject)
        {
            // just try to grab the license again
            // this is probably a case of trying to play
            // side loaded content playing it off an SD card,
            // from our music app (opposed to the "launchers")

            ZMixMaster.DebugInstance.Write("Requesting license for side loaded content");

            if(mediaObject == null)
            {
                ZMixMaster.DebugInstance.Write(" Aborting: mediaObject is null");
                return;
            }

            // try to figure out the provider from the UUID
            ZMetaData pendingMetaData = mediaObject.MetaData;

            if (pendingMetaData == null || pendingMetaData.TrackID == null)
            {
                ZMixMaster.DebugInstance.Write(" Aborting: metadata or trackID is null");
                return;
            }

            // The per-track throttle records the time even when no provider is found below, so
            // such a track is not retried for 60 seconds.
            if (ThrottleLicenseRefetchForTrack(pendingMetaData.TrackID))
            {
                ZMixMaster.DebugInstance.Write(" TrackID: {0}", pendingMetaData.TrackID);

                // figure out the license provider (LaunchCast or Rhapsody)
                ZString provider = null;

                // Only a track ID containing "ymp:songID" gets a provider, the fixed name in
                // rXSongId. For any other ID, nothing is requested.
                int rXSubstringLoc = pendingMetaData.TrackID.IndexOf("ymp:songID");
                const string rXSongId = "Yahoo";

                if (rXSubstringLoc >= 0)
                {
                    provider = ZString.Create(rXSongId);
                }

                if (provider != null)
                {
                    ZMixMaster.DebugInstance.Write(" Discovered service: {0}", provider);
                    trackLicenseRequests.AddTrackLicenseRequest(pendingMetaData.TrackID, provider);
                    Context.PostEvent(new LicenseRequestEvent());

                    if (ThrottleDRMFailureRootLicenseReload())
                    {
                        if ((!disableWifiCheck && ZAP.Network.ZNetworkManager.Instance.IsNetworkPresent(true))
                            || ZAP.Network.ZNetworkManager.Instance.IsNetworkPresent(false))
                        {
                            if (inFlightRootLicenseRequests[provider] == null)
                            {
                                ZMixMaster.DebugInstance.Write(" RefetchLicenseForSideLoadedContent is rerequesting the root license");
                                RefreshRootLicense(provider);
                            }
                        }
                        else
                        {
                            forceRootLicenseRetreival = true;
                        }
                    }
                }
            }
            else
            {
                ZMixMaster.DebugInstance.Write(" Aborting: requesting fix of this license too soon.  Throttle says so.");
            }
        }

        /// <summary>
        /// Allows one license refetch per track every 60 seconds and records the time of each
        /// allowed request. Example: allowed at 1000 and stored, then refused at 1050 (50 seconds),
        /// then allowed at 1061 and stored again. Refused calls leave the stored time unchanged.
        /// </summary>
        private bool ThrottleLicenseRefetchForTrack(ZString trackID)
        {
            uint now = ZTime.Unix(DateTime.UtcNow);
            ZString timeLastLicenseFetch = licenseRefetchMemoryTable[trackID];
            uint lastTime = 0;

            if (timeLastLicenseFetch != null)
            {
                // The table holds times that were written as uint strings by this method.
                lastTime = uint.Parse(timeLastLicenseFetch);
            }

            // The throttle is kept in seconds.  The reason
            // One might want a higher throttle is that under media player, retrying a license
            // can actually cause playback to restart from the beggining.
            if ((now - lastTime) > 60)
            {
                licenseRefetchMemoryTable[trackID] = now.ToString();
                ZMixMaster.DebugInstance.Write("Throttle allowing request of new track license for {0}  (set to {1})", trackID, now.ToString());
                return true;
            }
            else
            {
                ZMixMaster.DebugInstance.Write("License Throttle baring relicense of track {0}  for up to 60 seconds.  now: {1}  timeOfLast {2}",
                    trackID, now, lastTime);
            }

            return false;
        }

        /// <summary>
        /// One shared 60-second window for root license reloads started by DRM failures, recorded
        /// only when a reload is allowed.
        /// </summary>
        private bool ThrottleDRMFailureRootLicenseReload()
        {
            uint now = ZTime.Unix(DateTime.UtcNow);

            if ((now - timeOfLastRootLicenseRefetch) > kMinutesBetweenRootLicenseRetries * 60)
            {
                timeOfLastRootLicenseRefetch = now;
                ZMixMaster.DebugInstance.Write("Throttle allowing request of new root license");
                return true;
            }
            else
            {
                ZMixMaster.DebugInstance.Write("RootLicenseThrottle currently baring refetch");
            }

            return false;
        }

        /// <summary>
        /// Daily gate for RepairLicences from the playback path. The repair timer calls
        /// RepairLicences directly without this check.
        /// </summary>
        private bool ThrottleInvalidLicenseRepair()
        {
            uint now = ZTime.Unix(DateTime.UtcNow);

            if ((now - timeOfLastLicenseRepair) > kMinutesBetweenLicenseRepairRetries * 60)
            {
                timeOfLastLicenseRepair = now;
                ZMixMaster.DebugInstance.Write("Throttle allowing request repairing licenses");
                return true;
            }
            else
            {
                ZMixMaster.DebugInstance.Write("RootLicenseThrottle currently baring repairing licenses");
            }

            return false;
        }

        /// <summary>
        /// Before asking for the track license, it starts a root license refresh and metering
        /// upload for the service if one is needed and none is in flight. The track license is
        /// requested either way, and its result arrives through LicenseFetchChanged.
        /// </summary>
        private void IssueLicenseReqeustAsync(ZString trackID, ZString provider)
        {
            ZString service = mixPolicy.ServiceForRealm(provider);

            if (inFlightRootLicenseRequests[service] == null && ReallyNeedRootLicenseUpdate(service))
            {
                if (ZLog.LogPreflight(ZLog.ID.MixMaster_Verbose))
                {
                    ZLog.Log(ZLog.ID.MixMaster_Verbose, "Requesting Root License during song license fetch");
                }

                RefreshRootLicense(service);
                UploadMeteringData(service);
            }
            if (ZLog.LogPreflight(ZLog.ID.MixMaster_Verbose))
            {
                ZLog.Log(ZLog.ID.MixMaster_Verbose, 
                    string.Format("Requesting License for trackID {0}", trackID));
            }
            ZLicenseManager.GetTrackLicenseAsync(trackID, service);
        }

        /// <summary>
        /// We should only try to fetch a root license if we're testing on a pre flugged device, or the device
        /// is actually a wifi device.
        /// </summary>
        private bool ReallyNeedRootLicenseUpdate(ZString provider)
        {
            // The force flag or the policy can make an update needed, but only on a device whose
            // registry marks it as using DRM. On other devices this always returns false.
            return (forceRootLicenseRetreival || mixPolicy.NeedRootLicenseUpdate(provider)) && ThisDeviceUsesWiFiDRM();
        }

        private bool ThisDeviceUsesWiFiDRM()
        {
            // Reads the four capability keys in order and stops at the first nonzero value.
            // Missing keys read as 0, so a device with none set does not use DRM.
            bool usesDrm = false;

            ZRegistry registry = ZRegistry.Instance;
            int regSetting = 0;

            regSetting = registry.GetInt(sMusicDownloadRegistryKey, 0);
            if (regSetting == 0)
            {
                regSetting = registry.GetInt(sRadioDownloadRegistryKey, 0);
                if (regSetting == 0)
                {
                    regSetting = registry.GetInt(sMusicStreamDRMRegistryKey, 0);
                    if (regSetting == 0)
                    {
                        regSetting = registry.GetInt(sRadioStreamDRMRegistryKey, 0);
                        if (regSetting != 0)
                        {
                            usesDrm = true;
                        }
                    }
                    else
                    {
                        usesDrm = true;
                    }
                }
                else
                {
                    usesDrm = true;
                }
            }
            else
            {
                usesDrm = true;
            }

            return usesDrm;
        }
            
        /// <summary>
        /// Any error other than Success is recorded as a failed track request before the object is
        /// deleted. The failure is keyed by the media license ID, or by the track ID when there is
        /// none.
        /// </summary>
        private void DeleteMediaObject(ZMixMediaObject mediaObject, ZResultCode error)
        {
            if (error != ZResultCode.Success)
            {
                ZMixMetaData metaData = (ZMixMetaData)mediaObject.MetaData;

                ZString trackId = metaData.MediaLicenseID;
                if (trackId == null)
                {
                    trackId = metaData.TrackID;
                }

                ZMixMasterFailedRequest.AddFailure(ZMixMasterFailedRequest.RequestType.TrackRequest,
                                                    ZMixMasterFailedRequest.Error.DownloadError,
                                                    error,
                                                    metaData.Title,
                                                    metaData.Artist,
                                                    metaData.Album,
                                                    ZMixMasterUserRequest.trackRequestDbKey,
                                                    trackId,
                                                    null,
                                                    mediaObject.ServiceURI);

            }

            mediaObject.Delete();
        }

        /// <summary>
        /// Static download function which downloads in background mode.
        /// </summary>
        /// <param name="mediaObject">Media object to be downloaded.</param>
        internal static void DownloadMediaObject(ZMixMediaObject mediaObject, ZString source)
        {
            ZMixMetaData md = (ZMixMetaData)mediaObject.MetaData;
            ZString localUri = mediaObject.GenerateLocalURI();

            if (localUri == null)
            {
                throw new ZMixMasterException("null local uri");
            }

            // A local URI equal to the current URI means the file is already on the device.
            if (localUri.Equals(mediaObject.URI))
            {
                return;
            }

            // bug 1164094

            IEnumerator iter = ZDownloadManager.Instance.GetEnumerator();

            // Skips starting a second download for the same object. StartsWith is used because
            // queued remote URIs may carry an appended src parameter, and an exact match would
            // miss them.
            while (iter.MoveNext())
            {
                ZDownload dl = iter.Current as ZDownload;
                if (dl != null)
                {
                    if (dl.RemoteURI.StartsWith(mediaObject.URI))
                    {
                        return;
                    }
                    else if (dl.LocalURI.Equals(localUri))
                    {
                        return;
                    }
                }
            }

            // Recommended tracks take Recommendation priority, tracks with a mix list name take
            // MixList, and everything else takes UserRequest. The enum value is passed as a uint
            // to GetBgPrio.
            ZMixMasterItem.DownloadPriority priority = ZMixMasterItem.DownloadPriority.UserRequest;

            if (md.RecommendationType != ZMixMetaData.RecommendType.None)
            {
                priority = ZMixMasterItem.DownloadPriority.Recommendation;
            }
            else if (!ZString.IsNullOrEmpty(md.MixListName))
            {
                priority = ZMixMasterItem.DownloadPriority.MixList;
            }


            ZString downloadURI = mediaObject.URI;
            // Example: the URI "x?id=1" with source "mmbd" becomes "x?id=1&src=mmbd".
            if (source != null)
                downloadURI = ZString.Format("{0}&src={1}", mediaObject.URI, source.ToString());

            ZDownloadManager.Instance.StartDownload(ZString.Format("{0}:{1}", mixMasterDownloadPrefix, md.TrackID), 
                "MixMaster", downloadURI, localUri, ZDownload.GetBgPrio((uint)priority));
        }

        /// <summary>
        /// Increments count of current downloads.
        /// </summary>
        private void IncrementDownloadCount()
        {
            // Pre-increments and then distributes the new count.
            ZEventDistributor.Instance.DistributeEvent(new ZMixMasterDownloadCountEvent(++numCurrentDownloads));
        }

        /// <summary>
        /// Returns true when the track had been paused and was removed from the list. Its count was
        /// already lowered then, so the caller must not lower it again.
        /// </summary>
        private bool ClearPausedDownload(ZString trackID)
        {
            int index = pausedDownloads.IndexOf(trackID);
            if (index == -1)
            {
                return false;
            }
            pausedDownloads.RemoveAt(index);
            return true;
        }

        /// <summary>
        /// DEcrements count of current downloads.
        /// </summary>
        private void DecrementDownloadCount()
        {
            // When the count falls to zero and the download manager lists no downloads at all, a
            // MixEvent with no list asks the policy to mix every list.
            ZEventDistributor.Instance.DistributeEvent(new ZMixMasterDownloadCountEvent(--numCurrentDownloads));

            if (numCurrentDownloads == 0)
            {
                IEnumerator iter = ZDownloadManager.Instance.GetEnumerator();
                if (iter.MoveNext() == false)
                {
                    // No more downloads in queue
                    Context.PostEvent(new MixEvent(null, false, "mmbd"));
                }
            }
        }

        /// <summary>
        /// Routes each MixMasterEvent on the worker's context. Queue events drain one queue,
        /// MixEvent downloads the policy's picks, and the Add* events replay the public methods.
        /// Most branches then announce ZMixMasterWorkAddedEvent, but conversion and failure cleanup
        /// do not. didWork is never true on any branch.
        /// </summary>
        public bool HandleEvent(ZEvent evt)
        {
            bool emitEvent = false;
            bool didWork = false, stopProcessing = false;

            if (evt is TrackRequestEvent)
            {
                ZMixMaster.DebugInstance.Write("Received TrackRequestEvent");
                didWork = HandleRequest(userRequests, out stopProcessing);
                emitEvent = true;
            }
            else if (evt is RatingsChangedEvent)
            {
                didWork = HandleRequest(ratingRequests, out stopProcessing);
                emitEvent = true;
            }
            else if (evt is PlaylistUploadEvent)
            {
                didWork = HandleRequest(userRequests, out stopProcessing);
                emitEvent = true;
            }
            else if (evt is MixEvent)
            {
                MixEvent mEvt = evt as MixEvent;
                didWork = HandleMixEvent(mEvt);
                emitEvent = true;
            }
            else if (evt is GetRatingsEvent)
            {
                didWork = HandleRequest(ratingRequests, out stopProcessing);
                emitEvent = true;
            }
            else if (evt is LicenseRequestEvent)
            {
                didWork = HandleRequest(trackLicenseRequests, out stopProcessing);
                emitEvent = true;
            }
            else if (evt is GetRatingsDoneEvent)
            {
                // Uses the policy without a null check.
                mixPolicy.StoreSuccessfulDownloadRatings();
                emitEvent = true;
            }
            else if (evt is AddTrackRequestEvent)
            {
                AddTrackRequestEvent to = evt as AddTrackRequestEvent;
                if (to != null)
                {
                    AddTrackRequest(to.TrackId, to.MetaData, to.RecomendationType, to.Recommender, to.Source, to.Realm);
                }

                didWork = false;
                emitEvent = true;
            }
            else if (evt is AddPlaylistUploadEvent)
            {
                AddPlaylistUploadEvent to = evt as AddPlaylistUploadEvent;
                if (to != null)
                {
                    AddNewPlaylist(to.PlaylistName, to.Source, to.Realm);    
                }

                emitEvent = true;
            }
            else if (evt is AddAlbumRequestEvent)
            {
                AddAlbumRequestEvent to = evt as AddAlbumRequestEvent;
                if (to != null)
                {
                    AddAlbumRequest(to.AlbumId, to.TrackId, to.MetaData, to.RecomendationType, to.Recommender, to.Source, to.Realm);
                }

                didWork = false;
                emitEvent = true;
            }
            else if (evt is AddSimilarTrackRequestEvent)
            {
                AddSimilarTrackRequestEvent to = evt as AddSimilarTrackRequestEvent;
                if (to != null)
                {
                    AddSimilarTrackRequest(to.TrackId, to.MetaData, to.Mix, to.Source, to.Realm);
                }

                didWork = false;
                emitEvent = true;
            }
            else if (evt is AddSimilarArtistRequestEvent)
            {
                AddSimilarArtistRequestEvent to = evt as AddSimilarArtistRequestEvent;
                if (to != null)
                {
                    AddSimilarArtistRequest(to.ArtistId, to.Mix, to.Source, to.Realm);
                }

                didWork = false;
                emitEvent = true;
            }
            else if (evt is ConvertZMediaListIterEvent)
            {
                ConvertZMediaListIterEvent cEvt = evt as ConvertZMediaListIterEvent;
                // Runs the list conversion here, after the posting caller has returned.
                HandleConvertZMediaListIterator(cEvt.Name, cEvt.ID, cEvt.Iter, cEvt.ConversionType, cEvt.Source,
                    cEvt.Realm);
            }
            else if (evt is RemoveFailedDownloadsEvent)
            {
                HandleRemoveFailedDownloads();
            }

            if (emitEvent)
            {
                EmitEventOfWorkAccepted();
            }

            return didWork;
        }

        /// <summary>
        /// Tells listeners, through the distributor, that work was accepted.
        /// </summary>
        private void EmitEventOfWorkAccepted()
        {
            ZEventDistributor.Instance.DistributeEvent(new ZMixMasterWorkAddedEvent());
        }

        /// <summary>
        /// Drains queues in the fixed order license, user, rating. If a queue reports
        /// stopProcessing, the later queues wait for the next sync.
        /// </summary>
        private void PerformSynchronization()
        {
            bool b;

            HandleRequest(trackLicenseRequests, out b);
            if (b)
            {
                return;
            }
            
            HandleRequest(userRequests, out b);
            if (b)
            {
                return;
            }
            
            HandleRequest(ratingRequests, out b);
        }

        /// <summary>
        /// Counts requests across all queue types through the shared static count, not only this
        /// worker's three queues.
        /// </summary>
        public int NumPendingOpsForOppConnections()
        {
            return ZMixMasterRequest.CountOfAllRequests();
        }

        /// <summary>
        /// Sends usage for the provider. It is called right after each root license refresh.
        /// </summary>
        private void UploadMeteringData(ZString provider)
        {
            ZLicenseManager.ReportUsage(provider);
        }

        /// <summary>
        /// Queues a license request for every song the license manager lists as expired or missing,
        /// then posts an event so the queue drains on the worker's context.
        /// </summary>
        private void RepairLicences()
        {
            ZHashtable expiredTrackList = ZLicenseManager.GetListOfSongsWithExpiredOrMissingLicenses();
            trackLicenseRequests.AddTrackLicenceRequests(expiredTrackList);
            Context.PostEvent(new LicenseRequestEvent());
        }

        /// <summary>
        /// The in-flight mark is set before the fetch starts, so a completion arriving during
        /// RefreshRootLicense still finds it and clears it. Setting the mark after a fast
        /// completion would leave it stuck and block later refreshes.
        /// </summary>
        private void RefreshRootLicense(ZString provider)
        {
            if (ZLog.LogPreflight(ZLog.ID.MixMaster_Verbose))
            {
                ZLog.Log(ZLog.ID.MixMaster_Verbose,
                    string.Format("MixMaster is Requesting a Root License"));
            }

            lock (rootLicenseFetchStateLock)
            {
                inFlightRootLicenseRequests[provider] = provider;
            }
                
            ZLicenseManager.RefreshRootLicense(provider);
        }

        /// <summary>
        /// Requests dowloading of album art image at specified URI.
        /// </summary>
        /// <param name="uri">URI of album art image to download.</param>
        /// <param name="priority">Priority of download item.</param>
        private void RequestAlbumArt(ZString uri, uint priority)
        {
            // A null or empty URI, or a missing album art cache, skips the request.
            if (uri != null && uri.Length > 0)
            {
                ZImageCache cache = ZImageCache.GetByName(sAlbumArt);
                if (cache != null)
                {
                    ZMixMaster.DebugInstance.Write("Requesting Album Art: {0}", uri);
                    cache.Load(uri, true, priority);
                }
            }
        }

        /// <summary>
        /// Laces through the passed in media list and add's all the items to a mixlist or playlist.
        /// </summary>
        /// <param name="name">Name of playlist or mixlist.</param>
        /// <param name="id">MixMaster or DynamicMixMaster, used as track id of the list when it has none.</param>
        /// <param name="iterator">Media list which contains data to be added to playlist.</param>
        /// <param name="type">Kind of list to build - mixlist, playlist or none.</param>
        private void HandleConvertZMediaListIterator(ZString name, ZString id, ZMediaListIterator iterator, DataListConversionType type, ZString source, ZString realm)
        {
            ZMediaObject listMediaObject = null;
            ZString mixMasterDataType;

            if (type == DataListConversionType.Mixlist)
            {
                listMediaObject = ZMixlistMediaImpl.Instance.GetMixlist(name, true);
                mixMasterDataType = ZMixMediaObject.automaticMixMaster;
            }
            else if (type == DataListConversionType.Playlist)
            {
                listMediaObject = ZPlaylistMediaImpl.Instance.GetPlaylist(name, true);
                mixMasterDataType = ZMixMediaObject.userRequestedMixMaster;
            }
            else
            {
                mixMasterDataType = ZMixMediaObject.userRequestedMixMaster;
            }
            AddTracksToList(listMediaObject, id, iterator, mixMasterDataType, source, realm);

            if (listMediaObject != null)
            {
                try
                {
                    ZMediaObject savedMO;
                    listMediaObject.Persist(out savedMO);
                    if (type == DataListConversionType.Playlist)
                    {
                        // Registered with the mix master only after the playlist was persisted
                        // without error.
                        ZMixMaster.Instance.AddPlaylist(name, source, realm);
                    }
                }
                catch (ZException exc)
                {
                    ZMixMaster.DebugInstance.Write("Error persisting mix/playlist: {0}", exc);
                }
            }
        }

        /// <summary>
        /// Adds the items of the iterator to a mixlist or playlist.
        /// </summary>
        private void AddTracksToList(ZMediaObject listMediaObject, ZString id, ZMediaListIterator iterator,
            ZString implementation, ZString source, ZString realm)
        {
            ZMediaList listToAdd = null;

            if (listMediaObject != null)
            {
                ZLibraryPlaylistMediaObject plMediaObject = listMediaObject as ZLibraryPlaylistMediaObject;
                if (plMediaObject != null)
                {
                    listToAdd = plMediaObject.FullList;
                }

                if (listToAdd == null)
                {
                    ZMixlistMediaObject mixMediaObject = listMediaObject as ZMixlistMediaObject;
                    if (mixMediaObject != null)
                    {
                        listToAdd = mixMediaObject.FullList;
                    }
                }

                if (listToAdd == null)
                {
                    listToAdd = listMediaObject.List;
                }
            }

            // With no iterator, nothing is added, not even the list's TrackID.
            if (iterator != null)
            {
                ZMediaLibrary.Instance.Begin();

                if (listToAdd != null)
                {
                    ZMetaData metaData = listMediaObject.MetaData;

                    // A list without a track ID takes the id argument.
                    if (metaData != null && metaData.TrackID == null)
                    {
                        metaData.TrackID = id;
                    }
                    // Clearing makes the list hold exactly the new items rather than appending to
                    // the old ones.
                    listToAdd.Clear();
                }

                while (iterator.MoveNext())
                {
                    ZMediaObject item = iterator.Current as ZMediaObject;

                    if (item != null)
                    {
                        if (implementation.Equals(ZMixMediaObject.automaticMixMaster)
                            && !mixPolicy.ShouldAddToMixList(item))
                        {
                            continue;
                        }

                        ZMetaData metaData = item.MetaData;

                        // The track ID is tried before the URI, so an item already imported under
                        // another URI is still reused.
                        ZMixMediaObject mixMediaObject = ZMixMediaObject.Lookup(metaData.TrackID);
                        if (mixMediaObject == null)
                        {
                            mixMediaObject = ZMixMediaObject.LookupByURI(item.URI);
                        }

                        // Promote the media object in the mixlist to a playlist. That is it can no longer be deleted by moving in all other mixlists
                        if (mixMediaObject != null && implementation.Equals(ZMixMediaObject.userRequestedMixMaster))
                        {
                            mixMediaObject.Promote();
                        }

                        if (mixMediaObject == null)
                        {
                            mixMediaObject = new ZMixMediaObject(implementation);
                            ZString mediaProviderFileName = null;

                            Editorial.MediaProvider.EMediaObject eMediaObject = item as Editorial.MediaProvider.EMediaObject;

                            if (eMediaObject != null)
                            {
                                mediaProviderFileName = eMediaObject.FileName;
                            }

                            // The editorial file name, when the item has one, is passed to Import.
                            // On success, the realm becomes the object's ServiceURI, which later
                            // picks the license service.
                            ZResultCode result = mixMediaObject.Import(item, mediaProviderFileName);
                            if (result == ZResultCode.Success)
                            {
                                mixMediaObject.ServiceURI = realm;
                                mixMediaObject.Add();

                                // Only user-requested items download here. Automatic items wait
                                // for the MixEvent posted below.
                                if (implementation.Equals(ZMixMediaObject.userRequestedMixMaster))
                                {
                                    DownloadMediaObject(mixMediaObject, source);
                                }
                            }
                        }

                        if (listToAdd != null)
                        {
                            listToAdd.Add(mixMediaObject);
                        }
                    }
                }

                ZMediaLibrary.Instance.Commit();

                // The initial MixEvent lets the policy choose which of the new mixlist's tracks to
                // download, with this source attached.
                if (implementation.Equals(ZMixMediaObject.automaticMixMaster) && listMediaObject != null)
                {
                    ZMixlistMediaObject mixlist = listMediaObject as ZMixlistMediaObject;
                    Context.PostEvent(new MixEvent(mixlist, true, source));
                }
            }
        }

        /// <summary>
        /// Deletes all failure records, whether or not they came from this worker.
        /// </summary>
        private void HandleRemoveFailedDownloads()
        {
            ZMixMasterFailedRequest.DeleteAll();
        }

        #region IZEventHandler wrapper

        /// <summary>
        /// Satisfies IZEventHandler.Name by returning the applet's own Name.
        /// </summary>
        ZString IZEventHandler.Name
        {
            get
            {
                return Name;
            }
        }

        #endregion
    }
}
