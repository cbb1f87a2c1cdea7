/*
 * Queues user-initiated MixMaster work in the request database and turns it into service calls.
 * The kinds of work are track downloads, album fetches, similar-artist or similar-track lists, and
 * playlist uploads, each stored under one of five type keys. Each Add method stores a row and
 * posts a worker event. GenerateServiceRequests later reads the pending rows of each type and
 * builds one ZMMServiceXMLRequest per usable row, attaching a UserRequestServiceContext that
 * copies the row's fields. When a response arrives, HandleServiceResponse routes its XML by root
 * element name to track, album or playlist processing, which looks up or creates media objects,
 * starts downloads and fills mixlists or playlists. Once a response is accepted,
 * RemoveServiceRequest deletes the pending row and records a failure first when processing
 * reported an error.
 */
using System;
using System.Collections;
using System.IO;
using System.Security;
using System.Text;

using ZAP.Core;
using ZAP.MediaUtils;
using ZAP.MediaLibrary;
using ZAP.Utils;
using ZAP.Playlist;
using ZAP.Service;

namespace ZAP.MixMaster
{
    #region ZMixMasterUserRequest

    /// <summary>
    /// Relies on queue members inherited from MMXMLServiceRequest (AddQueuedRequest,
    /// PendingRequests, RequeuePendingRequests, RemovePendingRequests, Count(key) and mDb), all
    /// keyed by the type strings declared below.
    /// </summary>
    internal sealed class ZMixMasterUserRequest : MMXMLServiceRequest
    {
        /// <summary>
        /// The context is kept only to post worker events after each request is queued and after a
        /// mix is built.
        /// </summary>
        internal ZMixMasterUserRequest(ZContext context)
        {
            workerContext = context;
        }

        /// <summary>
        /// These keys serve both as the stored request type and as UserRequestServiceContext.mType,
        /// which later decides how a response is parsed and how a failure is categorised.
        /// </summary>
        internal static readonly ZString trackRequestDbKey = new ZString("TrackRequest");
        internal static readonly ZString albumRequestDbKey = new ZString("AlbumRequest");
        internal static readonly ZString similarArtistDbKey = new ZString("SimilarArtist");
        internal static readonly ZString similarTracksDbKey = new ZString("SimilarTrack");
        internal static readonly ZString addPlaylistRequestDbKey = new ZString("AddPlaylist");

        /// <summary>
        /// Stored as the request value of similar-artist and similar-track rows; "mix" makes the
        /// results a mixlist, while "playlist" makes them a library playlist.
        /// </summary>
        private static readonly ZString mixlistType = new ZString("mix");
        private static readonly ZString playlistType = new ZString("playlist");
        /// <summary>
        /// Static, so it is shared by all instances; it is incremented on each fallback name, so
        /// the first unnamed playlist becomes "Playlist 0", the next "Playlist 1", and so on.
        /// </summary>
        private static int playlistCount = 0;
        /// <summary>
        /// Response element names are compared with their "zsi:" prefix included, so an element
        /// using a different prefix will not match.
        /// </summary>
        private static readonly ZString trackNodeName = new ZString("zsi:Track");
        private static readonly ZString artistNodeName = new ZString("zsi:Artist");
        private static readonly ZString albumNodeName = new ZString("zsi:Album");
        private static readonly ZString albumArtNodeName = new ZString("zsi:AlbumArt");
        private static readonly ZString imageNodeName = new ZString("zsi:Image");
        private static readonly ZString playlistNodeName = new ZString("zsi:Playlist");
        private static readonly ZString tracksNodeName = new ZString("zsi:Tracklist");
        private static readonly ZString songNodeName = new ZString("zsi:Song");
        private static readonly ZString titleNodeName = new ZString("zsi:Title");

        /// <summary>
        /// Sums the pending rows of all five request types; for example, 2 track rows and 1 upload
        /// row give 3.
        /// </summary>
        public override Int32 Count()
        {
            return (Count(similarTracksDbKey) + Count(similarArtistDbKey) +
                    Count(albumRequestDbKey) + Count(trackRequestDbKey) +
                    Count(addPlaylistRequestDbKey));
        }

        /// <summary>
        /// A null or empty name is ignored and no event is posted. Only the name is queued, and
        /// GenerateServiceRequests reads the playlist's tracks from the library by that name when
        /// it builds the upload.
        /// </summary>
        public void AddNewPlaylist(ZString newPlaylistName,
                                   ZString source,
                                   ZString realm)
        {
            if (ZString.IsNullOrEmpty(newPlaylistName) == false) {
                AddQueuedRequest(addPlaylistRequestDbKey,
                                 newPlaylistName,
                                 null,
                                 source,
                                 realm);
                // Uploads wake the worker with their own event type, while every other request
                // kind here posts TrackRequestEvent.
                workerContext.PostEvent(new ZMixMasterWorker.PlaylistUploadEvent());
            }
        }

