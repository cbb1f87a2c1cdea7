/*
 * Wraps native HTTP request and response objects, reached through DllImport functions on the _obj
 * handle. A ZHTTPRequest is created from a method and a URI, configured through write-only setters
 * and header or body calls, then sent either synchronously, which returns a ZHTTPResponse or
 * throws, or asynchronously. ZHTTPResponse is a ZEvent, and IsResponseTo pairs a response with its
 * request by comparing request IDs. A response offers headers, a raw stream, a decoded string of
 * up to 4096 bytes, and XML that is parsed once and cached.
 */
using System;

using System.Runtime.InteropServices;

using ZAP.Core;
using ZAP.Lua;

namespace ZAP.Network
{
    public class ZHTTPRequest : ZObject
    {
        public readonly ZString URI;
        public object UserData;

        [DllImport( "__Internal" )] static extern IntPtr NZHTTPRequest_Create( IntPtr method, IntPtr uri );
        [DllImport( "__Internal" )] static extern ZResultCode NZHTTPRequest_SendAsync( IntPtr request );
        [DllImport( "__Internal" )] static extern ZResultCode NZHTTPRequest_SendSync( IntPtr request, ref IntPtr response );
        [DllImport( "__Internal" )] static extern uint NZHTTPRequest_GetRequestID( IntPtr request );
        [DllImport( "__Internal" )] static extern uint NZHTTPRequest_GetEffectiveUri( IntPtr request, out IntPtr uri );

        [DllImport( "__Internal" )] static extern void NZHTTPRequest_SetHeader( IntPtr request, IntPtr header, IntPtr value );
        [DllImport( "__Internal" )] static extern void NZHTTPRequest_SetByteRange( IntPtr request, uint start, uint end );
        [DllImport( "__Internal" )] static extern void NZHTTPRequest_SetRetryInterval( IntPtr request, int seconds );
        [DllImport( "__Internal" )] static extern void NZHTTPRequest_SetConnectTimeout( IntPtr request, int seconds );
        [DllImport( "__Internal" )] static extern void NZHTTPRequest_SetTransferTimeout( IntPtr request, int seconds );
        [DllImport( "__Internal" )] static extern void NZHTTPRequest_WaitUntilComplete( IntPtr request, int wait );
        [DllImport( "__Internal" )] static extern void NZHTTPRequest_SetPostString( IntPtr request, IntPtr nzstr, IntPtr ctype );
        [DllImport( "__Internal" )] static extern void NZHTTPRequest_SetPostStream( IntPtr request, IntPtr nzstream, int clen, IntPtr ctype );
        [DllImport( "__Internal" )] static extern void NZHTTPRequest_SetFollowRedirects( IntPtr request, int follow );
        [DllImport( "__Internal" )] static extern void NZHTTPRequest_IgnoreNetworkCheck( IntPtr request, int ignore );
        [DllImport( "__Internal" )] static extern void NZHTTPRequest_SetCacheSession( IntPtr request, int cache );
        [DllImport( "__Internal" )] static extern void NZHTTPRequest_SetInterface( IntPtr request, IntPtr intf );

        [DllImport( "__Internal" )] static extern void NZHTTPRequest_Cancel( IntPtr request );
        [DllImport( "__Internal" )] static extern void NZHTTPRequest_Close( IntPtr request );

        [DllImport( "__Internal" )] public static extern void NZHTTPSession_EnableSessionPooling( int enable );

        /// <summary>
        /// Wraps an existing native request handle instead of creating a new native request.
        /// </summary>
        public ZHTTPRequest( IntPtr obj ) : base( obj ) { }

        public ZHTTPRequest( ZString uri ) : this( GET, uri ) { URI = uri; }
        /// <summary>
        /// The native request is created from the method and URI handles before the base
        /// constructor stores it, so neither string may be null, because its _obj is read here.
        /// </summary>
        public ZHTTPRequest( ZString method, ZString uri ) : base( NZHTTPRequest_Create( method._obj, uri._obj ) )
        {
                NZHTTPRequest_WaitUntilComplete( _obj, 1/* Do not really return until complete. */ );
                URI = uri;
        }

        public uint RequestID { get { return NZHTTPRequest_GetRequestID( _obj ); } }

        public ZString EffectiveUri
        {
                get
                {
                        IntPtr s;
                        NZHTTPRequest_GetEffectiveUri( _obj, out s );
                        return (ZString) Inflate( s );
                }
        }

        public static readonly ZString
                GET = "GET",
                POST = "POST";

