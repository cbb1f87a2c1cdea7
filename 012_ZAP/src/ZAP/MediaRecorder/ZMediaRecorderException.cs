/*
 * An exception for media recorder errors that hands a ZResultCode, and optionally a message, to
 * the ZException base.
 */
using ZAP.Core;

namespace ZAP.MediaRecorder
{
    public class ZMediaRecorderException : ZException
    {
        public ZMediaRecorderException(ZResultCode resultCode) : base(resultCode)
        {
        }
        public ZMediaRecorderException(ZResultCode resultCode, string message) : base(resultCode, message)
        {
        }
    }
}