        public void AddTrackRequest(ZString trackId,
                                    ZMetaData metaData,
                                    ZMixMetaData.RecommendType recomendationType,
                                    ZString recommender,
                                    ZString source,
                                    ZString realm)
        {
            bool isLocal = false;
            if (isLocal) {
                ZMixMaster.DebugInstance.Write("Track is local, don't request: {0}",
                                               trackId);
                return;
            }

            bool isQueued = false;
            if (isQueued) {
                ZMixMaster.DebugInstance.Write("Track is downloading, don't request: {0}",
                                               trackId);
                return;
            }

            ZString type = trackRequestDbKey;
            ZString title = null;
            ZString artist = null;
            ZString album = null;

            if (metaData != null) {
                title = metaData.Title;
                artist = metaData.Artist;
                album = metaData.Album;
            }

            // This passes null as the request value, so a track row added here counts as a fresh
            // request with no value in GenerateServiceRequests and may prompt for authentication.
            AddQueuedRequest(type,
                             trackId,
                             null,  // trackID
                             title, artist, album,
                             recomendationType,
                             recommender,
                             source,
                             realm);
            workerContext.PostEvent(new ZMixMasterWorker.TrackRequestEvent());
        }

        /// <summary>
        /// The album ID is stored as obj and the track ID as value. Either one is enough to build
        /// the album query, and a row is skipped at generation only when both are null.
        /// </summary>
        public void AddAlbumRequest(ZString albumId,
                                    ZString trackID,
                                    ZMetaData metaData,
                                    ZMixMetaData.RecommendType recomendationType,
                                    ZString recommender,
                                    ZString source,
                                    ZString realm)
        {
            ZString type = albumRequestDbKey;
            ZString title = null;
            ZString artist = null;
            ZString album = null;
            if (metaData != null) {
                title = metaData.Title;
                artist = metaData.Artist;
                album = metaData.Album;
            }
            AddQueuedRequest(type,
                             albumId,
                             trackID,
                             title, artist, album,
                             recomendationType,
                             recommender,
                             source,
                             realm);
            workerContext.PostEvent(new ZMixMasterWorker.TrackRequestEvent());
        }

        /// <summary>
        /// The mix flag is stored as the row value ("mix" or "playlist"). It later decides whether
        /// the returned tracks fill a mixlist without immediate download or a library playlist
        /// whose tracks are downloaded.
        /// </summary>
        public void AddSimilarTrackRequest(ZString trackId,
                                     ZMetaData metaData,
                                     bool mix,
                                     ZString source,
                                     ZString realm)
        {
            ZString title = null;
            ZString artist = null;
            ZString album = null;

            if (metaData != null) {
                title = metaData.Title;
                artist = metaData.Artist;
                album = metaData.Album;
            }

            AddQueuedRequest(similarTracksDbKey,
                             trackId,
                             (mix == true) ? mixlistType : playlistType,
                             title, artist, album,
                             source,
                             realm);
            workerContext.PostEvent(new ZMixMasterWorker.TrackRequestEvent());
        }

        /// <summary>
        /// Artist requests carry no title, artist or album, so any failure recorded for them has
        /// only the values stored in the row.
        /// </summary>
        public void AddSimilarArtistRequest(ZString artistId,
                                            bool mix,
                                            ZString source,
                                            ZString realm)
        {
            AddQueuedRequest(similarArtistDbKey,
                             artistId,
                             (mix == true) ? mixlistType : playlistType,
                             (ZString) null, (ZString) null, (ZString) null,
                             source,
                             realm);
            workerContext.PostEvent(new ZMixMasterWorker.TrackRequestEvent());
        }

