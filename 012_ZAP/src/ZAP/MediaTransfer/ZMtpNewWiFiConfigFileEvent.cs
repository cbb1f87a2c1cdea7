/*
 * Reads the native event's "uri" field into Uri and disposes inside the constructor, keeping only
 * the copied string that ZWiFiConfigManager later parses.
 */
using System;
using ZAP.Core;

namespace ZAP.MediaTransfer
{
    public class ZMtpNewWiFiConfigFileEvent : ZEvent
    {
        public static readonly ZString zUri = "uri";
        public readonly ZString Uri;

        public ZMtpNewWiFiConfigFileEvent(IntPtr obj)
            : base(obj)
        {
            Uri = GetStringField(zUri);

            Dispose();
        }
    }
}
