/*
 * Turns a URI into a native MIME-typed data object and supplies the managed wrappers for the
 * result. FromURI passes the native handle of the URI's string to the native lookup and hands the
 * returned pointer to ZObject.Inflate. The kind of wrapper that comes back therefore depends on
 * Inflate, and the format subclasses add only constructors. ZMimeTypedData reads its mimeType and
 * uri fields on first access and keeps them.
 */
using System;
using System.Runtime.InteropServices;
using ZAP.Core;

namespace ZAP.MediaUtils
{
    public class ZMimeTypes : ZObject
    {
        // Constructors
        public ZMimeTypes() {}
        
        /// <summary>
        /// Only a handle crosses this boundary, so the Unicode CharSet setting does not affect how
        /// the argument is marshaled.
        /// </summary>
        [DllImport("__Internal", CharSet = CharSet.Unicode)]
        private static extern nint NZMimeTypes_MimeTypedDataFromURI( nint uri );
        public static ZMimeTypedData FromURI( ZUri uri )
        {
            // uri.URI._obj is dereferenced before the call, so a null uri raises
            // NullReferenceException.
            nint ptr = NZMimeTypes_MimeTypedDataFromURI( uri.URI._obj );
            
            // The cast raises InvalidCastException if Inflate returns a wrapper that is neither
            // ZMimeTypedData nor a subclass of it.
            return ( ZMimeTypedData ) Inflate( ptr );
        }
            
        /// <summary>
        /// Declares no dependencies, and its Init and Shutdown do nothing.
        /// </summary>
        public class Component : ZComponent
        {
            private static readonly Type[] dependencies = new Type[] {};
            public override Type[] Dependencies { get { return dependencies; } }
            
            public Component() {}
            
            public override void Init()
            {
            }

            public override void Shutdown()
            {
            }
            
        }
            
        public class ZMimeTypedData : ZObject
        {
            // Fields
            private static readonly ZString mimeTypeField = ( ZString ) "mimeType";
            private static readonly ZString uriField = ( ZString ) "uri";
            private ZString mimeType;
            private ZUri    uri;
            
            // Constructors
            public ZMimeTypedData( nint nativeObj ) : base( nativeObj ) {}
            
            // Properties
            public virtual ZString MimeType
            {
                get
                {
                    // The comparison is against a ZString-typed null, so ZString's own equality
                    // operator is chosen if it defines one. Once a non-null value is cached it is
                    // returned without another native read, but a null result is fetched again on
                    // every access.
                    if ( mimeType == ( ZString ) null )
                    {
                        mimeType = GetStringField( mimeTypeField );
                    }
                    
                    return mimeType;
                }
            }
            
            public virtual ZUri URI
            {
                get
                {
                    if ( uri == ( ZUri ) null )
                    {
                        // A new ZUri is built from the uri string field on first access and
                        // cached, so later reads return that same ZUri instance.
                        uri = new ZUri( GetStringField( uriField ) );
                    }
                    
                    return uri;
                }
            }
        }
        
        public class ZMimeTypedAudioMpeg3Data : ZMimeTypedData
        {
            // Constructors
            public ZMimeTypedAudioMpeg3Data( nint nativeObj ) : base( nativeObj ) {}
        }
        
        public class ZMimeTypedAudioPacData : ZMimeTypedData
        {
            // Constructors
            public ZMimeTypedAudioPacData( nint nativeObj ) : base( nativeObj ) {}
        }

        public class ZMimeTypedAudioWmaData : ZMimeTypedData
        {
            // Constructors
            public ZMimeTypedAudioWmaData( nint nativeObj ) : base( nativeObj ) {}
        }

        public class ZMimeTypedAudioWAVData : ZMimeTypedData
        {
            // Constructors
            public ZMimeTypedAudioWAVData( nint nativeObj ) : base( nativeObj ) {}
        }

        public class ZMimeTypedImageJPEGData : ZMimeTypedData
        {
            // Constructors
            public ZMimeTypedImageJPEGData( nint nativeObj ) : base( nativeObj ) {}
        }

        public class ZMimeTypedImagePNGData : ZMimeTypedData
        {
            // Constructors
            public ZMimeTypedImagePNGData( nint nativeObj ) : base( nativeObj ) {}
        }
    }
}