        /// <summary>
        /// Walks the pending rows in a fixed order (track, album, similar artist, similar track,
        /// playlist upload) and returns one request per usable row; it returns an empty list when
        /// nothing is pending. Each request carries a context copied from its row, so
        /// RequeueServiceRequest and RemoveServiceRequest can find that row again.
        /// </summary>
        public override ArrayList GenerateServiceRequests(IZMixMasterPolicy policy)
        {
            ArrayList requests = new ArrayList();
            ArrayList record = PendingRequests(trackRequestDbKey);
            foreach (ZMixMasterRequest.Task task in record) {
                if (task.mObj != null) {
                    UserRequestServiceContext context =
                        new UserRequestServiceContext(trackRequestDbKey,
                                                      task.mObj,
                                                      task.mValue,
                                                      task.mRecommendationType,
                                                      task.mRecommender,
                                                      task.mSource,
                                                      task.mRealm);

                    // GetTrack type isn't for metadata (title, artist, album file info).
                    // This is for getting the actual music file.
                    ZMMServiceXMLRequest req = new ZMMServiceXMLRequest(MixMasterServiceRequests.kGetTrack,
                                                                        task.mObj.UrlEncode().ToString(),
                                                                        task.mSource,
                                                                        policy.ServiceForRealm(task.mRealm),
                                                                        context);

                    // A row touched within the last 30 seconds counts as fresh. For example, if
                    // mTouched is 1000, a current time of 1020 gives 1030 > 1020 (fresh), while
                    // 1031 is stale. Fresh track rows prompt and force only when they have no
                    // value; stale rows are forced only if the policy asks for it.
                    if ((task.mTouched + 30) > ZTime.Unix(DateTime.UtcNow)) {
                        if (task.mValue == null) {
                            req.AllowAuthPrompt = true;
                            req.Force = true;
                        }
                    }
                    else if (policy != null &&
                             policy.ShouldForceMixMasterConnections() == true)
                        req.Force = true;

                    requests.Add(req);
                }
            }

            record = PendingRequests(albumRequestDbKey);

            foreach (ZMixMasterRequest.Task task in record) {
                // Builds the query from whichever IDs are present. For example, obj "A1" with
                // value "T9" gives "?albumId=A1&trackId=T9". An obj starting with "trackID:" is
                // not sent as an album ID, so with value "T9" the query is "?trackId=T9", and with
                // no value it is empty.
                if (task.mObj != null || task.mValue != null) {
                    StringBuilder builder = new StringBuilder();
                    bool and = false;
                    if (task.mObj != null &&
                        task.mObj.StartsWith((ZString)"trackID:") == false) {
                        builder.Append("?albumId=");
                        builder.Append(task.mObj.UrlEncode().ToString());
                        and = true;
                    }

                    if (task.mValue != null) {
                        builder.Append((and == false) ? "?" : "&");
                        builder.Append("trackId=");
                        builder.Append(task.mValue.UrlEncode().ToString());
                    }

                    UserRequestServiceContext context =
                        new UserRequestServiceContext(albumRequestDbKey,
                                                      task.mObj,
                                                      task.mValue,
                                                      task.mRecommendationType,
                                                      task.mRecommender,
                                                      task.mSource,
                                                      task.mRealm);

                    ZMMServiceXMLRequest req = new ZMMServiceXMLRequest(MixMasterServiceRequests.kGetAlbum,
                                                                        builder.ToString(),
                                                                        task.mSource,
                                                                        policy.ServiceForRealm(task.mRealm),
                                                                        context);

                    // Unlike track rows, a fresh album row prompts for authentication and forces
                    // the connection whether or not it has a value.
                    if ((task.mTouched + 30) > ZTime.Unix(DateTime.UtcNow)) {
                        req.AllowAuthPrompt = true;
                        req.Force = true;
                    }
                    else if (policy != null &&
                             policy.ShouldForceMixMasterConnections() == true) {
                        req.Force = true;
                    }

                    requests.Add(req);
                }
            }

            record = PendingRequests(similarArtistDbKey);

            foreach (ZMixMasterRequest.Task task in record) {
                if (task.mObj != null) {
                    // The URL-encoded artist ID is followed by a count parameter of 100, and the
                    // combined string is the request argument.
                    string encodedObj = string.Format("{0}&count=100", task.mObj.UrlEncode());
                    UserRequestServiceContext context =
                        new UserRequestServiceContext(similarArtistDbKey,
                                                      task.mObj,
                                                      task.mValue,
                                                      task.mRecommendationType,
                                                      task.mRecommender,
                                                      task.mSource,
                                                      task.mRealm);

                    ZMMServiceXMLRequest req = new ZMMServiceXMLRequest(MixMasterServiceRequests.kGetPlaylistLikeArtist,
                                                                        encodedObj,
                                                                        task.mSource,
                                                                        policy.ServiceForRealm(task.mRealm),
                                                                        context);

                    if ((task.mTouched + 30) > ZTime.Unix(DateTime.UtcNow)) {
                        req.AllowAuthPrompt = true;
                        req.Force = true;
                    }
                    else if (policy != null &&
                             policy.ShouldForceMixMasterConnections() == true) {
                        req.Force = true;
                    }

                    requests.Add(req);
                }
            }

            record = PendingRequests(similarTracksDbKey);
            foreach (ZMixMasterRequest.Task task in record) {
                if (task.mObj != null) {
                    // Built the same way as the artist query: the encoded track ID followed by the
                    // count parameter of 100.
                    string encodedObj = string.Format("{0}&count=100", task.mObj.UrlEncode());

                    UserRequestServiceContext context =
                        new UserRequestServiceContext(similarTracksDbKey,
                                                      task.mObj,
                                                      task.mValue,
                                                      task.mRecommendationType,
                                                      task.mRecommender,
                                                      task.mSource,
                                                      task.mRealm);

                    ZMMServiceXMLRequest req = new ZMMServiceXMLRequest(MixMasterServiceRequests.kGetPlaylistLikeTrack,
                                                                        encodedObj,
                                                                        task.mSource,
                                                                        policy.ServiceForRealm(task.mRealm),
                                                                        context);

                    if ((task.mTouched + 30) > ZTime.Unix(DateTime.UtcNow)) {
                        req.AllowAuthPrompt = true;
                        req.Force = true;
                    }
                    else if (policy != null &&
                             policy.ShouldForceMixMasterConnections() == true) {
                        req.Force = true;
                    }

                    requests.Add(req);
                }
            }

            // Upload rows name a library playlist. Getting it with false does not create it, so a
            // name with no matching playlist yields no request for that row.
            record = PendingRequests(addPlaylistRequestDbKey);
            foreach (ZMixMasterRequest.Task task in record) {
                if (task.mObj != null) {
                    ZLibraryPlaylistMediaObject pl = ZPlaylistMediaImpl.Instance.GetPlaylist(task.mObj, false);
                    if (pl != null) {
                        ZString id = null;
                        ZMetaData md = pl.MetaData;
                        // The ID comes from the playlist's TrackID, which SavePlaylistInfo fills
                        // from an earlier upload response; when present, it is sent as the ID
                        // attribute.
                        if (md != null && md.TrackID != null) {
                            id = md.TrackID;
                        }
                        ZMixMaster.DebugInstance.Write("Building MakePlaylist info");
                        UserRequestServiceContext context =
                        new UserRequestServiceContext(addPlaylistRequestDbKey,
                                                      task.mObj,
                                                      task.mValue,
                                                      task.mRecommendationType,
                                                      task.mRecommender,
                                                      task.mSource,
                                                      task.mRealm);

                        StringBuilder playlistBuilder = new StringBuilder();
                        playlistBuilder.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");

                        // The playlist name goes through SecurityElement.Escape so that quotes,
                        // ampersands and angle brackets in the name become XML entities inside the
                        // attribute.
                        string tmp = string.Format("<zsi:Playlist xmlns:zsi=\"http://services.example/webservices/\" Name=\"{0}\" ",
                                                   SecurityElement.Escape(task.mObj.ToString()));
                        playlistBuilder.Append(tmp);
                        if (id != null) {
                            tmp = string.Format("ID=\"{0}\"", id.ToString());
                            playlistBuilder.Append(tmp);
                        }
                        playlistBuilder.Append(">");
                        playlistBuilder.Append("<zsi:TrackList>");
                        ZMixMaster.DebugInstance.Write("passed in mValue: {0}", task.mObj);

                        ZMediaList ml = pl.List;
                        IZListModelIterator iter = ml.GetIterator();
                        ZMixMaster.DebugInstance.Write("About to walk the iterator 2");
                        // Each library item with a TrackID becomes a Track element wrapping a Song
                        // element with that ID. Items without a TrackID, and null items, are left
                        // out of the upload.
                        while (iter.MoveNext()) {
                            ZMixMaster.DebugInstance.Write("item");
                            ZMediaObject obj = (ZMediaObject)iter.Current;
                            if (obj != null) {
                                ZMixMaster.DebugInstance.Write("item is not null");
                                ZMetaData md2 = obj.MetaData;
                                ZString id2 = md2.TrackID;
                                if (id2 != null) {
                                    ZMixMaster.DebugInstance.Write("TrackID is {0}", id2.ToString());
                                    playlistBuilder.Append("<zsi:Track>");
                                    string tmp2 = string.Format("<zsi:Song ID=\"{0}\" />", id2.ToString());
                                    playlistBuilder.Append(tmp2);
                                    playlistBuilder.Append("</zsi:Track>");
                                }
                            }
                            else {
                                ZMixMaster.DebugInstance.Write("Building MakePlaylist info 2");
                            }
                         }
                        playlistBuilder.Append("</zsi:TrackList>");
                        playlistBuilder.Append("</zsi:Playlist>");

                        // Upload requests get neither AllowAuthPrompt nor Force here, whatever the
                        // row's age or the policy.
                        ZMMServiceXMLRequest req =
                        new ZMMServiceXMLRequest(MixMasterServiceRequests.kUploadPlaylist,
                                                 playlistBuilder.ToString(),
                                                 task.mSource,
                                                 policy.ServiceForRealm(task.mRealm),
                                                 context);
                        requests.Add(req);
                    }
                }
                else {
                    // Reached when an upload row has no playlist name; such a row produces no
                    // request in this pass.
                    ZMixMaster.DebugInstance.Write("Couldn't find playlist");
                }
            }

            return requests;
        }

