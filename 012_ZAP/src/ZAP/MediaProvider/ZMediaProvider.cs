/*
 * Managed wrapper over a native media provider handle. Each member passes the stored _obj pointer
 * to a native entry point. Where a native object comes back, it is turned into a managed object
 * with ZObject.Inflate and cast to the expected type. Properties, PartnerLogEntry, GetStreamer and
 * NowPlayingLogoURI are virtual. Their base versions return fixed values, do nothing, or forward
 * to native code, and subclasses can replace them.
 */
using System;
using System.Runtime.InteropServices;
using ZAP.Core;
using ZAP.MediaUtils;
namespace ZAP.MediaProvider
{
    public class ZMediaProvider : ZCachedObject
    {		
        [DllImport ("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZMediaProvider_Name (IntPtr mediaProvider);
		
        [DllImport ("__Internal", CharSet = CharSet.Ansi)]
        private static extern int NZMediaProvider_StreamerCount (IntPtr mediaProvider);

        [DllImport ("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZMediaProvider_GetStreamer (IntPtr mediaProvider, int index);

        [DllImport ("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZMediaProvider_Categories (IntPtr nzObj, bool fPreferred);

        [DllImport ("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZMediaProvider_Channels (IntPtr nzObj, bool fPreferred);

        [DllImport ("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZMediaProvider_CategoryFromID (IntPtr nzObj, IntPtr id);

        [DllImport ("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZMediaProvider_ChannelFromID (IntPtr nzObj, IntPtr id);

        [DllImport ("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZMediaProvider_ChannelFromNumber (IntPtr nzObj, int number);

        [DllImport ("__Internal", CharSet = CharSet.Ansi)]
        private static extern void NZMediaProvider_RefreshLineup (IntPtr nzObj);

        /// <summary>
        /// The handle is handed to ZCachedObject, and every native call below uses it as _obj.
        /// </summary>
        public ZMediaProvider (IntPtr obj) : base(obj)
        {
        }

        public ZAP.Core.ZString Name
        {
            get
            {
                return (ZString)ZObject.Inflate (NZMediaProvider_Name (_obj));
            }
        }

        public virtual ZAP.MediaUtils.ZMediaProperties Properties
        {
            get
            {
                // A base provider reports no media properties; overrides supply their own.
                return ZMediaProperties.None;
            }
        }

        public virtual void PartnerLogEntry(string eventIdName, ZAP.Core.ZString eventData)
        {
        }

        public int StreamerCount()
        {
            return NZMediaProvider_StreamerCount (_obj);
        }

        public virtual ZMediaProviderStreamer GetStreamer(int index)
        {
            return (ZMediaProviderStreamer)ZObject.Inflate (NZMediaProvider_GetStreamer (_obj, index));
        }

        /// <summary>
        /// fPreferred is passed through unchanged to the native query, and the returned pointer is
        /// inflated and cast to ZList.
        /// </summary>
        public ZList Categories (bool fPreferred)
        {
            return (ZList)ZObject.Inflate (NZMediaProvider_Categories (_obj, fPreferred));
        }

        public ZList Channels (bool fPreferred)
        {
            return (ZList)ZObject.Inflate (NZMediaProvider_Channels (_obj, fPreferred));
        }

        /// <summary>
        /// id must be non-null, since its native handle is read before the call.
        /// </summary>
        public ZCategory CategoryFromID (ZString id)
        {
            return (ZCategory)ZObject.Inflate (NZMediaProvider_CategoryFromID (_obj, id._obj));
        }

        public ZChannel ChannelFromID (ZString id)
        {
            return (ZChannel)ZObject.Inflate (NZMediaProvider_ChannelFromID (_obj, id._obj));
        }

        /// <summary>
        /// Looks up by channel number rather than by string ID; the native result is inflated and
        /// cast to ZChannel.
        /// </summary>
        public ZChannel ChannelFromNumber (int number)
        {
            return (ZChannel)ZObject.Inflate (NZMediaProvider_ChannelFromNumber (_obj, number));
        }

        public void RefreshLineup ()
        {
            NZMediaProvider_RefreshLineup (_obj);
        }

        /// <summary>
        /// Overridable logo URI; the base version returns the same fixed asset path every time.
        /// </summary>
        public virtual string NowPlayingLogoURI()
        {
            return "asset:/xxx";
        }
    }
}
