/*
 * Gives static access to media providers through two native calls, inflating the returned pointers
 * into a ZMediaProvider or a ZList. The instance constructor holds no state.
 */
using System;
using System.Runtime.InteropServices;
using ZAP.Core;
namespace ZAP.MediaProvider
{
    public class ZMediaProviderManager
    {
        [DllImport ("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZMediaProviderManager_GetMediaProvider (IntPtr uri);

        [DllImport ("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZMediaProviderManager_GetMediaProviders ();

        public ZMediaProviderManager ()
        {
        }

        public static ZMediaProvider GetMediaProvider (ZString uri)
        {
            // uri must be non-null, since its handle is read before the native call.
            return (ZMediaProvider)ZObject.Inflate (NZMediaProviderManager_GetMediaProvider (uri._obj));
        }

        public static ZList GetMediaProviders ()
        {
            return (ZList)ZObject.Inflate (NZMediaProviderManager_GetMediaProviders ());
        }
    }
}