        /// <summary>
        /// Contexts of other types are ignored, so requests built elsewhere are not requeued here.
        /// Matching rows are found by type and obj only.
        /// </summary>
        public override void RequeueServiceRequest(ZMMServiceXMLRequest req)
        {
            UserRequestServiceContext info =
                req.Context() as UserRequestServiceContext;
            if (info != null)
                RequeuePendingRequests(info.mType, info.mObj);
        }

        /// <summary>
        /// Both steps run inside one database transaction. SaveRequestError reads title, artist and
        /// album from the still-pending row, so it must run before RemovePendingRequests deletes
        /// that row.
        /// </summary>
        public override void RemoveServiceRequest(ZMMServiceXMLRequest req,
                                                  ZMixMasterFailedRequest.Error errorType)
        {
            UserRequestServiceContext info =
                req.Context() as UserRequestServiceContext;
            if (info != null) {
                mDb.Begin();
                if (errorType != ZMixMasterFailedRequest.Error.NoError) {
                    SaveRequestError(errorType,
                                     ZResultCode.FAIL,
                                     info.mType, info.mObj, info.mRealm);
                }

                RemovePendingRequests(info.mType, info.mObj, info.mData);
                mDb.Commit();
            }
        }

        // We return false if the request does not belong to us
        public override bool HandleServiceResponse(ZAP.Service.ZServiceResponse response,
                                                   ZMMServiceXMLRequest req,
                                                   IZMixMasterPolicy policy,
                                                   out bool stopProcessing)
        {
            // Assigned before the try because the catch path returns true without calling base,
            // and an out parameter must be set on every return.
            stopProcessing = false;
            try {
                if (base.HandleServiceResponse(response, req, policy, out stopProcessing) == false) {
                    // This isn't a request we created or one that we know how to process,
                    // don't parse anything further
                    return false;
                }

                UserRequestServiceContext context =
                    req.Context() as UserRequestServiceContext;
                ZXMLNode xml = response.GetXml();

                // A missing XML body is treated as unavailable: the row is removed and a failure
                // recorded, and the method still reports false.
                if (xml == null) {
                    ZMixMaster.DebugInstance.Write("Received null xml node");
                    RemoveServiceRequest(req, ZMixMasterFailedRequest.Error.NotAvailable);
                    return false;
                }

                // NoError means the row is removed without a failure record; any other value is
                // saved as the failure reason.
                ZMixMasterFailedRequest.Error errorType =
                    ProcessUserRequestServiceResults(xml, context, policy);
                RemoveServiceRequest(req, errorType);
            }
            catch (UserRequestException ex) {
                ZMixMaster.DebugInstance.Write("Received UserRequestException: {0}",
                                               ex.ToString());
                RemoveServiceRequest(req, ZMixMasterFailedRequest.Error.NotAvailable);
            }

            return true;
        }

