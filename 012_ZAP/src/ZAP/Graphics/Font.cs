using System;
using System.Collections;
using ZAP.Core;

namespace ZAP.Graphics
{
    public class Font
    {
    }
}
