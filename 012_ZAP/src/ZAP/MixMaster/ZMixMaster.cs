/*
 * Serves as the front end for mix downloads and wraps a native mix master object created when the
 * component starts. Most user request methods first run StatusForDownloadRequest, broadcast a
 * UserRequestAcknowledgeEvent with the outcome, and, only when the outcome is successful, queue
 * work for ZMixMasterWorker as distributed events. List downloads instead call the worker
 * directly. A list proxy that is still loading is parked in listRequests, and HandleDataState
 * replays it once the proxy reports a settled state. The static events are per thread: a
 * thread-local proxy registers with the current context and forwards worker and acknowledgement
 * events to that thread's delegates. Init must run, through Component, before Instance,
 * DebugInstance or the worker-backed methods are used.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;
using ZAP;
using ZAP.Core;
using ZAP.Download;
using ZAP.ImageCache;
using ZAP.LicenseManager;
using ZAP.MediaPlayer;
using ZAP.MediaUtils;
using ZAP.Network;
using ZAP.Ratings;
using ZAP.Service;

namespace ZAP.MixMaster
{

    /// <summary>
    /// Holds the native mix master handle in _obj, passing it to the native cache and database
    /// calls below.
    /// </summary>
    public class ZMixMaster : ZObject
    {
        /// <summary>
        /// The values are explicit, so reordering the members does not change what acknowledgement
        /// listeners receive.
        /// </summary>
        public enum UserRequestStatus
        {
            UnknownCapabilities = 1,
            Successful = 0,
            InsufficientCapabilities = 2
        }

        /// <summary>
        /// Tells acknowledgement listeners which kind of user request an event refers to.
        /// </summary>
        public enum UserRequestType
        {
            MixListRequest = 2,
            TrackRequest = 0,
            AlbumRequest = 1,
            PlaylistRequest = 3,
            Remove = 4,
            AddMedia = 5,
            DiskMode = 6,
            KillShow = 7
        }

        /// <summary>
        /// Put into the acknowledgements sent by the request methods here and into the capabilities
        /// request; it is a public static that can be reassigned.
        /// </summary>
        public static ZString AppName = (ZString)"Music";
        /// <summary>
        /// Consulted first when deciding whether downloads are allowed.
        /// </summary>
        private static readonly ZString sMusicDownloadRegistryKey =
            (ZString)"Service.Capabilities.Music.DownloadMusic";
        /// <summary>
        /// Read only when the music key is absent, that is, when it returns the -1 default.
        /// </summary>
        private static readonly ZString sRadioDownloadRegistryKey =
            (ZString)"Service.Capabilities.Radio.DownloadMusic";

        /// <summary>
        /// Set by Init and cleared by Shutdown; Instance returns null outside that window.
        /// </summary>
        private static ZMixMaster instance = null;
        private ZMixMasterWorker worker;
        private static ZMixMasterDebug mixMasterDebug = null;
        /// <summary>
        /// Handler for list state changes; this field is what DownloadList and HandleDataState add
        /// and remove.
        /// </summary>
        private ZDataStateDelegate myStateDelegate;
        /// <summary>
        /// Keys are list proxies that were still loading; values are DelayedListRequest entries
        /// holding the arguments to replay when the list settles.
        /// </summary>
        private Hashtable listRequests;

        public static ZMixMaster Instance
        {
            get
            {
                return instance;
            }
        }

        internal static ZMixMasterDebug DebugInstance
        {
            get
            {
                return mixMasterDebug;
            }
        }

        /// <summary>
        /// The base class takes the native instance handle that the later native calls receive as
        /// _obj.
        /// </summary>
        internal ZMixMaster()
            : base(NZMixMaster_Instance())
        {
            myStateDelegate = new ZDataStateDelegate(HandleDataState);
            listRequests = new Hashtable();
        }

        /// <summary>
        /// Repeated calls keep the existing debug writer and instance, but InitSecureClock runs on
        /// every call.
        /// </summary>
        internal static void Init()
        {
            if (mixMasterDebug == null)
            {
                mixMasterDebug = new ZMixMasterDebug();
            }
            if ((ZMixMaster)instance == null)
            {
                instance = new ZMixMaster();
                instance.Start();
            }

            ZLicenseManager.InitSecureClock();
        }

        /// <summary>
        /// Drops only the static references; a later Init builds a fresh instance and worker.
        /// </summary>
        internal static void Shutdown()
        {
            instance = null;
            mixMasterDebug = null;
        }

        /// <summary>
        /// The worker must exist before SetPolicy, NumPendingOpsForOppConnections,
        /// NumCurrentDownloads or DownloadList are called; Init calls Start right after
        /// construction.
        /// </summary>
        internal void Start()
        {
            worker = new ZMixMasterWorker();
        }

        /// <summary>
        /// Requests a mix track from the mix master
        /// </summary>
        public void RequestTrack(ZString trackId, ZMetaData metaData, ZString source, ZString realm)
        {
            UserRequestStatus status = StatusForDownloadRequest();

            // The acknowledgement goes out before anything is queued, whatever the outcome, so
            // listeners learn of a refusal too.
            ZEventDistributor.Instance.DistributeEvent(new UserRequestAcknowledgeEvent(metaData, status, UserRequestType.TrackRequest, AppName));

            if (status == UserRequestStatus.Successful)
            {
                // With a null id the acknowledgement has already reported success, but nothing is
                // queued; the case is only logged.
                if (trackId != null)
                {
                    DebugInstance.Write("Requesting track: {0}", trackId);
                    // RecommendType.None and a null recommender distinguish a user request from
                    // DownloadRecommendedTrack.
                    ZEventDistributor.Instance.DistributeEvent(new ZMixMasterWorker.AddTrackRequestEvent(trackId, metaData, ZMixMetaData.RecommendType.None, null, source, realm));
                }
                else
                {
                    DebugInstance.Write("Requesting null track");
                }
            }
       }

        /// <summary>
        /// Sends an acknowledgement only when downloads are refused, always labelled TrackRequest
        /// and using the caller's appName instead of AppName.
        /// </summary>
        public UserRequestStatus VerifyDownloadStatus(ZMetaData metaData, ZString appName)
        {
            UserRequestStatus status = StatusForDownloadRequest();

            if(status != UserRequestStatus.Successful)
            {
                ZEventDistributor.Instance.DistributeEvent(new UserRequestAcknowledgeEvent(metaData, status, UserRequestType.TrackRequest, appName));
            }

            return status;
        }

        /// <summary>
        /// Requests a mix track from the mix master
        /// </summary>        
        public void RequestTrack(ZMediaObject mediaObject, ZString source, ZString realm)
        {
            ZMixMediaObject mObj = null;

            ZMetaData metaData = mediaObject.MetaData;
            // Looks up by TrackID to see whether the track is already held locally.
            mObj = ZMixMediaObject.Lookup(metaData.TrackID);

            if (mObj != null)
            {
                // Returns without any acknowledgement event.
                return; // We already have it downloaded
            }

            // If we don't have it downloaded, then we need to ask for it
            ZString contentServerToken = metaData.LicenseID;

            // Backup the content server ID if there is no license ID
            if (contentServerToken == null)
            {
                contentServerToken = metaData.TrackID;
            }

            // The id-based overload performs the capability check and sends the acknowledgement.
            RequestTrack(contentServerToken, metaData, source, realm);
        }

        internal SQLiteDatabase Database()
        {
            // Wraps the native database handle for this mix master object.
            return (SQLiteDatabase)Inflate(NZMixMaster_DB(_obj));
        }

        public void SetPolicy(IZMixMasterPolicy policy)
        {
            worker.SetPolicy(policy);
        }

        public int NumPendingOpsForOppConnections()
        {
            return worker.NumPendingOpsForOppConnections();
        }

        public void AddPlaylist(ZString newlyPromotedPlaylist, ZString source, ZString realm)
        {
            DebugInstance.Write("Adding playlist");
            ZEventDistributor.Instance.DistributeEvent(new ZMixMasterWorker.AddPlaylistUploadEvent(newlyPromotedPlaylist, source, realm));
        }

        /// <summary>
        /// Unlike RequestTrack, this performs no capability check and sends no acknowledgement.
        /// </summary>
        public void DownloadRecommendedTrack(ZString trackId, ZMetaData metaData, ZMixMetaData.RecommendType recomendationType, ZString recommender, ZString source, ZString realm)
        {
            if (trackId != null)
            {
                DebugInstance.Write("Requesting Recommendation: {0}", trackId);
                ZEventDistributor.Instance.DistributeEvent(new ZMixMasterWorker.AddTrackRequestEvent(trackId, metaData, recomendationType, recommender, source, realm));
            }
            else
            {
                DebugInstance.Write("Requesting null Recommendation");
            }
        }

        /**
         * Request and download an album's worth of songs
         */
        public void RequestAlbum(ZString albumID, ZString trackID, ZMetaData metaData, ZString source, ZString realm)
        {
            UserRequestStatus status = StatusForDownloadRequest();

            ZEventDistributor.Instance.DistributeEvent(new UserRequestAcknowledgeEvent(metaData, status, UserRequestType.AlbumRequest, AppName));

            if (status == UserRequestStatus.Successful)
            {
                // Either id is enough to queue the request; the log line shows albumID even when
                // it is null and only trackID was given.
                if (albumID != null || trackID != null)
                {
                    DebugInstance.Write("Requesting album: {0}", albumID);
                    ZEventDistributor.Instance.DistributeEvent(new ZMixMasterWorker.AddAlbumRequestEvent(albumID, trackID, metaData, ZMixMetaData.RecommendType.None, null, source, realm));
                }
                else
                {
                    DebugInstance.Write("Requesting null album");
                }
            }
        }

        /// <summary>
        /// Request and download an album's worth of songs
        /// </summary> 
        public void DownloadRecommendedAlbum(ZString albumId, ZString trackID, ZMetaData metaData, ZMixMetaData.RecommendType recomendationType, ZString recommender, ZString source, ZString realm)
        {
            // Only albumId is tested here, and there is no capability check or acknowledgement.
            if (albumId != null)
            {
                DebugInstance.Write("Requesting album: {0}", albumId);
                ZEventDistributor.Instance.DistributeEvent(new ZMixMasterWorker.AddAlbumRequestEvent(albumId, trackID, metaData, recomendationType, recommender, source, realm));
            }
            else
            {
                DebugInstance.Write("Requesting null album");
            }
        }

        /// <summary>
        /// Request and download similar tracks or a mix. This uses a track as reference.
        /// </summary> 
        public void RequestSimilarTracksFromTrack(ZString trackId, ZMetaData metaData, bool mix, ZString source, ZString realm)
        {
            UserRequestStatus status = StatusForDownloadRequest();

            ZEventDistributor.Instance.DistributeEvent(new UserRequestAcknowledgeEvent(metaData, status, UserRequestType.MixListRequest, AppName));

            if (status == UserRequestStatus.Successful)
            {
                if (trackId != null)
                {
                    DebugInstance.Write("Requesting tracks similar to track: {0}", trackId);
                    ZEventDistributor.Instance.DistributeEvent(new ZMixMasterWorker.AddSimilarTrackRequestEvent(trackId, metaData, mix, source, realm));
                }
                else
                {
                    DebugInstance.Write("Requesting similar to null track");
                }
            }
        }

        /// <summary>
        /// Request and download similar tracks or a mix. This uses an artist as reference.
        /// </summary> 
        public void RequestSimilarTracksFromArtist(ZString artistId, bool mix, ZString source, ZString realm)
        {
            // No capability check or acknowledgement is done for artist-based requests.
            if (artistId != null)
            {
                DebugInstance.Write("Requesting tracks similar to artist: {0}", artistId);
                ZEventDistributor.Instance.DistributeEvent(new ZMixMasterWorker.AddSimilarArtistRequestEvent(artistId, mix, source, realm));
            }
            else
            {
                DebugInstance.Write("Requesting similar to null artist");
            }
        }

        /**
         * Treats the given data list as a mix list, and performs all content server
         * lookups, so that any previously downloaded items will be handled properly.
         */
        public void CreateMixlistFromDataList(ZString name, ZString mixlistID, IZDataList dataList, ZString source, ZString realm)
        {
            DownloadList(name, mixlistID, dataList, source, realm, UserRequestType.MixListRequest, ZMixMasterWorker.DataListConversionType.Mixlist);
        }


        /**
         * Treats the given data list as a playlist, and performs all content server
         * lookups, so that any previously downloaded items will be handled properly.
         */
        public void CreatePlaylistFromDataList(ZString name, ZString playlistID, IZDataList dataList, ZString source, ZString realm)
        {
            DownloadList(name, playlistID, dataList, source, realm, UserRequestType.PlaylistRequest, ZMixMasterWorker.DataListConversionType.Playlist);
        }

        /**
         * Downloads the given data list even if the list type is unknown.
         */
        public void DownloadDataList(IZDataList dataList, ZString source, ZString realm)
        {
            // Uses NoList conversion with no name or id, and is acknowledged as a MixListRequest.
            DownloadList(null, null, dataList, source, realm, UserRequestType.MixListRequest, ZMixMasterWorker.DataListConversionType.NoList);
        }

        /**
         * Download an IZDataList in various ways (depending on what 'type' is)
         */
        private void DownloadList(ZString name, ZString listID, IZDataList dataList, ZString source, ZString realm, UserRequestType request, ZMixMasterWorker.DataListConversionType conversionType)
        {
            UserRequestStatus status = StatusForDownloadRequest();

            // A list has no single track, so the acknowledgement carries null metadata.
            ZEventDistributor.Instance.DistributeEvent(new UserRequestAcknowledgeEvent(null, status, request, AppName));

            if (status == UserRequestStatus.Successful)
            {
                ZDataListProxy idataListEvent = dataList as ZDataListProxy;
                if (idataListEvent != null)
                {
                    // Subscribed before the status test; the immediate path below unsubscribes
                    // again.
                    idataListEvent.OnStateChange += myStateDelegate;
                }

                // Parks the request while the proxy is loading, or when it is expired and empty.
                // Example: an expired proxy with Count 0 is parked, while an expired proxy with
                // Count 5 is converted now with those five items.
                if (idataListEvent != null && (idataListEvent.Status == ZDataStatus.Loading || (idataListEvent.Count == 0 && idataListEvent.Status == ZDataStatus.Expired)))
                {
                    // Hashtable.Add throws ArgumentException if the same proxy is already parked.
                    listRequests.Add(idataListEvent, new DelayedListRequest(dataList, name, listID, conversionType, source, realm));
                }
                else
                {
                    if (idataListEvent != null)
                    {
                        idataListEvent.OnStateChange -= myStateDelegate;
                    }

                    // Plain lists that are not proxies always take this immediate path.
                    ZMediaListIterator iter = ZMediaList.IteratorFor(dataList);
                    if (iter == null)
                    {
                        // A success acknowledgement has already been sent when this is thrown.
                        throw new ZMixMasterException("Invalid datalist (couldn't create iterator)");
                    }

                    worker.ConvertZMediaListIter(name, listID, iter, conversionType, source, realm);
                }
            }
        }


        /**
         * Returns the number of current downloads that have not been completed.
         */
        public int NumCurrentDownloads()
        {
            return worker.NumCurrentDownloads();
        }

        /**
         * Removes failed downloads so the application can be shut down without failed downloads
         * coming back.
         */
        public void RemoveFailedDownloads()
        {
            worker.RemoveFailedDownloads();
        }

        /// <summary>
        /// Immutable payload that carries one request outcome to the per-thread proxies.
        /// </summary>
        internal sealed class UserRequestAcknowledgeEvent : ZEvent
        {
            public readonly ZMetaData MetaData;
            public readonly UserRequestStatus Status;
            public readonly UserRequestType RequestType;
            public readonly ZString AppName;

            public UserRequestAcknowledgeEvent(ZMetaData metaData, UserRequestStatus status, UserRequestType request, ZString appName)
            {
                MetaData = metaData;
                Status = status;
                RequestType = request;
                AppName = appName;
            }
        }

        /// <summary>
        /// Per-thread bridge between distributed events and the static C# events below; each thread
        /// that subscribes gets its own instance bound to its current context.
        /// </summary>
        internal sealed class ZMixMasterProxy : IZEventHandler
        {
            internal ZString name;
            internal MixMasterDownloadCountDelegate downloadCountChangeDelegate;
            internal MixMasterFailedListDeletedDelegate failedListDeletedDelegate;
            internal MixMasterUserRequestAcknowledgeDelegate userRequestAcknowledgeDelegate;

            /// <summary>
            /// Each thread has its own value in this slot, so one thread's proxy is never seen from
            /// another.
            /// </summary>
            private static LocalDataStoreSlot proxySlot = Thread.AllocateDataSlot();

            internal static ZMixMasterProxy MyProxy
            {
                get
                {
                    ZMixMasterProxy proxy = (ZMixMasterProxy)Thread.GetData(proxySlot);

                    if (proxy == null)
                    {
                        // The constructor stores the new proxy in the slot, so the next access on
                        // this thread returns the same one.
                        proxy = new ZMixMasterProxy();
                    }

                    return proxy;
                }
            }

            public ZString Name
            {
                get
                {
                    return name;
                }
            }

            internal ZMixMasterProxy()
            {
                // The name includes the current context's name, so proxies on different contexts
                // are told apart.
                name = ZString.Format("ZMixMaster.ZMixMasterProxy.{0}", ZContext.Context.Name);

                // Registers for all three event types at once, whichever static event caused the
                // proxy to be created.
                ZContext.Context.RegisterEventHandler(this, typeof(ZMixMasterWorker.ZMixMasterDownloadCountEvent));
                ZContext.Context.RegisterEventHandler(this, typeof(ZMixMasterWorker.ZMixMasterFailedListDeletedEvent));
                ZContext.Context.RegisterEventHandler(this, typeof(UserRequestAcknowledgeEvent));

                Thread.SetData(proxySlot, this);
            }

            /// <summary>
            /// Each type test is independent, and an event is forwarded only if that thread has a
            /// delegate for its type.
            /// </summary>
            public bool HandleEvent(ZEvent evt)
            {
                ZMixMasterWorker.ZMixMasterDownloadCountEvent downloadCountEvent = evt as ZMixMasterWorker.ZMixMasterDownloadCountEvent;

                if (downloadCountEvent != null && downloadCountChangeDelegate != null)
                {
                    downloadCountChangeDelegate(downloadCountEvent.Count);
                }

                UserRequestAcknowledgeEvent requestAckEvent =
                    evt as UserRequestAcknowledgeEvent;

                if (requestAckEvent != null && userRequestAcknowledgeDelegate != null)
                {
                    userRequestAcknowledgeDelegate(requestAckEvent.MetaData, requestAckEvent.Status, requestAckEvent.RequestType, requestAckEvent.AppName);
                }

                ZMixMasterWorker.ZMixMasterFailedListDeletedEvent failedListDeletedEvent = evt as ZMixMasterWorker.ZMixMasterFailedListDeletedEvent;
                if (failedListDeletedEvent != null && failedListDeletedDelegate != null)
                {
                    failedListDeletedDelegate();
                }

                // Always returns false, whichever event was handled.
                return false;
            }
        }

        public delegate void MixMasterDownloadCountDelegate(int numDownloads);
        /// <summary>
        /// Handlers are stored on the calling thread's proxy, so a handler must be removed from the
        /// same thread that added it.
        /// </summary>
        public static event MixMasterDownloadCountDelegate OnMixMasterDownloadCountChange
        {
            add
            {
                ZMixMasterProxy mixMasterProxy = ZMixMasterProxy.MyProxy;

                // Only the first handler on this thread asks the distributor for the event type,
                // so repeated adds do not repeat the request.
                if (mixMasterProxy.downloadCountChangeDelegate == null)
                {
                    ZEventDistributor.Instance.RequestEvent(typeof(ZMixMasterWorker.ZMixMasterDownloadCountEvent));
                }

                mixMasterProxy.downloadCountChangeDelegate += value;
            }
            remove
            {
                ZMixMasterProxy mixMasterProxy = ZMixMasterProxy.MyProxy;

                mixMasterProxy.downloadCountChangeDelegate -= value;

                // The type is unrequested once the last handler on this thread is gone. Removing
                // from a thread that never added a handler still creates that thread's proxy and
                // reaches this call.
                if (mixMasterProxy.downloadCountChangeDelegate == null)
                {
                    ZEventDistributor.Instance.UnrequestEvent(typeof(ZMixMasterWorker.ZMixMasterDownloadCountEvent));
                }
            }
        }

        public delegate void MixMasterFailedListDeletedDelegate();
        /// <summary>
        /// Follows the same per-thread request and unrequest pattern as
        /// OnMixMasterDownloadCountChange.
        /// </summary>
        public static event MixMasterFailedListDeletedDelegate OnMixMasterFailedListDeleted
        {
            add
            {
                ZMixMasterProxy mixMasterProxy = ZMixMasterProxy.MyProxy;

                if (mixMasterProxy.failedListDeletedDelegate == null)
                {
                    ZEventDistributor.Instance.RequestEvent(typeof(ZMixMasterWorker.ZMixMasterFailedListDeletedEvent));
                }

                mixMasterProxy.failedListDeletedDelegate += value;
            }
            remove
            {
                ZMixMasterProxy mixMasterProxy = ZMixMasterProxy.MyProxy;

                mixMasterProxy.failedListDeletedDelegate -= value;

                if (mixMasterProxy.failedListDeletedDelegate == null)
                {
                    ZEventDistributor.Instance.UnrequestEvent(typeof(ZMixMasterWorker.ZMixMasterFailedListDeletedEvent));
                }
            }
        }

        public delegate void MixMasterUserRequestAcknowledgeDelegate(ZMetaData metaData, UserRequestStatus status, UserRequestType requestType, ZString appName);
        /// <summary>
        /// Follows the same per-thread pattern and delivers the outcomes from
        /// StatusForDownloadRequest to listeners.
        /// </summary>
        public static event MixMasterUserRequestAcknowledgeDelegate OnMixMasterUserRequestAcknowledge
        {
            add
            {
                ZMixMasterProxy mixMasterProxy = ZMixMasterProxy.MyProxy;

                if (mixMasterProxy.userRequestAcknowledgeDelegate == null)
                {
                    ZEventDistributor.Instance.RequestEvent(typeof(UserRequestAcknowledgeEvent));
                }

                mixMasterProxy.userRequestAcknowledgeDelegate += value;
            }
            remove
            {
                ZMixMasterProxy mixMasterProxy = ZMixMasterProxy.MyProxy;

                mixMasterProxy.userRequestAcknowledgeDelegate -= value;

                if (mixMasterProxy.userRequestAcknowledgeDelegate == null)
                {
                    ZEventDistributor.Instance.UnrequestEvent(typeof(UserRequestAcknowledgeEvent));
                }
            }
        }

        /// <summary>
        /// Keeps the DownloadList arguments so HandleDataState can pass them unchanged to the
        /// worker.
        /// </summary>
        internal sealed class DelayedListRequest
        {
            public readonly IZDataList ListProxy;
            public readonly ZString Name;
            public readonly ZString ID;
            public readonly ZMixMasterWorker.DataListConversionType ConversionType;
            public readonly ZString Source;
            public readonly ZString Realm;

            public DelayedListRequest(IZDataList listProxy, ZString name, ZString id, ZMixMasterWorker.DataListConversionType type, ZString source, ZString realm)
            {
                ListProxy = listProxy;
                Name = name;
                ID = id;
                ConversionType = type;
                Source = source;
                Realm = realm;
            }
        }

        /// <summary>
        /// Plugs the mix master into the component lifecycle; Init and Shutdown forward to the
        /// static methods.
        /// </summary>
        public class Component : ZComponent
        {
            public Component()
            {
            }

            /// <summary>
            /// Component types this one declares it depends on.
            /// </summary>
            private static readonly System.Type[] dependencies =
              new System.Type[] {
		typeof(ZRatingManager.Component),
                typeof(ZDownloadManager.Component),
		typeof(ZMediaPlayer.Component),
                typeof(ZNetworkManager.Component),
		typeof(ZImageCache.Component),
                typeof(ZRegistry.Component) };

            public override Type[] Dependencies
            {
                get
                {
                    return dependencies;
                }
            }

            public override void Init()
            {
                ZMixMaster.Init();
            }

            public override void Shutdown()
            {
                ZMixMaster.Shutdown();
            }
        }

        /// <summary>
        /// Replays a parked list request once the list reports a settled state.
        /// </summary>
        private void HandleDataState(IZDataState data, ZDataStatus status)
        {
            // Expired and Loading are both treated as not ready; a list parked as expired and
            // empty waits for some other status.
            if (status != ZDataStatus.Expired && status != ZDataStatus.Loading)
            {
                IZDataList list = data as IZDataList;
                if (list != null)
                {
                    ZDataListProxy listProxyEvent = list as ZDataListProxy;

                    // Lists that were never parked, or were already handled, are ignored.
                    if (listRequests.Contains(list))
                    {
                        DelayedListRequest request = listRequests[list] as DelayedListRequest;

                        if (request != null)
                        {
                            ZMediaListIterator iter = ZMediaList.IteratorFor(list);
                            if (iter == null)
                            {
                                throw new ZMixMasterException("Invalid datalist (couldn't create iterator)");
                            }

                            // Uses the name, id, conversion type, source and realm captured when
                            // the request was parked.
                            worker.ConvertZMediaListIter(request.Name, request.ID, iter, request.ConversionType, request.Source, request.Realm);
                        }

                        if (listProxyEvent != null)
                        {
                            listProxyEvent.OnStateChange -= myStateDelegate;
                        }

                        // Removed after conversion, so a later state change for the same list does
                        // nothing.
                        listRequests.Remove(list);
                    }
                }
            }
        }

        #region external methods

        /// <summary>
        /// "__Internal" resolves these functions from the running process's own image instead of a
        /// separate library.
        /// </summary>
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZMixMaster_Instance();

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZMixMaster_DB(IntPtr mixMaster);

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZMixMaster_PreloadCache(IntPtr mixMaster);

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZMixMaster_AddToCache(IntPtr mixMaster, IntPtr download, IntPtr mediaObject);

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZMixMaster_RemoveFromCache(IntPtr mixMaster, IntPtr download, IntPtr mediaObject);

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZMixMaster_ValidateMixLists(IntPtr mixMaster);

        /// <summary>
        /// Each native wrapper below throws ZException with the result code and its own name for
        /// any result other than Success.
        /// </summary>
        internal void PreloadCache()
        {
            ZResultCode result = NZMixMaster_PreloadCache(_obj);
            if (result != ZResultCode.Success)
            {
                throw (new ZException(result, "ZMixMaster.PreloadCache"));
            }
        }

        internal void ValidateMixLists()
        {
            ZResultCode result = NZMixMaster_ValidateMixLists(_obj);
            if (result != ZResultCode.Success)
            {
                throw (new ZException(result, "ZMixMaster.ValidateMixLists"));
            }
        }

        internal void AddToCache(ZDownload download, ZMixMediaObject mediaObject)
        {
            ZResultCode result = NZMixMaster_AddToCache(_obj, download._obj, mediaObject._obj);
            if (result != ZResultCode.Success)
            {
                throw (new ZException(result, "ZMixMaster.AddToCache"));
            }
        }

        internal void RemoveFromCache(ZDownload download, ZMixMediaObject mediaObject)
        {
            ZResultCode result = NZMixMaster_RemoveFromCache(_obj, download._obj, mediaObject._obj);
            if (result != ZResultCode.Success)
            {
                throw (new ZException(result, "ZMixMaster.RemoveFromCache"));
            }
        }

        #endregion external methods

        /// <summary>
        /// Decides whether a download may proceed, using network presence and the registry
        /// capability value.
        /// </summary>
        private UserRequestStatus StatusForDownloadRequest()
        {
            UserRequestStatus status = UserRequestStatus.UnknownCapabilities;

            // When no network is present, the request is always reported as successful.
            if (ZNetworkManager.Instance.IsNetworkPresent(true))
            {
                ZRegistry registry = ZRegistry.Instance;
                int downloadCapabilityValue = -1;

                downloadCapabilityValue = registry.GetInt(sMusicDownloadRegistryKey, -1);

                // -1 means the music key is absent, so the radio key is tried. Example: music
                // absent and radio 0 gives InsufficientCapabilities, while music 1 gives
                // Successful without reading the radio key.
                if (downloadCapabilityValue == -1)
                {
                    downloadCapabilityValue = registry.GetInt(sRadioDownloadRegistryKey, -1);
                }
                switch (downloadCapabilityValue)
                {
                    case 0:
                        status = UserRequestStatus.InsufficientCapabilities;

                        // Along with the refusal, starts an asynchronous account capabilities
                        // request; this method does not wait for its result.
                        ZAccountCapabilitiesRequest acr = new ZAccountCapabilitiesRequest((ZString)"Yahoo", AppName);
                        acr.SendAsync();

                        break;
                    case 1:
                        status = UserRequestStatus.Successful;
                        break;
                    // Any value other than 0 or 1, including a missing key, is treated as allowed.
                    default:
                    case -1:
                        status = UserRequestStatus.Successful;
                        break;
                }
            }
            else
            {
                status = UserRequestStatus.Successful;
            }

            return status;
        }
    }
}