        /// <summary>
        /// Dispatches a response by its root element name and returns the error to record. Upload
        /// responses are checked first, by request type rather than by element name, and always
        /// report NoError.
        /// </summary>
        private ZMixMasterFailedRequest.Error
                    ProcessUserRequestServiceResults(ZXMLNode response,
                                                     UserRequestServiceContext context,
                                                     IZMixMasterPolicy policy)
        {
            ZMixMasterFailedRequest.Error errorType =
                    ZMixMasterFailedRequest.Error.NoError;

            if (context.mType == addPlaylistRequestDbKey) {
                SavePlaylistInfo(response, context.mObj);
                return errorType;
            }

            try {
                // A single-track response fails as NotAvailable only when ProcessTrackNode returns
                // null, for example when the Song child is missing or the XML cannot be parsed.
                if (response.Name == trackNodeName) {
                    ZMixMaster.DebugInstance.Write("Received track node");
                    ZMixMediaObject mediaObj =
                        ProcessTrackNode(response, context, null, null, policy);
                    if (mediaObj == null) {
                        ZMixMaster.DebugInstance.Write("Problem parsing track node");
                        errorType = ZMixMasterFailedRequest.Error.NotAvailable;
                    }
                }
                else if (response.Name == albumNodeName) {
                    ZMixMaster.DebugInstance.Write("Received album node");
                    errorType = ProcessAlbumNode(response, context, policy);
                }
                else if ((response.Name == tracksNodeName) ||
                         (response.Name == artistNodeName)) {
                    ZXMLNode tracks;
                    if (response.Name == artistNodeName) {
                        tracks = response.Child;
                    }
                    else if (response.Name == albumNodeName) {
                        tracks = response.FindChild(tracksNodeName);
                    }
                    else {
                        tracks = response;
                    }

                    if (tracks != null) {
                        for (ZXMLNode child = tracks.Child;
                             child != null;
                             child = child.Next) {
                            if (child.Name == trackNodeName) {
                                ZMixMaster.DebugInstance.Write("Received track node");
                                ProcessTrackNode(child, context, null, null, policy);
                            }
                        }
                    }
                }
                else if (response.Name == playlistNodeName) {
                    ZMixMaster.DebugInstance.Write("Received playlist node");
                    errorType = ProcessPlaylistNode(response, context, policy);
                }
                else {
                    ZMixMaster.DebugInstance.Write("Unexpected xml node name: {0}",
                                                   response.Name);
                    errorType = ZMixMasterFailedRequest.Error.NotAvailable;
                }
            }
            catch (ZMixMasterWorker.MixMasterWorkerException wex) {
                ZMixMaster.DebugInstance.Write("Received MixMasterWorkerException: {0}",
                                               wex.ToString());
                throw new UserRequestException(
                   string.Format("Received MixMasterWorkerException: {0}", wex.ToString()));
            }
            catch (ZMixMasterException mmex) {
                ZMixMaster.DebugInstance.Write("Received ZMixMasterException: {0}",
                                               mmex.ToString());
                throw new UserRequestException(
                   string.Format("Received ZMixMasterException: {0}", mmex.ToString()));
            }

            return errorType;
        }

