/*
 * Wraps a native media object handle without adding members to ZMediaObject.
 */
using System;
using ZAP.Core;

namespace ZAP.MediaUtils
{
    public class ZRemotePlaylistMediaObject : ZMediaObject
    {
        public ZRemotePlaylistMediaObject( nint obj ) : base( obj ) {}
    }
}
