/*
 * Adds Wi-Fi networks received as configuration files over the media transfer link to the
 * preferred network list. The nested Component drives its lifetime: Init creates the single
 * instance, and Shutdown drops it. The instance's constructor registers it for
 * ZMtpNewWiFiConfigFileEvent and asks ZEventDistributor to deliver that event type. Each such
 * event is handled by parsing the XML at the event's URI, building a network from its root, and
 * adding the network only if the preferred list has no match.
 */
using System;
using ZAP.Core;
using ZAP.Network;

namespace ZAP.MediaTransfer
{
    public class ZWiFiConfigManager : IZEventHandler
    {
        private static readonly ZString sWiFiConfigManager = new ZString("WiFiConfigFileManager");

        /// <summary>
        /// Null until Component.Init runs, and null again after Shutdown.
        /// </summary>
        public static ZWiFiConfigManager Instance { get { return instance; } }
        static ZWiFiConfigManager instance = null;
        /// <summary>
        /// Private, so instances come only from Init; the registration here is what routes config
        /// events to HandleEvent.
        /// </summary>
        private ZWiFiConfigManager()
        {
            ZContext.Context.RegisterEventHandler(this, typeof(ZMtpNewWiFiConfigFileEvent));
            ZEventDistributor.Instance.RequestEvent(typeof(ZMtpNewWiFiConfigFileEvent));
        }

        public ZString Name { get { return sWiFiConfigManager; } }
        
        /// Inner classes -----------------------------------------------------
        public class Component : ZComponent
        {
            /// <summary>
            /// Returned by Dependencies; HandleConfigEvent uses ZWiFi, whose component is one of
            /// them.
            /// </summary>
            private static readonly Type[] dependencies = new Type[]
            {
                typeof(ZAPManager.Component),
                typeof(ZWiFi.Component),
            };

            public Component()
            {
            }

            public override Type[] Dependencies
            {
                get { return dependencies; }
            }

            public override void Init()
            {
                ZWiFiConfigManager.Init();
            }

            public override void Shutdown()
            {
                ZWiFiConfigManager.Shutdown();
            }
        }

        /// IZEventHandler implementation -------------------------------------
        public virtual bool HandleEvent(ZEvent evt)
        {
            ZMtpNewWiFiConfigFileEvent configEvent = evt as ZMtpNewWiFiConfigFileEvent;
            if (configEvent != null)
            {
                HandleConfigEvent(configEvent);
                // True reports the config event as handled; any other event type gives false.
                return true;
            }

            return false;
        }

        /// Private methods
        private static void Init()
        {
            instance = new ZWiFiConfigManager();
        }

        private static void Shutdown()
        {
            instance = null;
        }

        private void HandleConfigEvent(ZMtpNewWiFiConfigFileEvent configEvent)
        {
            ZXML configXml = new ZXML();
            configXml.Parse(configEvent.Uri);

            ZXMLNode root = configXml.Root;
            if (root != null)
            {
                // A null root, or a null network from CreateFromMtpConfig, stops processing with
                // nothing added.
                ZWiFiNetwork network = ZWiFiNetwork.CreateFromMtpConfig(root);

                if (network != null)
                {
                    ZWiFiNetworkList networks = ZWiFi.GetPreferredNetworks();

                    // Match guards against duplicates: a file describing a network already in the
                    // list leaves the list unchanged.
                    if (networks.Match(network) == null)
                    {
                        networks.Add(network);
                    }
                }
            }
        }
    }
}
