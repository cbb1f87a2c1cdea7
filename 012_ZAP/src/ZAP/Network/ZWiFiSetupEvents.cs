/*
 * Event types for Wi-Fi setup, each carrying one value: an ESSID to connect to, a network key, a
 * certificate-mode switch, or a command string.
 */
using ZAP.Core;

namespace ZAP.Network
{
    public class NetworkConnectEvent : ZEvent
    {
        public ZString ESSID;
        public NetworkConnectEvent( ZString essid ) { ESSID = essid; }
    }

    public class NetworkKeyEvent : ZEvent
    {
        public ZString Key;
        public NetworkKeyEvent( ZString key ) { Key = key; }
    }

    public class WiFiCertModeEvent : ZEvent
    {
        public bool Enable;
        public WiFiCertModeEvent( bool enable ) { Enable = enable; }
    }

    public sealed class ZWiFiCommandEvent : ZEvent
    {
        static readonly ZString commandField = "command";
        public readonly ZString Command;

        public ZWiFiCommandEvent() {}
        /// <summary>
        /// Command is read from the native event's "command" field before Dispose is called.
        /// </summary>
        public ZWiFiCommandEvent( System.IntPtr obj ) : base( obj ) { Command = GetStringField( commandField ); Dispose(); }

        public ZWiFiCommandEvent( ZString command ) { Command = command; }
    }
}
