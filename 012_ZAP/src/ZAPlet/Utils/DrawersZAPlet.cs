using System;
using System.Collections;
using ZAP.Core;

namespace ZAPlet.Utils
{
    public class DrawersZAPlet : PageStackZAPlet
    {
        protected virtual ZAP.Gizmos.IPageTransitions CreatePageTransitions() { return null; }
        protected virtual ZAP.Gizmos.DrawerTabsGizmo CreateDrawerTabsGizmo() { return null; }
    }
}
