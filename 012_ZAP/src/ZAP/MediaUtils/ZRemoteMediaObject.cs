/*
 * Wraps a native media object handle and adds nothing to ZMediaObject.
 */
using System;
using ZAP.Core;

namespace ZAP.MediaUtils
{
    public class ZRemoteMediaObject : ZMediaObject
    {
        public ZRemoteMediaObject( nint obj ) : base( obj ) {}
    }
}
