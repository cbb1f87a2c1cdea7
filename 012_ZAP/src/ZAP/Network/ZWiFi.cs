using System;
using System.Collections;
using ZAP.Core;

namespace ZAP.Network
{
    public class ZWiFi
    {
        public delegate void SignalStrengthChangeDelegate(int signal, int bytesPerSecond);
        public delegate void StatusChangeDelegate(ZWiFiStatus status);
    }
}
