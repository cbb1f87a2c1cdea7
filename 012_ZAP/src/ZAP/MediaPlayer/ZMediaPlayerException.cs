/*
 * Media-player subclass of ZException that forwards the result code and optional message unchanged
 * to the base constructors.
 */
using ZAP.Core;

namespace ZAP.MediaPlayer
{
    public class ZMediaPlayerException : ZException
    {
        public ZMediaPlayerException(ZResultCode resultCode) : base(resultCode)
        {

        }

        public ZMediaPlayerException(ZResultCode resultCode, string message)
            : base(resultCode, message)
        {

        }
    }
}
