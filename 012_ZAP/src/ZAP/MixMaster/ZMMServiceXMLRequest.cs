using System;
using System.Text;
using ZAP.Core;


namespace ZAP.MixMaster
{
    public class ZMMServiceXMLRequest
    {
        /// <summary>
        /// The request name as passed in; GenerateFullRequest compares it against the request
        /// constants to choose the URL shape.
        /// </summary>
        private ZString baseRequest;
        private ZString request;

        private string mRequestSpecifics;
        private ZXMLNode response;

        private object mContext = null;
        private Exception mException = null;
        private ZString mFullRequest = null;
        private string mPOSTData = null;
        private string mError = null;
        private ZString mSource;

        private bool mForce = false;
        private bool mAllowAuthPrompt = false;

        public bool AllowAuthPrompt
        {
            get { return mAllowAuthPrompt; }
            set { mAllowAuthPrompt = value; }
        }

        public bool Force
        {
            get { return mForce; }
            set { mForce = value; }
        }


        /// <summary>
        /// Constructing this class auto makes the full request.
        /// </summary>        
        public ZMMServiceXMLRequest(ZString reqBase, string requestSpecifics, ZString source, ZString realm, object context)
        {
            baseRequest = reqBase;

            // reqBase must not be null, because Equals is called on it here.
            if (baseRequest.Equals(MixMasterServiceRequests.kServiceRequest))
            {
                request = baseRequest; // this is a full URL request already
            }
            else
            {
                request = ZString.Format("svc://{0}/{1}", realm, baseRequest);
            }

            mContext = context;
            mRequestSpecifics = requestSpecifics;
            mSource = source;

            // Runs last so that request, mRequestSpecifics and mSource are all set before the URL
            // is assembled.
            GenerateFullRequest();
        }

        /// <summary>
        /// Example: for the track kind with specifics "42" and source "s", the result is request +
        /// "?trackId=42&amp;src=s". Every branch except the two upload kinds calls ToString on
        /// mRequestSpecifics, so it must be non-null for those kinds.
        /// </summary>
        private void GenerateFullRequest()
        {
            StringBuilder requestString = new StringBuilder(); // base + specifics
            // Set only by branches that follow request with added text; the src parameter is then
            // joined with "&" instead of "?".
            bool addMixSource = false;

            // Determine what type of request this is (if any), and set request to the URI, and query twords as well
            if (baseRequest.Equals(MixMasterServiceRequests.kGetTrack))
            {
                requestString.Append(request.ToString());
                requestString.Append("?trackId=");
                requestString.Append(mRequestSpecifics.ToString());
                addMixSource = true;
            }
            else if (baseRequest.Equals(MixMasterServiceRequests.kGetAlbum))
            {
                requestString.Append(request.ToString());
                // Specifics are appended with no separator or key, so they must carry their own
                // path or query text.
                requestString.Append(mRequestSpecifics.ToString());
                addMixSource = true;
            }
            else if (baseRequest.Equals(MixMasterServiceRequests.kGetPlaylistLikeArtist))
            {
                requestString.Append(request.ToString());
                requestString.Append("?artistId=");
                requestString.Append(mRequestSpecifics.ToString());
                addMixSource = true;
            }
            else if (baseRequest.Equals(MixMasterServiceRequests.kGetPlaylistLikeTrack))
            {
                requestString.Append(request.ToString());
                requestString.Append("?trackId=");
                requestString.Append(mRequestSpecifics.ToString());
                addMixSource = true;
            }
            else if (baseRequest.Equals(MixMasterServiceRequests.kUploadRatings))
            {
                // no query
                requestString.Append(request.ToString());
                // The upload kinds send the specifics as the POST body and leave the URL bare, so
                // a source becomes "?src=...".
                mPOSTData = mRequestSpecifics;
            }
            else if (baseRequest.Equals(MixMasterServiceRequests.kUploadPlaylist))
            {
                // no query
                requestString.Append(request.ToString());
                mPOSTData = mRequestSpecifics;
            }
            else if (baseRequest.Equals(MixMasterServiceRequests.kDownloadRatings))
            {
                requestString.Append(request.ToString());
                requestString.Append("?");
                // Here the specifics are a preformed query string placed after "?".
                requestString.Append(mRequestSpecifics.ToString());
                addMixSource = true;
            }
            else if (baseRequest.Equals(MixMasterServiceRequests.kGetImage))
            {
                requestString.Append(request.ToString());
                requestString.Append("?id=");
                requestString.Append(mRequestSpecifics.ToString());
                addMixSource = true;
            }
            else if (baseRequest.Equals(MixMasterServiceRequests.kServiceRequest))
            {
                // For the full-URL kind the specifics are the whole URL, and request does not
                // appear in the text.
                requestString.Append(mRequestSpecifics.ToString());
            }

            // If no branch matched, the builder is still empty at this point, so the URL is either
            // "?src=..." or an empty string.
            if (mSource != null)
            {
                requestString.Append(addMixSource ? "&" : "?");
                requestString.Append("src=");
                requestString.Append(mSource.ToString());
            }

            mFullRequest = (ZString)requestString.ToString();
        }

        public ZXMLNode Response()
        {
            return response;
        }

        public string GetURL()
        {
            // Returns the URL built once in the constructor; changing fields later does not
            // rebuild it.
            return (string)mFullRequest;
        }

        public object Context()
        {
            return mContext;
        }

        public void SetResponse(ZXMLNode doc)
        {
            response = doc;
        }

        public void SetException(Exception e)
        {
            mException = e;
        }

        public void SetError(string error)
        {
            mError = error;
        }

        public string GetError()
        {
            return mError;
        }

        public Exception GetException()
        {
            return mException;
        }

        /// <summary>
        /// Replaces any body set by the upload branches; passing null makes HasPOSTData return
        /// false.
        /// </summary>
        public void SetPOSTdata(string toBeDefined)
        {
            mPOSTData = toBeDefined;
        }

        /// <summary>
        /// After construction this is true only for the two upload kinds with non-null specifics;
        /// otherwise it becomes true only after SetPOSTdata is given a non-null value.
        /// </summary>
        public bool HasPOSTData()
        {
            return (mPOSTData != null);
        }

        public string GetPOSTData()
        {
            return mPOSTData;
        }
    }
}
