/*
 * Wraps a native data item handle and adds nothing to ZDataItem.
 */
using System;
using ZAP.Core;

namespace ZAP.MediaUtils
{
    public class ZRemoteLibrary : ZDataItem
    {
        public ZRemoteLibrary( nint obj ) : base( obj ) {}
    }
}
