/*
 * A white ColorGizmo whose Transparency is set to 100 when constructed; it adds no other
 * behaviour.
 */
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;

namespace Valrolio.Gizmos
{
    public class DividingLineGizmo : ColorGizmo
    {
        public DividingLineGizmo()
        {
            base.Transparency = 100;
            base.Color = ((uint) ZColors.White);
        }
    }
}