        public int RetryInterval { set { NZHTTPRequest_SetRetryInterval( _obj, value ); } }

        /// <summary>
        /// Sets the transfer and connect timeouts to the same number of seconds, so Timeout = 30
        /// gives 30 s for each. Use ConnectTimeout or TransferTimeout to set them separately.
        /// </summary>
        public int Timeout { set { NZHTTPRequest_SetTransferTimeout( _obj, value ); NZHTTPRequest_SetConnectTimeout( _obj, value ); } }
        public int ConnectTimeout { set { NZHTTPRequest_SetConnectTimeout( _obj, value ); } }
        public int TransferTimeout { set { NZHTTPRequest_SetTransferTimeout( _obj, value ); } }

        /// <summary>
        /// Booleans cross to native code as 1 or 0.
        /// </summary>
        public bool FollowRedirects { set { NZHTTPRequest_SetFollowRedirects( _obj, value ? 1 : 0 ); } }
        public bool IgnoreNetworkCheck { set { NZHTTPRequest_IgnoreNetworkCheck( _obj, value ? 1 : 0 ); } }
        public bool CacheSession { set { NZHTTPRequest_SetCacheSession( _obj, value ? 1 : 0 ); } }
        /// <summary>
        /// A null interface is passed as a zero handle instead of being dereferenced.
        /// </summary>
        public ZString Interface { set { NZHTTPRequest_SetInterface( _obj, value == null ? IntPtr.Zero : value._obj ); } }

        public void SendAsync()
        {
                ZResultCode resultCode = NZHTTPRequest_SendAsync( _obj );
                // Any result other than OK is raised as a ZException that carries the code and
                // this request.
                if ( resultCode != ZResultCode.OK ) throw new ZException( resultCode, "{0}.SendAsync()", this );
        }

        public ZHTTPResponse SendSync()
        {
                IntPtr responseObj = IntPtr.Zero;
                ZResultCode resultCode = NZHTTPRequest_SendSync( _obj, ref responseObj );

                ZHTTPResponse response = null;
                // The response is wrapped only when native code filled in a non-zero handle.
                if ( responseObj != IntPtr.Zero ) response = (ZHTTPResponse)Inflate( responseObj );

                // Throws when the call failed or when no response came back, so a returned
                // response is never null.
                if ( resultCode != ZResultCode.OK || response == null )
                        throw new ZException( resultCode, "{0}.SendSync() -> {1}", this, response );

                return response;
        }

        public void SetHeader( ZString header, ZString value ) { NZHTTPRequest_SetHeader( _obj, header._obj, value._obj ); }
        public void SetByteRange( uint start, uint end ) { NZHTTPRequest_SetByteRange( _obj, start, end ); }
        /// <summary>
        /// Opens the URI as a stream and posts it through SetPostStream, using the stream's full
        /// Length as the content length.
        /// </summary>
        public void SetPostData( ZString uri, ZString ctype ) { ZStream s = ZUri.Open(uri); SetPostStream( s, s.Length, ctype ); }
        public void SetPostString( ZString str, ZString ctype ) { NZHTTPRequest_SetPostString( _obj, str._obj, ctype._obj ); }
        public void SetPostStream( ZStream stream, long clen, ZString ctype ) { NZHTTPRequest_SetPostStream( _obj, stream._obj, (int)clen, ctype._obj ); }

        public void Cancel() { NZHTTPRequest_Cancel( _obj ); }
        public void Close() { NZHTTPRequest_Close( _obj ); }
    }

    public class ZHTTPResponse : ZEvent
    {
        public enum ResultCode
        {
                OK,
                AuthFailed,
                Reroute,
                Error
        }

        public ZHTTPResponse( IntPtr obj ) : base( obj ) { }

        [DllImport( "__Internal" )] static extern uint NZHTTPResponse_GetRequestID(IntPtr response);
        [DllImport( "__Internal" )] static extern ZResultCode NZHTTPResponse_GetHeader(IntPtr response, IntPtr header, ref IntPtr value);
        [DllImport( "__Internal" )] static extern ZResultCode NZHTTPResponse_GetXml(IntPtr response, ref IntPtr value);
        [DllImport( "__Internal" )] static extern void NZHTTPResponse_Close(IntPtr response);
        [DllImport( "__Internal" )] static extern ZResultCode NZHTTPResponse_GetStream(IntPtr response, out IntPtr value);
        [DllImport( "__Internal" )] static extern ZResultCode NZHTTPResponse_GetError(IntPtr response);
        [DllImport( "__Internal" )] static extern int NZHTTPResponse_GetHTTPResult(IntPtr response);

