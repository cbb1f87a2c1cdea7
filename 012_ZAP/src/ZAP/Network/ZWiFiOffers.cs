/*
 * Keeps a list of Wi-Fi offers read from registry entries under "wifi.offers.*". Each value holds
 * a label, a blurb and an offer, comma-separated and URL-encoded, and is parsed into a ZWiFiOffer.
 * Count and Offers resync with the registry on every access. The list is rebuilt in sorted key
 * order only when the number of matching keys differs from the list's count.
 */
using System;
using System.Collections;

using ZAP.Core;

namespace ZAP.Network
{
    public class ZWiFiOffer : ZDataItem
    {
        ZString offer;
        ZString blurb;

        ZWiFiOffer( ZString label, ZString blurb, ZString offer )
        {
                Label = label;
                this.blurb = blurb;
                this.offer = offer;
        }

        public ZString Blurb { get { return blurb; } }
        public ZString Offer { get { return offer; } }

        /// <summary>
        /// Accepts exactly three comma-separated fields and URL-decodes each one, so a comma inside
        /// a field must be encoded. "Free%20WiFi,Fast,CODE1" gives the label "Free WiFi". Null,
        /// empty, or any other number of fields gives null.
        /// </summary>
        public static ZWiFiOffer ParseString( ZString raw )
        {
                if ( raw != null && raw != ZStrings.Empty ) {
                        ZString[] eles = raw.Split( ',' );
                        if ( eles.Length == 3 ) {
                                ZString label = eles[0].UrlDecode();
                                ZString blurb = eles[1].UrlDecode();
                                ZString offer = eles[2].UrlDecode();
                                return new ZWiFiOffer( label, blurb, offer );
                        }
                }
                return null;
        }
    }

    public class ZWiFiOffers
    {
        public class Component : ZComponent
        {
            private static readonly Type[] dependencies = new Type[] { typeof(ZAPManager.Component), typeof(ZRegistry.Component) };
            public override Type[] Dependencies { get { return dependencies; } }

            public override void Init() { ZWiFiOffers.Init(); }
            public override void Shutdown() { ZWiFiOffers.Shutdown(); }
        }

        static readonly ZString sWifiOffersDotStar = "wifi.offers.*";

        static ZWiFiOffers instance;
        public static ZWiFiOffers Instance { get { return instance; } }

        ZDataListArray list;
        public int Count { get { SyncOffers(); return list.Count; } }
        public IZDataList Offers { get { SyncOffers(); return list; } }

        ZWiFiOffers()
        {
	        list = new ZDataListArray();
                SyncOffers();
        }

        static void Init() { instance = new ZWiFiOffers(); }
        static void Shutdown() { instance = null; }

        void SyncOffers()
        {
                ZRegistry reg = ZRegistry.Instance;

                ArrayList sortedKeys = new ArrayList();
                foreach ( ZString key in reg.Keys( sWifiOffersDotStar ) ) sortedKeys.Add( key );
                sortedKeys.Sort();

                // The comparison uses the count of parsed offers, so an unparsable value makes the
                // counts differ and the list is rebuilt on each access. A changed value under an
                // unchanged number of keys is not picked up.
                if ( sortedKeys.Count != list.Count ) {
                        list = new ZDataListArray();
                        foreach ( ZString key in sortedKeys ) {
                                ZWiFiOffer offer = ZWiFiOffer.ParseString( reg.Get( key ) );
                                if ( offer != null ) list.Add( offer );
                        }
                }
        }
    }
}
