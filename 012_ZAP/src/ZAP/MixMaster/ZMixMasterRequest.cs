/*
 * Base for requests kept as rows of a request table in the shared MixMaster database. Subclasses
 * queue rows with AddQueuedRequest and take them in a batch with PendingRequests, which sets
 * pending = 1 on every row of a type before reading them. Afterwards the batch is either deleted
 * with RemovePendingRequests or has its flag cleared with RequeuePendingRequests, so a later pass
 * sees it again. A static total row count is cached across all instances and is marked stale by
 * most of the add, remove and requeue calls.
 */
namespace ZAP.MixMaster
{
    using System.Collections;
    using ZAP.Core;
    using ZAP.Service;

    /// <summary>
    /// This class, and its subclasses, represent an MM request, be it a track play stat,
    /// track rating, fetching new cluster mappings, etc.
    /// 
    /// The base class is a database request, it handles operations on the pending_request
    /// database.
    /// </summary>
    internal abstract class ZMixMasterRequest
    {
        /// <summary>
        /// Database handle taken at construction from the ZMixMaster singleton, so
        /// ZMixMaster.Instance must be ready before any request is built.
        /// </summary>
        internal SQLiteDatabase mDb;

        internal
        ZMixMasterRequest() {
            mDb = ZMixMaster.Instance.Database();
        }


        public abstract void PerformRequest(IZMixMasterPolicy policy, out bool stopProcessing);
        public abstract int Count();


        /// <summary>
        /// Returns the cached total of all rows and runs the query only when the cache is stale. If
        /// the query yields no row, the previous value is kept.
        /// </summary>
        public static int CountOfAllRequests() {
            if (!mCachedCountIsValid) {
                SQLiteDatabase db = ZMixMaster.Instance.Database();
                SQLiteStatement requestStatement = db.Prepare("SELECT COUNT(*) FROM request");
                if (requestStatement.Step()) {
                    mCountOfAllRequests = requestStatement.ColumnValueInt(0);
                }
                requestStatement.Dispose();
                mCachedCountIsValid = true;
            }
            return mCountOfAllRequests;
        }

        /// <summary>
        /// Shared by every instance and subclass. The flag starts false, so the first call runs the
        /// query.
        /// </summary>
        private static int mCountOfAllRequests = 0;
        private static bool mCachedCountIsValid = false;

        internal
        void AddQueuedRequest(ZString type, ZString obj, ZString value, ZString title, ZString artist, ZString album, ZString source, ZString realm) {
            // The shorter overloads fill missing fields with nulls and RecommendType.None, and all
            // of them end in the ten-argument form.
            AddQueuedRequest(type, obj, value, title, artist, album, ZMixMetaData.RecommendType.None, null, source, realm);
        }

        internal 
        void AddQueuedRequest(ZString type, ZString obj, ZString value, ZString title, ZString artist, ZString album, ZMixMetaData.RecommendType recomendationType, ZString recommender, ZString source, ZString realm) {
            ZMixMasterPendingRequest.AddPending(
                type, obj, value, title, artist, album, recomendationType, recommender, source, realm
            );

            // Any new row makes the cached total stale.
            mCachedCountIsValid = false;
        }

        internal 
        void AddQueuedRequest(ZString type, ZString obj, ZString value, ZString source, ZString realm) {
            AddQueuedRequest(type, obj, value, null, null, null, ZMixMetaData.RecommendType.None, null, source, realm);
        }

        internal
        ArrayList PendingRequests(ZString type) {
            // Marks every row of the type as pending, including rows still pending from an earlier
            // pass. The batch read next is therefore exactly what later remove or requeue calls
            // act on.
            mDb.Exec("UPDATE request SET pending = 1 WHERE type = ?", type);

            // Returns the rows oldest first by touched. ABS makes a negative stored touched come
            // back positive in Task.mTouched.
            SQLiteStatement iRequestStmt = mDb.Prepare("SELECT ABS(touched), obj, value, recommendationType, recommender, source, realm FROM request WHERE type = ? AND pending = 1 ORDER BY touched ASC");
            iRequestStmt.BindText(0, type);
            
            ArrayList a = new ArrayList();

            while (iRequestStmt.Step()) {
                // Columns are read by position in select order, so the index counter must follow
                // the column list.
                int i = 0;
                long touched = iRequestStmt.ColumnValueLong(i++);
                ZString obj = iRequestStmt.ColumnValueText(i++);
                ZString val = iRequestStmt.ColumnValueText(i++);
                ZMixMetaData.RecommendType recommendationType = (ZMixMetaData.RecommendType)iRequestStmt.ColumnValueInt(i++);
                ZString recommender = iRequestStmt.ColumnValueText(i++);
                ZString source = iRequestStmt.ColumnValueText(i++);
                ZString realm = iRequestStmt.ColumnValueText(i++);

                a.Add(new Task(touched, obj, val, recommendationType, recommender, source, realm));
            }

            iRequestStmt.Dispose();
            iRequestStmt = null;

            return a;
        }

