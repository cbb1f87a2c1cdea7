/*
 * Queues rating downloads and rating changes as rows in the pending-request database and turns
 * them into XML service requests. AddGetRatingsRequest and AddRatingChange write rows and post a
 * worker event, and AddRatingChange also writes the new values to ZRatingStore at once. Later the
 * base PerformRequest calls GenerateServiceRequests, which builds one download request per queued
 * download row and a single upload request that carries every pending track, artist and album
 * change. Each response goes through HandleServiceResponse: the base class deals with error codes,
 * a download response is then walked node by node into ZRatingStore, and the rows behind the
 * request are removed. Requeue and remove act on the context's type key, and for an upload the
 * track key stands for all three kinds.
 */
namespace ZAP.MixMaster
{
    using System;
    using System.Text;
    using System.IO;
    using System.Collections;
    using ZAP.Core;
    using ZAP.MediaUtils;
    using ZAP.Ratings;
    using ZAP.Service;

    internal sealed class ZMixMasterRatingRequest :
        MMXMLServiceRequest
    {
        /// <summary>
        /// Request-type keys stored in the type column. The track, artist and album keys have to
        /// match the keys AddRatingChange builds, or GenerateServiceRequests never finds those
        /// changes.
        /// </summary>
        static readonly ZString getRatingsDbKey = new ZString("Rating:GetRatingsRequest");
        static readonly ZString trackRatingDbKey = new ZString("Rating:Track");
        static readonly ZString artistRatingDbKey = new ZString("Rating:Artist");
        static readonly ZString albumRatingDbKey = new ZString("Rating:Album");
        /// <summary>
        /// Element names looked for in a download response.
        /// </summary>
        static readonly ZString ratingsNodeName = new ZString("zsi:Ratings");
        static readonly ZString trackNodeName = new ZString("zsi:Track");
        static readonly ZString artistNodeName = new ZString("zsi:Artist");
        static readonly ZString albumNodeName = new ZString("zsi:Album");
        /// <summary>
        /// Property names under which ZRatingStore keys ratings, one for each kind of item.
        /// </summary>
        static readonly ZString trackIDProperty = new ZString("trackID");
        static readonly ZString artistIDProperty = new ZString("artistID");
        static readonly ZString albumIDProperty = new ZString("albumID");

        /// <summary>
        /// Worker context that receives the events posted after queuing and after a download
        /// response has been processed.
        /// </summary>
        private ZContext workerContext = null;

        internal
        ZMixMasterRatingRequest(ZContext context) {
            workerContext = context;
        }

        /// <summary>
        /// Sums the rows queued under all four rating keys. Count(type) filters only by type, so
        /// rows already taken as pending are included.
        /// </summary>
        public override int Count() {
            return (Count(trackRatingDbKey) + Count(artistRatingDbKey) + Count(albumRatingDbKey) + Count(getRatingsDbKey));
        }


        /// <summary>
        /// Download ratings for this device.
        /// 
        /// @zdoc
        /// </summary>
        /// <param name="incremental">Denotes whether the request is for all ratings, or 
        /// only ones since the last poll (incremental).</param>
        public
        void AddGetRatingsRequest(bool incremental) {
            ZString incrementalStr;

            if (incremental)
                incrementalStr = ZString.Create("incremental=true");
            else
                incrementalStr = ZString.Create("incremental=false");

            // The incremental flag travels as the row's obj. GenerateServiceRequests later sends
            // that string, e.g. incremental=true, as the download request's payload.
            AddQueuedRequest(getRatingsDbKey, incrementalStr, null, null, null);

            // Wakes the worker so that the queued download gets performed.
            workerContext.PostEvent(new ZMixMasterWorker.GetRatingsEvent());
        }


        /// <summary>
        /// Store new ratings for a track, artist and album in the rating store and queue items to
        /// upload them.
        /// 
        /// @zdoc
        /// </summary>
        /// <param name="metaData">Metadata of the rated item</param>
        /// <param name="trackRating">Internal rating value of the track</param>
        /// <param name="artistRating">Internal rating value of the artist</param>
        /// <param name="albumRating">Internal rating value of the album</param>
        public
        void AddRatingChange(ZMetaData metaData, int trackRating, int artistRating, int albumRating) {
            // Null metadata is rejected before any store or queue change is made.
            if (metaData == null) {
                throw new ZMixMasterWorker.MixMasterWorkerException("null ZMetaData object");
            }

            // Each of the three parts is handled on its own. A rating of 65535 or a missing ID
            // skips that part, so a call can update only the album, for example. For each part
            // that is kept, the local store is written first and then an upload row is queued with
            // the rating as text.
            if (trackRating != 65535 && metaData.TrackID != null) {
                // The type key is built from the rating type's name. It must equal
                // trackRatingDbKey (and likewise for artist and album), or the queued change is
                // never picked up for upload.
                ZString type = ZString.Format("Rating:{0}", ZRatingManager.RatingType.Track);
                ZString value = ZString.Format("{0}", trackRating);
                ZRatingStore.SetRating(trackIDProperty, metaData.TrackID, trackRating);
                AddQueuedRequest(type, metaData.TrackID, value, null, null);
            }

            if (artistRating != 65535 && metaData.ArtistID != null) {
                ZString type = ZString.Format("Rating:{0}", ZRatingManager.RatingType.Artist);
                ZString value = ZString.Format("{0}", artistRating);
                ZRatingStore.SetRating(artistIDProperty, metaData.ArtistID, artistRating);
                AddQueuedRequest(type, metaData.ArtistID, value, null, null);
            }

            if (albumRating != 65535 && metaData.AlbumID != null) {
                ZString type = ZString.Format("Rating:{0}", ZRatingManager.RatingType.Album);
                ZString value = ZString.Format("{0}", albumRating);
                ZRatingStore.SetRating(albumIDProperty, metaData.AlbumID, albumRating);
                AddQueuedRequest(type, metaData.AlbumID, value, null, null);
            }

            // The event is posted even when all three parts were skipped.
            workerContext.PostEvent(new ZMixMasterWorker.RatingsChangedEvent());
        }


        /// <summary>
        /// The ratings of an item as the device's rating store keeps them (internal scale), by its
        /// track, artist and album IDs; 0 where an ID is missing.
        /// </summary>
        public
        void GetRatings(ZMetaData metaData, out int trackRating, out int artistRating, out int albumRating) {
            // metaData must be non-null, because only missing IDs are covered with 0.
            trackRating = metaData.TrackID != null ? ZRatingStore.GetRating(trackIDProperty, metaData.TrackID) : 0;
            artistRating = metaData.ArtistID != null ? ZRatingStore.GetRating(artistIDProperty, metaData.ArtistID) : 0;
            albumRating = metaData.AlbumID != null ? ZRatingStore.GetRating(albumIDProperty, metaData.AlbumID) : 0;
        }


        /// <summary>
        /// Builds at most one request per queued download row plus one upload request. Calling
        /// PendingRequests marks the rows it returns as pending, and those marked rows are what
        /// RequeueServiceRequest and RemoveServiceRequest later act on.
        /// </summary>
        public override ArrayList GenerateServiceRequests(IZMixMasterPolicy policy) {
            ArrayList reqs = new ArrayList();

            /* ------------------------------------------------------------
             * Pull ALL pending rating changes from the database, generate a single
             * XML request for all of them.
             * ------------------------------------------------------------ */

            // 1 - get ratings requests
            ArrayList pendingRequests = PendingRequests(getRatingsDbKey);

            foreach (Task t in pendingRequests) {
                // The context keeps the download key so that response handling knows to parse
                // ratings. The row's realm selects the service through the policy.
                RatingsRequestServiceContext c = new RatingsRequestServiceContext(getRatingsDbKey, t.mObj, t.mValue, t.mRealm);
                ZMMServiceXMLRequest r = new ZMMServiceXMLRequest(MixMasterServiceRequests.kDownloadRatings, (string)t.mObj, null, policy.ServiceForRealm(t.mRealm), c);
                reqs.Add(r);
            }

            // 2 - upload ratings
            int count = 0;

            // Example: two pending track changes and one album change give one Ratings document
            // with two Track elements and one Album element. That makes count 3, and they are sent
            // as a single upload.
            StringBuilder r2 = new StringBuilder();
            r2.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            r2.Append("<zsi:Ratings xmlns:zsi=\"http://webservices.example/\">");

            int ratingValue = 0;

            pendingRequests = PendingRequests(trackRatingDbKey);
            foreach (Task t in pendingRequests) {
                // A value that does not parse is logged and then sent as the service form of 0,
                // not dropped.
                try {
                    ratingValue = Int32.Parse((string)t.mValue);
                }
                catch (Exception e) {
                    if (ZLog.LogPreflight(ZLog.ID.MixMaster_Verbose)) {
                        ZLog.Log(ZLog.ID.MixMaster_Verbose, String.Format("set track rating illegal value {0} e: {1}", t.mValue, e.ToString()));
                    }
                    ratingValue = 0;
                }

                // Stored values are on the internal scale, and they are converted to the service
                // scale only here, at upload time.
                int serviceRatingValue = ZRatingConverter.InternalToService(ratingValue);
                string storeRequest = String.Format("<zsi:Track ID=\"{0}\">{1}</zsi:Track>", t.mObj, serviceRatingValue);
                r2.Append(storeRequest);
                ++count;
            }

            pendingRequests = PendingRequests(artistRatingDbKey);
            foreach (Task t in pendingRequests) {
                try {
                    ratingValue = Int32.Parse((string)t.mValue);
                }
                catch (Exception e) {
                    if (ZLog.LogPreflight(ZLog.ID.MixMaster_Verbose)) {
                        ZLog.Log(ZLog.ID.MixMaster_Verbose, String.Format("set artist rating illegal value {0} e: {1}", t.mValue, e.ToString()));
                    }
                    ratingValue = 0;
                }

                int serviceRatingValue = ZRatingConverter.InternalToService(ratingValue);
                string storeRequest = String.Format("<zsi:Artist ID=\"{0}\">{1}</zsi:Artist>", t.mObj, serviceRatingValue);
                r2.Append(storeRequest);
                ++count;
            }

            pendingRequests = PendingRequests(albumRatingDbKey);
            foreach (Task t in pendingRequests) {
                try {
                    ratingValue = Int32.Parse((string)t.mValue);
                }
                catch (Exception e) {
                    if (ZLog.LogPreflight(ZLog.ID.MixMaster_Verbose)) {
                        ZLog.Log(ZLog.ID.MixMaster_Verbose, String.Format("set album rating illegal value {0} e: {1}", t.mValue, e.ToString()));
                    }
                    ratingValue = 0;
                }
                int serviceRatingValue = ZRatingConverter.InternalToService(ratingValue);
                string storeRequest = String.Format("<zsi:Album ID=\"{0}\">{1}</zsi:Album>", t.mObj, serviceRatingValue);
                r2.Append(storeRequest);
                ++count;
            }

            r2.Append("</zsi:Ratings>");

            // When there are no changes, the built document is discarded and no upload request is
            // made.
            if (count > 0) {
                // The upload is tagged with the track key alone. The requeue and remove handlers
                // treat that key as covering the track, artist and album rows together.
                RatingsRequestServiceContext c2 = new RatingsRequestServiceContext(trackRatingDbKey, null, null, null);
                ZMMServiceXMLRequest r4 = new ZMMServiceXMLRequest(MixMasterServiceRequests.kUploadRatings, r2.ToString(), null, policy.ServiceForRealm(null), c2);
                reqs.Add(r4);
            }

            return reqs;
        }


        /// <summary>
        /// Called on login-type errors and unexpected responses. It resets the pending flag on the
        /// rows behind the request so a later pass picks them up again. A missing or foreign
        /// context is ignored.
        /// </summary>
        public override void RequeueServiceRequest(ZMMServiceXMLRequest req) {
            RatingsRequestServiceContext c = req.Context() as RatingsRequestServiceContext;

            if (c == null)
                return;

            // For a download, this resets every pending download row, not only the row this
            // request came from.
            if (c.mType == getRatingsDbKey)
                RequeuePendingRequests(getRatingsDbKey);

            else if (c.mType == trackRatingDbKey) {
                RequeuePendingRequests(trackRatingDbKey);
                RequeuePendingRequests(artistRatingDbKey);
                RequeuePendingRequests(albumRatingDbKey);
            }
        }


        /// <summary>
        /// Deletes the pending rows behind the request. It runs on failure and also after a
        /// successful response.
        /// </summary>
        public override void RemoveServiceRequest(ZMMServiceXMLRequest req, ZMixMasterFailedRequest.Error errorType) {
            RatingsRequestServiceContext c = req.Context() as RatingsRequestServiceContext;

            if (c == null)
                return;

            if (c.mType == getRatingsDbKey)
                RemovePendingRequests(getRatingsDbKey);

            else if (c.mType == trackRatingDbKey) {
                RemovePendingRequests(trackRatingDbKey);
                RemovePendingRequests(artistRatingDbKey);
                RemovePendingRequests(albumRatingDbKey);
            }
        }


        /// <summary>
        /// Base handling runs first. On any error the base has already requeued or removed the
        /// rows, so this override just returns false.
        /// </summary>
        public override bool HandleServiceResponse(ZServiceResponse response, ZMMServiceXMLRequest req, IZMixMasterPolicy policy, out bool stopProcessing) {
            stopProcessing = false;

            // Default implementation takes care of generic error cases.
            if (!base.HandleServiceResponse(response, req, policy, out stopProcessing))
                // If there is an error, it is handled by the base implementation.
                return false;


            RatingsRequestServiceContext context = req.Context() as RatingsRequestServiceContext;
            ZXMLNode xml = response.GetXml();

            // A successful status that comes without an XML body counts as a failure, and the rows
            // are removed.
            if (xml == null) {
                ZMixMaster.DebugInstance.Write("Received null xml node");
                RemoveServiceRequest(req, ZMixMasterFailedRequest.Error.NotAvailable);
                return false;
            }

            // Upload responses carry nothing to read, so only downloads update the store.
            if (context.mType == getRatingsDbKey)
                ProcessGetRatingsServiceResults(xml, context);

            // Success removes every pending row of the request's type. So one completed download
            // clears all download rows marked in the same pass.
            RemoveServiceRequest(req, ZMixMasterFailedRequest.Error.NoError);
            return true;
        }


        // --------------------------------------------------
        // INTERNAL --------------------------------------------------

        private void ProcessGetRatingsServiceResults(ZXMLNode response, RatingsRequestServiceContext context) {
            // Walk the response, process any new ratings in the response.
            if (response.Name == ratingsNodeName) {
                // Children are visited in order through Child and Next, and unknown element names
                // are skipped. If the root is not Ratings, nothing is stored and no done event is
                // posted.
                ZXMLNode rating = response.Child;

                // each rating node
                while (rating != null) {
                    if (rating.Name == trackNodeName) {
                        ZMixMaster.DebugInstance.Write("Received track node");
                        ProcessRatingNode(rating, trackIDProperty, context);
                    }

                    else if (rating.Name == artistNodeName) {
                        ZMixMaster.DebugInstance.Write("Received artist node");
                        ProcessRatingNode(rating, artistIDProperty, context);
                    }

                    else if (rating.Name == albumNodeName) {
                        ZMixMaster.DebugInstance.Write("Received album node");
                        ProcessRatingNode(rating, albumIDProperty, context);
                    }

                    rating = rating.Next;
                }

                // Posted once after all nodes have been visited, even if none of them held a
                // rating.
                workerContext.PostEvent(new ZMixMasterWorker.GetRatingsDoneEvent());

            }
        }


        /// <summary>
        /// Reads the ID attribute and the element text, converts the service value to the internal
        /// scale and stores it under the given property. A value that fails to parse or convert is
        /// logged, and nothing is stored for it.
        /// </summary>
        private void ProcessRatingNode(ZXMLNode rating, ZString ratingProperty, RatingsRequestServiceContext context) {
            ZString ratingID = rating.GetAttributeValue(new ZString("ID"));
            bool validRating = false;
            int serviceRating = 0;

            try {
                serviceRating = ZRatingConverter.ServiceToInternal(Int32.Parse((string)rating.Value));
                validRating = true;
            }
            catch (Exception e) {
                if (ZLog.LogPreflight(ZLog.ID.MixMaster_Verbose)) {
                    ZLog.Log(ZLog.ID.MixMaster_Verbose, String.Format("Get ratings illegal value {0} e: {1}", rating.Value, e.ToString()));
                }
                serviceRating = ZRatingConverter.ServiceToInternal(0);
            }

            if (validRating) {
                ZRatingStore.SetRating(ratingProperty, ratingID, serviceRating);
            }
        }


        /// <summary>
        /// Tag carried on each ZMMServiceXMLRequest. mType picks how the request is handled, and
        /// mObj and mRealm come from the queued row; the upload context leaves them null.
        /// </summary>
        internal class RatingsRequestServiceContext
        {
            public readonly ZString mType;
            public readonly ZString mObj;
            public readonly ZString mData;
            public readonly ZString mRealm;

            public RatingsRequestServiceContext(ZString type, ZString obj, ZString data, ZString realm) {
                mType = type;
                mObj = obj;
                mData = data;
                mRealm = realm;
            }

        }


        internal class RatingRequestException :
            ZException
        {
            public
            RatingRequestException(string errorMessage) : base(errorMessage) { }
        }


    }
}