        /// <summary>
        /// Returns the media object for one Track element: an existing object, a newly added one,
        /// or null when the XML cannot be used or the mixlist policy declines it. A non-null result
        /// is what ProcessAlbumNode and ProcessPlaylistNode count as a usable track.
        /// </summary>
        private ZMixMediaObject ProcessTrackNode(ZXMLNode track,
                                                 UserRequestServiceContext context,
                                                 ZString mixListName,
                                                 ZString albumArtUri,
                                                 IZMixMasterPolicy policy)
        {
            // Get song info
            ZXMLNode song = track.FindChild(songNodeName);
            if (song == null) {
                ZMixMaster.DebugInstance.Write("Missing Song node");
                return null;
            }

            ZString id = song.GetAttributeValue("ID");

            // Only similar-artist or similar-track rows whose value is "mix" build a mixlist,
            // which skips promotion and immediate download below.
            bool createMixlist = false;
            if (context != null) {
                if (context.mType.Equals(similarArtistDbKey) ||
                    context.mType.Equals(similarTracksDbKey)) {
                    if (context.mData != null &&
                        context.mData.Equals(mixlistType)) {
                        createMixlist = true;
                    }
                }
            }

            // Check if it already exists, and create it if not
            ZMixMediaObject mediaObj = ZMixMediaObject.Lookup(id);
            if (mediaObj != null) {
                ZMixMaster.DebugInstance.Write("Media object exists in db uri: {0}",
                                               mediaObj.URI);
                // An existing object found by Song ID is returned as is; for non-mix requests it
                // is promoted first.
                if (createMixlist == false) {
                    // Don't auto-add to OnDeck list, just download it and
                    // store in the database
                    mediaObj.Promote();
                }
                return mediaObj;
            }

            // Chooses the source tag stored on the new object. It stays user-requested unless a
            // track or album row carries a recommendation type other than None, or a similar row
            // is a mix; both of those cases mark it automatic.
            ZString mixmasterSource = ZMixMediaObject.userRequestedMixMaster;
            ZMixMetaData.RecommendType recommendType = ZMixMetaData.RecommendType.None;
            ZString recommender = null;
            if (context != null) {
                if (context.mType.Equals(trackRequestDbKey) ||
                    context.mType.Equals(albumRequestDbKey)) {
                    recommendType = context.mRecommendationType;
                    recommender = context.mRecommender;
                    if (recommendType != ZMixMetaData.RecommendType.None) {
                        mixmasterSource = ZMixMediaObject.automaticMixMaster;
                    }
                }
                else if (context.mType.Equals(similarArtistDbKey) ||
                         context.mType.Equals(similarTracksDbKey)) {
                    if (context.mData != null) {
                        ZString playlistType = context.mData;
                        if (playlistType.Equals(mixlistType)) {
                            mixmasterSource = ZMixMediaObject.automaticMixMaster;
                        }
                    }
                }
            }

            // albumArtUri is non-null only when called from ProcessAlbumNode, which reads it from
            // the album's AlbumArt and Image elements.
            mediaObj = ZMixMediaObject.CreateFromXML(track,
                                                     mixmasterSource,
                                                     albumArtUri);
            if (mediaObj == null) {
                ZMixMaster.DebugInstance.Write("Couldn't parse xml");
                return null;
            }

            ZMixMetaData mixMeta = (ZMixMetaData)mediaObj.MetaData;
            if (recommendType != ZMixMetaData.RecommendType.None) {
                mixMeta.RecommendationType = recommendType;
                mixMeta.Recommender = recommender;
            }

            // Set the mixlist name and determine if it should be added to
            // the mixlist
            if (createMixlist == true && mixListName != null) {
                mixMeta.MixListName = mixListName;
                bool addToList = policy.ShouldAddToMixList(mediaObj);
                if (addToList == false) {
                    return null;
                }
            }

            // Generate a local URI for this media object
            ZString localURI = mediaObj.GenerateLocalURI();
            if (localURI == null) {
                ZMixMaster.DebugInstance.Write("null local uri");
                return null;
            }

            // Check if an object with the local uri already exists
            ZMixMediaObject tmp = ZMixMediaObject.LookupByURI(localURI);
            if (tmp != null) {
                ZMixMaster.DebugInstance.Write(
                "Media object exists in db, found by local uri: {0}",
                 localURI);
                return tmp;
            }

            // Check if an object with this remote uri already exists
            tmp = ZMixMediaObject.LookupByURI(mediaObj.URI);
            if (tmp != null) {
                ZMixMaster.DebugInstance.Write(
                    "Media object exists in db, found by remote uri: {0}",
                    mediaObj.URI);
                return tmp;
            }

            // The realm is stored as the object's ServiceURI before Add persists it. Mixlist
            // tracks are added without being downloaded here.
            mediaObj.ServiceURI = context.mRealm;
            mediaObj.Add();

            if (createMixlist == false) {
                ZMixMasterWorker.DownloadMediaObject(mediaObj, context.mSource);
            }
            return mediaObj;
        }

