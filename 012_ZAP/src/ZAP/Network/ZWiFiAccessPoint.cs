using System;
using System.Collections;
using ZAP.Core;

namespace ZAP.Network
{
    public class ZWiFiAccessPoint : ZObject
    {
    }
}
