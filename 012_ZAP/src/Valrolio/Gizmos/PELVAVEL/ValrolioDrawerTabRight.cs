/*
 * Draws the right drawer tab: the same strip image as the left tab, placed at x 1920 instead of 0,
 * plus the animated ValrolioDrawerOBLAVAN figure. Unlike the left tab, it has no label.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
namespace Valrolio.Gizmos.PELVAVEL
{
    public class ValrolioDrawerTabRight : Gizmo
    {
        private readonly ValrolioDrawerTabRight TabRight;

        private static readonly ZString _z04 = "valrolio/drawer_tab_top_open.png";
        private static readonly ZRectangle _z03 = new ZRectangle(1920, 494, 1920, 58);
        private static readonly ZRectangle _z05 = new ZRectangle(1920, 494, 1920, 58);
        /// <summary>
        /// The 96x47 figure box starts 825 pixels into the strip (2745 - 1920) and 25 pixels below
        /// its top (519 - 494).
        /// </summary>
        private static readonly ZRectangle _z06 = new ZRectangle(2745, 519, 96, 47);

        public ValrolioDrawerTabRight()
        {
            TabRight = this;
            var g00 = new ImageGizmo();
            var valrolioDrawerOBLAVAN = new ValrolioDrawerOBLAVAN();
            Bounds = _z03;
            g00.AssetName = _z04;
            g00.Bounds = _z05;
            valrolioDrawerOBLAVAN.Bounds = _z06;
            g00.AttachTo(this);
            valrolioDrawerOBLAVAN.AttachTo(this);
        }
    }
}
