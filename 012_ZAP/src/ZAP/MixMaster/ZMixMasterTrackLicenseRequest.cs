/*
 * Queues track IDs for license fetching. When performed, each queued ID is handed to
 * ZLicenseManager.GetTrackLicenseAsync together with the service for its realm. The row is removed
 * right after the call is started, so this queue never retries a license request.
 */
namespace ZAP.MixMaster
{
    using System.Collections;
    using ZAP.Core;
    using ZAP.LicenseManager;

    internal sealed class ZMixMasterTrackLicenseRequest :
        ZMixMasterRequest
    {
        static readonly ZString dbKey = "TrackLicenseRequest";

        internal
        ZMixMasterTrackLicenseRequest(ZContext context) { }

        public override
        void PerformRequest(IZMixMasterPolicy policy, out bool stopProcessing) {
            stopProcessing = false;

            ArrayList iLicenseRequests = PendingRequests(dbKey);

            foreach (Task license in iLicenseRequests) {
                ZLicenseManager.GetTrackLicenseAsync(license.mObj, policy.ServiceForRealm(license.mRealm));
                // Matches on type, obj and a null value, which removes one row per task.
                RemovePendingRequests(dbKey, license.mObj, license.mValue);
            }
        }

        public override
        int Count() {
            return Count(dbKey);
        }

        /// <summary>
        /// Sends a request to the service for the track license.  
        /// 
        /// Note that this function happens in a different thread, and will do the right synchronization
        /// to update the ZProfile
        /// </summary>
        /// <param name="trackId"></param>
        public
        void AddTrackLicenseRequest(ZString trackId, ZString realm) {
            AddQueuedRequest(dbKey, trackId, null, null, realm);
        }

        /// <summary>
        /// All inserts share one transaction. Null or empty IDs among the table's values are
        /// skipped, and the queued rows get no realm.
        /// </summary>
        internal 
        void AddTrackLicenceRequests(ZHashtable trackIds) {
            IEnumerator enumerator = trackIds.GetValuesEnumerator();

            mDb.Begin();
            while (enumerator.MoveNext()) {
                ZString id = enumerator.Current as ZString;
                if (!ZString.IsNullOrEmpty(id)) {
                    AddQueuedRequest(dbKey, id, null, null, null);
                }
            }
            mDb.Commit();
        }
    }
}
