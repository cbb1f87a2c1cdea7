using System;
using System.Collections;
using ZAP.Core;

namespace Valrolio.Gizmos
{
    public static class Rects
    {
    }
}
