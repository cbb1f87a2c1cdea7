/*
 * Holds a snapshot of a native download progress event. The constructor copies the transferred,
 * total, status and download fields into readonly fields and then disposes the native event, so
 * consumers such as the manager's proxy read only the copies.
 */
using ZAP.Core;

namespace ZAP.Download
{
    public sealed class ZDownloadProgressEvent : ZEvent
    {
        /// <summary>
        /// Key names used to look up fields in the native event, so they must match the names the
        /// native side sets.
        /// </summary>
        static readonly ZString bytesTransferredField = "transferred";
        static readonly ZString bytesTotalField = "total";
        static readonly ZString statusField = "status";
        static readonly ZString downloadField = "download";

        // WARNING: This constructor is used from native code. Do not change arguments or add to base event class.
        public ZDownloadProgressEvent(System.IntPtr obj) : base(obj)
        {
            Transferred = GetIntField(bytesTransferredField);
            Total = GetIntField(bytesTotalField);
            // The cast has no range check, so any int becomes a DownloadState, named or not.
            Status = (ZDownload.DownloadState)GetIntField(statusField);

            Download = (ZDownload)GetZObjectField(downloadField);

            // The four reads use the native event, so Dispose has to stay after them.
            Dispose();
        }

        public readonly int Transferred;
        public readonly int Total;
        public readonly ZDownload.DownloadState Status;
        public readonly ZDownload Download;
    }
}