        internal
        void RemovePendingRequests(ZString type) {
            // Single quotes are doubled because the type is placed into the SQL text as a quoted
            // literal, e.g. O'x becomes 'O''x'.
            string escapedType = (type == null) ? null : ((string)type).Replace("'", "''");
            ZString s = ZString.Format("SELECT rowid FROM request WHERE type = '{0}' AND pending = 1", escapedType);
            ZMixMasterPendingRequest.RemovePendingRequests(s);

            mCachedCountIsValid = false;
        }

        internal
        void RequeuePendingRequests(ZString type) {
            // Clears the flag on the taken batch so the rows are offered again on the next pass.
            // The rows themselves are kept.
            mDb.Exec("UPDATE request SET pending = 0 WHERE type = ? AND pending = 1", type);

            mCachedCountIsValid = false;
        }

        /// <summary>
        /// Removes at most one pending row that matches type, obj and value, with a null obj or
        /// value matched by IS NULL. When both are null, no statement is built and nothing happens.
        /// </summary>
        internal
        void RemovePendingRequests(ZString type, ZString obj, ZString value) {
            SQLiteStatement iStmt = null;
            if (value == null && obj != null) {
                iStmt = mDb.Prepare("SELECT rowid FROM request WHERE type = ? AND obj = ? AND value IS NULL AND pending = 1");
                iStmt.BindArgs(type, obj);
            }

            else if (value != null && obj != null) {
                iStmt = mDb.Prepare("SELECT rowid FROM request WHERE type = ? AND obj = ? AND value = ? AND pending = 1");
                iStmt.BindArgs(type, obj, value);
            }

            else if (obj == null && value != null) {
                iStmt = mDb.Prepare("SELECT rowid FROM request WHERE type = ? AND obj IS NULL AND value = ? AND pending = 1");
                iStmt.BindArgs(type, value);
            }

            if (iStmt != null) {
                if (iStmt.Step()) {
                    long rowID = iStmt.ColumnValueLong(0);

                    iStmt.Dispose();
                    iStmt = null;

                    ZMixMasterPendingRequest.RemovePendingRequests(rowID);

                    mCachedCountIsValid = false;
                }
                else {
                    iStmt.Dispose();
                    iStmt = null;
                }
            }
        }

        internal
        void RequeuePendingRequests(ZString type, ZString obj) {
            // This overload does not mark the cached total stale; a requeue leaves the row count
            // unchanged anyway.
            mDb.Exec("UPDATE request SET pending = 0 WHERE type = ? AND obj = ? AND pending = 1", type, obj);
        }
        
        /// <summary>
        /// Counts all rows of the type, whether pending or not.
        /// </summary>
        internal 
        int Count(ZString type) {
            int count = 0;

            SQLiteStatement s = mDb.Prepare("SELECT COUNT(*) FROM request WHERE type = ?");

            s.BindText(0, type);

            if (s.Step()) {
                count = s.ColumnValueInt(0);
            }

            s.Dispose();

            return count;
        }


        /// <summary>
        /// This is a wrapper around the request from the DB.  Converts certain columns to the proper types
        /// and structs them nicely
        /// </summary>
        internal class Task
        {
            /// <summary>
            /// Holds the touched value as returned by ABS(touched).
            /// </summary>
            public long mTouched;
            public ZString mObj;
            public ZString mValue;
            public ZMixMetaData.RecommendType mRecommendationType;
            public ZString mRecommender;
            public ZString mSource;
            public ZString mRealm;

            public
            Task(long touchedSec, ZString obj, ZString value, ZMixMetaData.RecommendType recommendationType, ZString recommender, ZString source, ZString realm) {
                mTouched = touchedSec;
                mObj = obj;
                mValue = value;
                mRecommendationType = recommendationType;
                mRecommender = recommender;
                mSource = source;
                mRealm = realm;
            }
        }
    }
}
