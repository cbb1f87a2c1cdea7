/*
 * Wraps a native data item and exposes its image field as a string property that reads and writes
 * through the base field helpers.
 */
using System;
using ZAP.Core;

namespace ZAP.MediaUtils
{
    public class ZRemoteDataItem : ZDataItem
    {
        public ZRemoteDataItem( nint obj ) : base( obj ) {}

        public static readonly ZString ImageField = ( ZString ) "image";
        
        public virtual ZString Image
        {
            get { return GetStringField( ImageField ); }
            set { SetStringField( ImageField, value ); }
        }
    }
}
