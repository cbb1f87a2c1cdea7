using System;
using System.Collections;
using ZAP.Core;

namespace ZAP.CardMediaImpl
{
    public class ZCardMediaImpl
    {
        public delegate void ScanDelegate(ZAP.Device.ZStorageCard card, ZString cardID, bool cardPresent, bool complete);
    }
}
