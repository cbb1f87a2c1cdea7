/*
 * Turns the native "connected" int field into a bool, with any non-zero value read as true, then
 * disposes inside the constructor.
 */
using System;
using ZAP.Core;

namespace ZAP.MediaTransfer
{
    public class ZMtpSessionEvent : ZEvent
    {
        public static readonly ZString zConnected = "connected";
        public readonly bool Connected;

        public ZMtpSessionEvent(IntPtr obj) 
            : base(obj) 
        {
            Connected = (GetIntField(zConnected) != 0);

            Dispose();
        }
    }
}