        private static readonly ZString
          ContentType = "Content-Type",
          TextXml = "text/xml",
          TextBinaryXml = "text/x-bxml",
          TextHTML = "text/html";

        public uint RequestID { get { return NZHTTPResponse_GetRequestID( _obj ); } }

        /// <summary>
        /// True when Content-Type starts with text/xml or text/x-bxml, so a header such as
        /// "text/xml; charset=utf-8" also counts. A missing header gives false.
        /// </summary>
        public bool isXml
        {
                get { ZString ct = GetHeader( ContentType ); return ct != null && ( ct.StartsWith( TextXml ) || ct.StartsWith( TextBinaryXml ) ); }
        }

        public bool isHTML
        {
                get { ZString s = GetHeader(ContentType); return s != null && s.StartsWith(TextHTML); }
        }

        public ZResultCode Error { get { return NZHTTPResponse_GetError( _obj ); } }
        public int HTTPResult { get { return NZHTTPResponse_GetHTTPResult( _obj ); } }

        /// <summary>
        /// The finalizer closes the native response when the object is collected.
        /// </summary>
        ~ZHTTPResponse() { Close(); }

        /// <summary>
        /// Matching uses the request ID alone, and a null request never matches.
        /// </summary>
        public bool IsResponseTo( ZHTTPRequest request ) { return request != null && request.RequestID == RequestID; }

        public ZString GetHeader(ZString header) {
                IntPtr value = IntPtr.Zero;
                // A header whose native lookup does not return OK yields null, not an empty
                // string.
                if ( NZHTTPResponse_GetHeader( _obj, header._obj, ref value ) == ZResultCode.OK ) return new ZString( value );
                return null;
        }

        /// <summary>
        /// Caches the parsed XML, so the native parse runs at most once per response once it
        /// succeeds.
        /// </summary>
        ZXMLNode xml;
        public ZXMLNode GetXml() {
                // A non-XML response returns null without a native call. A failed parse also
                // returns null and leaves the cache empty, so the next call tries again.
                if ( isXml && xml == null ) {
                        IntPtr value = IntPtr.Zero;
                        ZResultCode resultCode = NZHTTPResponse_GetXml( _obj, ref value );
                        if ( resultCode != ZResultCode.OK ) return null;
                        xml = new ZXMLNode( value );
                }
                return xml;
        }

        public void Close() { NZHTTPResponse_Close( _obj ); }
        /// <summary>
        /// Decodes as UTF-8.
        /// </summary>
        public ZString GetString() { return GetString( System.Text.Encoding.UTF8 ); }
        /// <summary>
        /// Reads the whole body into a fixed 4096-byte buffer and decodes it. It returns null if
        /// there is no stream, if the body does not fit, or if a read fails.
        /// </summary>
        public ZString GetString( System.Text.Encoding encoding ) {
                ZStream stream = GetStream();
                if ( stream == null ) return null;

                byte[] bytes = new byte[ 4096 ];
                int length = (int)stream.Length;
                // A known Length above 4096 is refused before any read.
                if ( length > bytes.Length ) return null;

                int total = 0;
                if ( length < 0 ) {
                        // If we don't know the content length, just read until the stream ends.
                        while ( true ) {
                                // When the length is unknown, the body must end before the buffer
                                // fills. Once 4096 bytes are held, null is returned without
                                // another read.
                                if ( total == bytes.Length ) return null;
                                int bytesRead = stream.Read( bytes, total, bytes.Length - total );
                                if ( bytesRead == 0 ) break;
                                if ( bytesRead < 0 ) return null;
                                total += bytesRead;
                        }
                } else {
                        // With a known length, reading stops at exactly that many bytes. For a
                        // Length of 100, reads continue until total reaches 100, and an end or
                        // error before that returns null.
                        while ( total < length ) {
                                int bytesRead = stream.Read( bytes, total, length - total );
                                if ( bytesRead <= 0 ) return null;
                                total += bytesRead;
                        }
                }

                return encoding.GetString( bytes, 0, total );
        }

        public ZStream GetStream() {
                IntPtr streamObj;
                ZResultCode resultCode = NZHTTPResponse_GetStream( _obj, out streamObj );
                // Each call wraps a new ZStream around the handle that native code returns, or
                // gives null when the call fails.
                return resultCode == ZResultCode.OK ? new ZStream( streamObj ) : null;
        }
    }
}
