/*
 * Composes the 1920x271 top area from a ValrolioTitle bar and a ValrolioMenuBackground of the same
 * size. The title bar is exposed through a public field, and the background is attached after it.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP;
using Valrolio.Gizmos;
namespace Valrolio.Gizmos.PELVAVEL
{
    public class ValrolioZaplet : Gizmo
    {
        private readonly ValrolioZaplet Main;
        public readonly ValrolioTitle titleBar;

        private static readonly ZRectangle _z02 = new ZRectangle(0, 0, 1920, 271);

        public ValrolioZaplet()
        {
            Main = this;
            titleBar = new ValrolioTitle();
            var valrolioMenuBackground = new ValrolioMenuBackground();
            Bounds = _z02;
            titleBar.AttachTo(this);
            valrolioMenuBackground.AttachTo(this);
        }
    }
}
