using System;
using System.Collections;
using ZAP.Core;

namespace ZAP.Location
{
    public class ZGeoLocationProxy
    {
    }
}
