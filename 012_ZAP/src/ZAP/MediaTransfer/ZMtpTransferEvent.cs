/*
 * Copies four fields of a native transfer event (uri; pos and size as longs; complete as a bool),
 * then disposes inside the constructor, so only the copies remain.
 */
using System;
using ZAP.Core;

namespace ZAP.MediaTransfer
{
    public class ZMtpTransferEvent : ZEvent
    {
        public static readonly ZString zUri = "uri";
        public readonly ZString Uri;

        public static readonly ZString zPos = "pos";
        public readonly long Pos;

        public static readonly ZString zSize = "size";
        public readonly long Size;

        public static readonly ZString zComplete = "complete";
        public readonly bool Complete;

        public ZMtpTransferEvent(IntPtr obj)
            : base(obj)
        {
            Uri = GetStringField(zUri);
            Pos = GetLongField(zPos);
            Size = GetLongField(zSize);
            // complete is read as an int; any non-zero value, such as 2, maps to true.
            Complete = (GetIntField(zComplete) != 0);

            Dispose();
        }
    }
}
