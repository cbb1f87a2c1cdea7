namespace ZAP.MixMaster
{
    using System.Collections;
    using ZAP.Service;
    using ZAP.Core;

    /// <summary>
    /// This is a subclass of @ref ZMixMasterRequest specific to the service requests
    /// that use XML transactions.
    /// </summary>
    internal abstract class MMXMLServiceRequest :
        ZMixMasterRequest
    {
        /// <summary>
        /// Subclasses need to implement GenerateServiceRequests() to produce
        /// instances of the IServiceRequest object.
        /// </summary>
        /// <param name="policy"></param>
        /// <returns></returns>
        public abstract ArrayList GenerateServiceRequests(IZMixMasterPolicy policy);


        /// <summary>
        /// Subclasses need to implement this function to requeue a request for the @ref ZServiceRequest
        /// object.
        /// 
        /// The common reasons for requeueing the request are temporary errors, like a login error.
        /// </summary>
        /// <param name="req"></param>
        public abstract void RequeueServiceRequest(ZMMServiceXMLRequest req);


        /// <summary>
        /// Subclasses need to implement this function to remove a request for the @ref ZServiceRequest
        /// object.
        /// 
        /// Reasons for removing a request are mostly transient errors or error recovery cases, including
        /// errors in handling the response.
        /// </summary>
        /// <param name="req"></param>
        /// <param name="errorType"></param>
        public abstract void RemoveServiceRequest(ZMMServiceXMLRequest req, ZMixMasterFailedRequest.Error errorType);


        // --------------------------------------------------
        // Core --------------------------------------------------

        protected
        MMXMLServiceRequest() { }


        /// <summary>
        /// Handle the service response object.
        /// 
        /// Th subclass needs to call this function and check the return value.  The function will
        /// return false if there is a problem, e.g., a bad login.  The function will cause a requeue
        /// or remove of this request, if appropriate.  If the function returns true, the subclass should
        /// handle the response as appropriate.
        /// </summary>
        /// <param name="response"></param>
        /// <param name="req"></param>
        /// <param name="policy"></param>
        /// <returns></returns>
        public virtual bool HandleServiceResponse(ZServiceResponse response, ZMMServiceXMLRequest req, IZMixMasterPolicy policy, out bool stopProcessing) {
            // Every error path below has already requeued or removed the request before returning
            // false.
            stopProcessing = false;
            if (response == null) {
                RemoveServiceRequest(req, ZMixMasterFailedRequest.Error.NotAvailable);
                return false;
            }

            if (response.ServiceError != ErrorCode.NoError) {
                switch (response.ServiceError) {
                    // Login-type errors keep the rows and set stopProcessing. PerformRequest then
                    // requeues the remaining requests without sending them.
                    case ErrorCode.ServicesLoginRequired:
                    case ErrorCode.GlobalServiceFailedLogin:
                    case ErrorCode.LoginSessionExists:
                        RequeueServiceRequest(req);
                        stopProcessing = true;
                        return false;

                    // An unexpected response is retried later, but the rest of the batch still
                    // goes out.
                    case ErrorCode.ServiceResponseUnexpected:
                        RequeueServiceRequest(req);
                        return false;


                    case ErrorCode.InvalidXmlFieldError:
                    case ErrorCode.FileNotFoundError:
                    case ErrorCode.ApplicationFailedLogin:
                    case ErrorCode.DrmBlobRequiredError:
                    case ErrorCode.PartnerMaxDevicesError:
                    case ErrorCode.UnspecifiedError:
                    case ErrorCode.ExternalAuthorizationRequired:
                    case ErrorCode.UnknownServicesError:
                    case ErrorCode.InvalidParameterError:
                    case ErrorCode.LoginSessionExpired:
                    case ErrorCode.InvalidAccountPermissions:
                    case ErrorCode.ServicesUserNotFound:
                    case ErrorCode.ServiceResponseFailed:
                    // Any other or unknown error drops the rows for good. Those rating changes and
                    // downloads are lost.
                    default:
                        RemoveServiceRequest(req, ZMixMasterFailedRequest.Error.NotAvailable);
                        return false;
                }
            }
            else {
                // fine
                return true;
            }
        }


        // --------------------------------------------------
        // ZMixMasterRequest --------------------------------------------------

        /// <summary>
        /// Implementation of the PerformRequest() function in the base ZMixMasterRequest class.
        /// 
        /// This function will call out to the subclass to generate service request objects then
        /// perform each service request.
        /// </summary>
        /// <param name="policy"></param>
        /// <param name="stopProcessing"></param>
        public override
        void PerformRequest(IZMixMasterPolicy policy, out bool stopProcessing) {
            stopProcessing = false;

            ArrayList reqs = GenerateServiceRequests(policy);

            // Requests are sent synchronously in order. Once stopProcessing is set, every later
            // request is put back in the queue unsent.
            foreach (ZMMServiceXMLRequest r in reqs) {
                if (!stopProcessing) {
                    ZMixMaster.DebugInstance.Write("Sending request");

                    // synchronous error handling ---------------------------------------------------
                    ZServiceResponse response = MixMasterServiceRequests.GetServiceResponse(r);
                    HandleServiceResponse(response, r, policy, out stopProcessing);
                }
                else {
                    RequeueServiceRequest(r);
                }
            }

        }

    }
}
