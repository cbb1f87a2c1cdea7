using System;
using System.Collections;
using ZAP.Core;

namespace ZAP.Graphics
{
    public struct ZPoint
    {
    }
}