        /// <summary>
        /// Builds a mixlist or library playlist from a playlist response and returns EmptyContainer
        /// when no track is usable. Without a Name attribute the name falls back to "Like &lt;song
        /// title&gt;", then "Like &lt;artist Name&gt;", then "Playlist N"; for example, a Song
        /// whose Title is "Blue" gives "Like Blue". The name is chosen before the type check, so a
        /// rejected response can still use up a playlistCount number.
        /// </summary>
        private ZMixMasterFailedRequest.Error
            ProcessPlaylistNode(ZXMLNode playlistNode,
                                UserRequestServiceContext context,
                                IZMixMasterPolicy policy)
        {
            ZMixMasterFailedRequest.Error errorType =
                    ZMixMasterFailedRequest.Error.NoError;

            ZString name = playlistNode.GetAttributeValue("Name");
            if (name == null) {
                // No name for the playlist, check for song name
                ZXMLNode song = playlistNode.FindChild(songNodeName);
                if (song != null) {
                    ZXMLNode title = song.FindChild(titleNodeName);
                    if (title != null) {
                        name = ZString.Format("Like {0}",
                                              title.Value);
                    }
                }

                if (name == null && song != null) {
                    // Check for an artist name
                    ZXMLNode artist = song.FindChild(artistNodeName);
                    if (artist != null) {
                        ZString artistName = artist.GetAttributeValue("Name");
                        if (artistName != null) {
                            name = ZString.Format("Like {0}",
                                                  artistName);
                        }
                    }
                }

                if (name == null) {
                    name = ZString.Format("Playlist {0}",
                                          playlistCount++);
                }
            }

            // Only similar-artist and similar-track rows may produce playlists. Others throw
            // ZMixMasterException, which the caller turns into a NotAvailable removal.
            if ((context.mType.Equals(similarArtistDbKey) ||
                 context.mType.Equals(similarTracksDbKey)) == false) {
                throw new ZMixMasterException(
                    string.Format("Playlist created from unknown action: {0}",
                                  context.mType));
            }


            // Track elements are read from a Tracklist child when there is one, otherwise directly
            // from the playlist element.
            ZXMLNode tracks = playlistNode.FindChild(tracksNodeName);
            if (tracks == null) {
                tracks = playlistNode;
            }

            ZMediaList pendingDownload = new ZMediaList();
            ZXMLNode con = tracks.Child;
            // Each call to ZMediaLibrary Begin is matched by Commit in the finally block, so the
            // library transaction is closed even when track processing throws.
            try {
                // Use this to protect against deleted temp data
                ZMediaLibrary.Instance.Begin();

                for (; con != null; con = con.Next) {
                    if (con.Name == trackNodeName) {
                        ZMixMaster.DebugInstance.Write("Received track node");
                        // The name is passed only for mix rows, which makes ProcessTrackNode apply
                        // the mixlist name and the policy check; playlist rows pass null.
                        ZMixMediaObject mediaObj =
                            ProcessTrackNode(con, context,
                                             (context.mData.Equals(mixlistType) == true) ? name : null,
                                             null, policy);
                        if (mediaObj != null) {
                            pendingDownload.Add(mediaObj);
                        }
                    }
                }

                ZMediaObject tracklist = null;
                // The mixlist or playlist is fetched by name and created if missing, then its
                // contents are replaced and persisted. When no track is usable, no list is created
                // or changed and the error is EmptyContainer.
                if (pendingDownload.Count > 0) {
                    ZMediaList intoList = null;

                    if (context.mData.Equals(mixlistType)) {
                        ZMixlistMediaObject mix = ZMixlistMediaImpl.Instance.GetMixlist(name, true);
                        tracklist = mix;
                        intoList = mix.FullList;
                    }

                    else if (context.mData.Equals(playlistType)) {
                        ZLibraryPlaylistMediaObject pl = ZPlaylistMediaImpl.Instance.GetPlaylist(name, true);
                        tracklist = pl;
                        intoList = pl.FullList;
                    }

                    // clear the old collection so that we do not make a duplicates!
                    intoList.Clear();
                    // Add the tracks and persist the playlist/mixlist
                    intoList.Add(pendingDownload);
                    ZMediaObject tmp;
                    tracklist.Persist(out tmp);

                    // If this is a mixlist, we need to store the data and mix so
                    // the Music button will display it
                    if (context != null) {
                        if (context.mType.Equals(similarArtistDbKey) ||
                            context.mType.Equals(similarTracksDbKey)) {
                            if (context.mData != null &&
                                context.mData.Equals(mixlistType)) {
                                ZMixlistMediaObject mix = tracklist as ZMixlistMediaObject;
                                workerContext.PostEvent(new ZMixMasterWorker.MixEvent(mix, true, context.mSource));
                            }
                        }
                    }

                }
                else {
                    errorType = ZMixMasterFailedRequest.Error.EmptyContainer;
                }
            }
            finally {
                ZMediaLibrary.Instance.Commit();
            }
            return errorType;
        }

        /// <summary>
        /// Passes the album art URI, if the AlbumArt element has an Image child, to each Track
        /// element. The collected list is used only to count usable tracks, and zero gives
        /// EmptyContainer.
        /// </summary>
        private ZMixMasterFailedRequest.Error
            ProcessAlbumNode(ZXMLNode albumNode,
                             UserRequestServiceContext context,
                             IZMixMasterPolicy policy)
        {
            ZMixMasterFailedRequest.Error errorType =
                  ZMixMasterFailedRequest.Error.NoError;

            ZString albumArtUri = null;
            ZXMLNode albumArtNode = albumNode.FindChild(albumArtNodeName);
            if (albumArtNode != null) {
                ZXMLNode uri = albumArtNode.FindChild(imageNodeName);
                if (uri != null) {
                    albumArtUri = uri.Value;
                }
            }

            ZXMLNode tracks = albumNode.FindChild(tracksNodeName);
            ZMediaList pendingDownload = new ZMediaList();
            if (tracks != null) {
                for (ZXMLNode child = tracks.Child;
                     child != null;
                     child = child.Next) {
                    if (child.Name == trackNodeName) {
                        ZMixMaster.DebugInstance.Write("Received track node");
                        ZMixMediaObject mediaObj =
                            ProcessTrackNode(child, context, null, albumArtUri, policy);
                        if (mediaObj != null) {
                            pendingDownload.Add(mediaObj);
                        }
                    }
                }
            }

            if (pendingDownload.Count == 0) {
                errorType = ZMixMasterFailedRequest.Error.EmptyContainer;
            }

            return errorType;
        }

