using ZAP.Core;
using ZAP.Service;

namespace ZAP.Device
{
    /// <summary>
    /// Interface all services used in the WakeUp policy of the platform
    /// must implement.
    /// </summary>
    public interface IZResourceHandler
    {
        /// <summary>
        /// This method should attempt to acquire a resource.  Any successful calls to this function must be
        ///  matched with a call to ReleaseResource()
        /// </summary>
        void RequestResource(ZResourceRequestEvent evt);
        /// <summary>
        /// This method should release a previously requested resource.
        /// </summary>
        void ReleaseResource(ZString resource);
    }
}
