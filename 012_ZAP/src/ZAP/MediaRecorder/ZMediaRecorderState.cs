using System;
using ZAP.Core;
using ZAP.MediaUtils;

namespace ZAP.MediaRecorder
{
    /// <summary>
    /// Event sent by the native recorder when a recording changes state. The fields are copied
    /// in the constructor, so reading them later does not touch the native object.
    /// </summary>
    public sealed class ZMediaRecorderState : ZEvent
    {
        private static readonly ZString recordModeField = "recordMode";
        private static readonly ZString mediaObjectField = "mediaObject";
        private static readonly ZString requestCountField = "requestCount";

        /// <summary>
        /// The new mode of the recording.
        /// </summary>
        public readonly RecordMode RecordMode;

        /// <summary>
        /// The media object being recorded, or null.
        /// </summary>
        public readonly ZMediaObject MediaObject;

        /// <summary>
        /// Number of record requests the recorder still has pending.
        /// </summary>
        public readonly int RequestCount;

        public ZMediaRecorderState(IntPtr obj) : base(obj)
        {
            RecordMode = (RecordMode)GetIntField(recordModeField);
            MediaObject = GetZObjectField(mediaObjectField) as ZMediaObject;
            RequestCount = GetIntField(requestCountField, 0);
        }
    }
}