        /// <summary>
        /// Stores the ID returned for an uploaded playlist in the playlist's TrackID field, so the
        /// next upload of the same name sends it as the ID attribute. It returns without change if
        /// the root is not a Playlist element, has no ID, or no playlist has that name.
        /// </summary>
        private void SavePlaylistInfo(ZXMLNode playlistNode, ZString playlistName)
        {
            if (playlistNode.Name != playlistNodeName) {
                ZMixMaster.DebugInstance.Write("Not a playlist node: {0}",
                                               playlistNode.Name);
                return;
            }
            ZString id = playlistNode.GetAttributeValue("ID");
            if (id == null) {
                ZMixMaster.DebugInstance.Write("NULL playlist ID");
                return;
            }
            ZMediaObject md = ZPlaylistMediaImpl.Instance.GetPlaylist(playlistName, false);
            if (md == null) {
                ZMixMaster.DebugInstance.Write("missing playlist");
                return;
            }
            ZMetaData data = md.MetaData;
            data.TrackID = id;
            md.Update(ZMetaData.TrackIDField);
        }

        /// <summary>
        /// Reads the first pending row for this type and obj, maps the type to a failure category
        /// and records it. The statement is disposed on both branches, and nothing is recorded when
        /// no row matches or the type is the upload key, which maps to UnknownRequest.
        /// </summary>
        private void SaveRequestError(ZMixMasterFailedRequest.Error errorType,
                                      ZResultCode resultCode,
                                      ZString type,
                                      ZString obj,
                                      ZString realm)
        {
            // get the title, artist and cookie and save it with the failed request
            SQLiteStatement stmt =
                mDb.Prepare(ZString.Create("SELECT type, obj, value, title, artist, album " +
                                       "FROM request WHERE type = ? AND obj = ? " +
                                       "AND pending = 1 LIMIT 1"));
            stmt.BindText(0, type);
            stmt.BindText(1, obj);

            if (stmt.Step() == true) {
                // The columns are read in the order of the SELECT list: type, obj, value, title,
                // artist, album.
                int resultCol = 0;
                ZString typeResult = stmt.ColumnValueText(resultCol++);
                ZString objResult = stmt.ColumnValueText(resultCol++);
                ZString value = stmt.ColumnValueText(resultCol++);
                ZString titleResult = stmt.ColumnValueText(resultCol++);
                ZString artistResult = stmt.ColumnValueText(resultCol++);
                ZString albumResult = stmt.ColumnValueText(resultCol++);
                stmt.Dispose();
                stmt = null;

                ZMixMasterFailedRequest.RequestType failedType =
                    ZMixMasterFailedRequest.RequestType.UnknownRequest;
                if (type == trackRequestDbKey) {
                    failedType = ZMixMasterFailedRequest.RequestType.TrackRequest;
                }
                else if (type == albumRequestDbKey) {
                    failedType = ZMixMasterFailedRequest.RequestType.AlbumRequest;
                }
                else if (type == similarArtistDbKey ||
                         type == similarTracksDbKey) {
                    failedType = ZMixMasterFailedRequest.RequestType.MixListRequest;
                }

                if (failedType != ZMixMasterFailedRequest.RequestType.UnknownRequest) {
                    ZMixMasterFailedRequest.AddFailure(failedType,
                                                       errorType,
                                                       resultCode,
                                                       titleResult, artistResult, albumResult,
                                                       typeResult, objResult, value, realm);
                }
            }
            else {
                stmt.Dispose();
                stmt = null;
            }
        }

        /// <summary>
        /// Copies one queued row into each outgoing request. mType chooses the response handler,
        /// and mType with mObj finds the row again; mData holds "mix"/"playlist" for similar rows
        /// and the track ID for album rows.
        /// </summary>
        internal class UserRequestServiceContext
        {
            public UserRequestServiceContext(ZString type,
                                             ZString obj,
                                             ZString data,
                                             ZMixMetaData.RecommendType recommendationType,
                                             ZString recommender,
                                             ZString source,
                                             ZString realm)
            {
                mType = type;
                mObj = obj;
                mData = data;
                mRecommendationType = recommendationType;
                mRecommender = recommender;
                mSource = source;
                mRealm = realm;
            }

            public ZString mType;
            public ZString mObj;
            public ZString mData;
            public ZMixMetaData.RecommendType mRecommendationType;
            public ZString mRecommender;
            // Overrides global source (if not-null)
            public ZString mSource;
            /// <summary>
            /// Used to pick the service for the request, then stored as the ServiceURI of new media
            /// objects and in failure records.
            /// </summary>
            public ZString mRealm;
        };

        /// <summary>
        /// Raised only from ProcessUserRequestServiceResults, and caught in HandleServiceResponse,
        /// where it ends the request as NotAvailable.
        /// </summary>
        internal class UserRequestException : ZException
        {
            public UserRequestException(string errorMessage)
                : base(errorMessage)
            {
            }
        };

        /// <summary>
        /// Set once by the constructor and used only to post worker events.
        /// </summary>
        private ZContext workerContext;
    };
    #endregion
}
