using System;
using System.Collections;
using ZAP.Core;

namespace ZAP.Core
{
    public class ZLocale
    {
    }
}
